using System.IO;
using UnityEngine;
using Xunit;

public class BootTests
{
	[Fact]
	public void BootShowsCautionDownloadsAndReachesTitle()
	{
		using (var play = new Play()) {
			play.Run("wait 1");
			Assert.True(GameObject.Find("Init/caution") != null);
			Assert.NotEmpty(GameDBController.Instance.GetAllCharacters());
			play.Run("call InitController.StartAssetBundleDownload", "wait 0.5");
			Assert.Null(GameObject.Find("Init/caution"));
			Assert.Equal("100%", Play.Label("Init/percent"));
			Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "voices")));
			play.Run("wait 2");
			Assert.Equal("Title", Application.loadedLevelName);
		}
	}

	// Maintenance mode, and no answer from the server: an alert whose OK quits, and no game data.
	[Theory]
	[InlineData("1", true, "メンテナンス中")]
	[InlineData("0", false, "エラー")]
	public void MaintenanceOrNoServerAlertsAndOKQuits(string mode, bool withServer, string title)
	{
		using (var play = new Play(mode, withServer)) {
			play.Run("wait 1");
			Assert.StartsWith(title + ":", Prime31.EtceteraAndroid.pendingAlert);
			Assert.Null(GameObject.Find("Init/caution"));
			Assert.Contains("Application.Quit", play.Run("alert OK"));
		}
	}
}
