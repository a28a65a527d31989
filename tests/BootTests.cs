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
			string printed = play.Run("call InitController.StartAssetBundleDownload", "wait 3");
			Assert.Contains("Title", Application.loadedLevelName);
		}
	}
}
