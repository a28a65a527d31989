using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Plays the game as the console start does: the server stand-in on this machine, a fresh data
// folder, typed commands, and what the screen printed.
public class Play : IDisposable
{
	static GameServer server;
	StringWriter output = new StringWriter();
	TextWriter console = Console.Out;

	public Play(string mode = "0", bool withServer = true)
	{
		if (server == null) {
			// The port of the server setting the game reads.
			server = new GameServer(new Uri(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources", "ServerURL.txt")).Trim()).Port, mode);
			server.Start();
		}
		server.mode = mode;
		if (!withServer) { server.Stop(); server = null; }
		Console.SetOut(output);
		Player.Boot(Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid()));
	}

	public string Run(params string[] lines)
	{
		int from = output.GetStringBuilder().Length;
		foreach (string line in lines) Player.Run(line);
		return output.ToString().Substring(from);
	}

	public string Printed { get { return output.ToString(); } }

	// Boot to Main as a first-time player: caution, download, Title, intro, Main.
	public void ToMain()
	{
		Run("wait 1", "call InitController.StartAssetBundleDownload", "wait 3", "call TitleController.GoToMain", "call TitleController.GoToMain2", "wait 2");
		Assert.Equal("Main", Application.loadedLevelName);
	}

	public static T Find<T>() where T : UnityEngine.Object { return UnityEngine.Object.FindObjectOfType<T>(); }
	public static string Label(string path) { return GameObject.Find(path).GetComponent<UILabel>().text; }

	public void Dispose()
	{
		Console.SetOut(console);
		Assert.Empty(Player.errors);
	}
}
