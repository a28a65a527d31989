// Stand-in for the game's server (http://203.0.113.10/): a console program listening on 127.0.0.1
// only. It answers the game mode ("0" is normal play, anything else is maintenance) and serves the
// placeholder asset bundles in AssetBundles/ next to its binary.
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

public class GameServer {
	// What get_game_mode answers; may be changed while the server runs.
	public volatile string mode;

	private int port;
	private HttpListener listener;
	private Thread loop;

	public GameServer(int port, string mode) {
		this.port = port;
		this.mode = mode;
	}

	public void Start() {
		if (listener != null) {
			return;
		}
		listener = new HttpListener();
		listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
		listener.Start();
		HttpListener current = listener;
		loop = new Thread(delegate () { Serve(current); });
		loop.IsBackground = true;
		loop.Start();
	}

	public void Stop() {
		if (listener == null) {
			return;
		}
		listener.Close();
		listener = null;
		loop.Join(2000);
		loop = null;
	}

	private void Serve(HttpListener from) {
		while (true) {
			HttpListenerContext context;
			try {
				context = from.GetContext();
			} catch (HttpListenerException) {
				return;
			} catch (ObjectDisposedException) {
				return;
			} catch (InvalidOperationException) {
				return;
			}
			try {
				Answer(context);
			} catch (Exception e) {
				Console.WriteLine("[server] " + e.Message);
			} finally {
				try {
					context.Response.Close();
				} catch (Exception) {
				}
			}
		}
	}

	private void Answer(HttpListenerContext context) {
		HttpListenerRequest request = context.Request;
		string path = request.Url.AbsolutePath;
		if (request.HttpMethod == "GET") {
			if (path == "/api/api.php" && request.QueryString["action"] == "get_game_mode") {
				Send(context.Response, 200, "text/plain; charset=utf-8", Encoding.UTF8.GetBytes(mode ?? string.Empty));
				return;
			}
			const string bundles = "/AssetBundles/";
			if (path.StartsWith(bundles, StringComparison.Ordinal)) {
				string name = Uri.UnescapeDataString(path.Substring(bundles.Length));
				string file = Path.Combine(AppContext.BaseDirectory, "AssetBundles", name);
				if (name.Length > 0 && name.IndexOfAny(new char[] { '/', '\\' }) < 0 && name != "." && name != ".." && File.Exists(file)) {
					Send(context.Response, 200, "application/octet-stream", File.ReadAllBytes(file));
					return;
				}
			}
		}
		Send(context.Response, 404, "text/plain; charset=utf-8", Encoding.UTF8.GetBytes("Not Found"));
	}

	private static void Send(HttpListenerResponse response, int status, string contentType, byte[] body) {
		response.StatusCode = status;
		response.ContentType = contentType;
		response.ContentLength64 = body.Length;
		response.OutputStream.Write(body, 0, body.Length);
	}

	// Arguments: [mode] [port]; mode "0" and port 8765 by default. Runs until killed.
	static void Main(string[] args) {
		string mode = args.Length > 0 ? args[0] : "0";
		int port = args.Length > 1 ? int.Parse(args[1]) : 8765;
		GameServer server = new GameServer(port, mode);
		server.Start();
		Console.WriteLine("Game server stand-in on http://127.0.0.1:" + port + "/");
		Console.WriteLine("  GET /api/api.php?action=get_game_mode -> \"" + mode + "\"");
		Console.WriteLine("  GET /AssetBundles/<name> -> files in " + Path.Combine(AppContext.BaseDirectory, "AssetBundles"));
		Thread.Sleep(Timeout.Infinite);
	}
}
