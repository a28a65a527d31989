/*
 * Drives the title, the main menu and stamina through the Play harness, booting fresh for each
 * test. It checks scene names, PlayerPrefs values, labels and collider states after typed
 * commands. Most tests reach Main with ToMain first. The recovery tests move time with waits and
 * take the interval from the running M1Game, so their numbers follow whatever interval the scene
 * sets. Rank thresholds are checked on RankManager directly, without booting.
 */
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

// Title, the main menu, and stamina with its recovery over time.
public class MenuTests
{
	static bool Shown(string path) { return GameObject.Find(path) != null; }
	static int Pref(string key) { return PlayerPrefs.GetInt(key); }

	// True when every menu item's collider is on (false: every one is off).
	static bool MenuOn(bool on)
	{
		// MenuOn(false) holds only when all seven colliders are off, so one enabled button makes
		// both MenuOn(true) and MenuOn(false) false; a missing object makes GameObject.Find return
		// null and the call throw.
		string[] items = { "btnStart", "BtnShopping", "BtnStaminaShop", "BtnInventory", "BtnOptions", "BtnBuyStamina", "BtnTitle" };
		return items.All(n => GameObject.Find("Main/" + n).GetComponent<Collider>().enabled == on);
	}

	// The scene's recovery interval, in seconds of game time.
	static int Interval()
	{
		// The private field is read by reflection and unboxed, so renaming staminaRecoverySeconds
		// or giving it a type other than int breaks every test that calls this.
		return (int)typeof(M1Game).GetField("staminaRecoverySeconds", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(M1Game.Instance);
	}

	// From Main: start a round (Game2), then back to Main as the editor can.
	const string Round = "call MainController.GoToOpen|wait 2|open Main|wait 1";
	/// <summary>
	/// Splitting on '|' lets Round be joined with other commands and run as one sequence, e.g.
	/// "wait 100|" + Round.
	/// </summary>
	static void Run(Play play, string lines) { play.Run(lines.Split('|')); }

	[Fact]
	public void TitleShowsIntroOnFirstStartOnlyAndHowToPlay()
	{
		using (var play = new Play()) {
			play.Run("wait 1", "call InitController.StartAssetBundleDownload", "wait 3", "call TitleController.ShowHowToPlayPopup");
			Assert.True(Shown("Title/dialogHowToPlay"));
			play.Run("call HowToPlayDialogController.CloseHowToPlayDialog");
			Assert.False(Shown("Title/dialogHowToPlay"));
			// The first GoToMain shows the intro and disables the start button instead of leaving
			// Title; GoToMain2 clears FirstTime, so the later GoToMain goes straight to Main.
			play.Run("call TitleController.GoToMain", "wait 1");
			Assert.True(Shown("Title/dialogIntro"));
			Assert.False(GameObject.Find("Title/startButton").GetComponent<Collider>().enabled);
			Assert.Equal("Title", Application.loadedLevelName);
			play.Run("call TitleController.GoToMain2", "wait 1");
			Assert.Equal(0, Pref("FirstTime"));
			Assert.Equal("Main", Application.loadedLevelName);
			play.Run("call MainController.GoToTitle", "wait 1", "call TitleController.GoToMain");
			Assert.False(Shown("Title/dialogIntro"));
			play.Run("wait 1");
			Assert.Equal("Main", Application.loadedLevelName);
		}
	}

	[Fact]
	public void MainSettlesLastRoundIntoTotalOnceAndRanks()
	{
		using (var play = new Play()) {
			// Stored 90 plus the unsettled 30 gives 120, the rank-2 boundary; opening Main again
			// must not add the 30 twice, because the current score is now "0".
			PlayerPrefs.SetString("UserTotalScore", "90");
			PlayerPrefs.SetString("UserCurrentScore", "30");
			play.ToMain();
			Assert.Equal("120", PlayerPrefs.GetString("UserTotalScore"));
			Assert.Equal("0", PlayerPrefs.GetString("UserCurrentScore"));
			Assert.Equal(2, Pref("UserRank"));
			Assert.Equal("2", Play.Label("Main/rankText"));
			Assert.Equal("1000", Play.Label("Main/goldText"));
			Assert.Equal("5", Play.Label("Main/staminaDigits"));
			Assert.All(Enumerable.Range(0, 5), i => Assert.True(Shown("Main/staminaIcons" + i)));
			UserTable saved = DBController.Instance.dbManager.Query<UserTable>("SELECT * FROM UserTable")[0];
			Assert.Equal("120", saved.total_score);
			Assert.Equal(2, saved.rank);
			play.Run("open Main", "wait 1");
			Assert.Equal("120", PlayerPrefs.GetString("UserTotalScore"));
		}
	}

	// The polling redraws the icons (the first N lit) and the digits ("+N" over five).
	[Theory]
	[InlineData(0, "0")]
	[InlineData(1, "1")]
	[InlineData(2, "2")]
	[InlineData(3, "3")]
	[InlineData(4, "4")]
	[InlineData(6, "+1")]
	public void StaminaIconsAndDigits(int stamina, string digits)
	{
		using (var play = new Play()) {
			play.ToMain();
			PlayerPrefs.SetInt("UserStamina", stamina);
			play.Run("wait 0.5");
			Assert.Equal(digits, Play.Label("Main/staminaDigits"));
			// With 6 stamina the loop expects all five icons lit, and the digits show the 1 above
			// five as "+1".
			for (int i = 0; i < 5; i++) Assert.Equal(i < stamina, Shown("Main/staminaIcons" + i));
		}
	}

	[Fact]
	public void BuyStaminaFor100Gold()
	{
		using (var play = new Play()) {
			play.ToMain();
			PlayerPrefs.SetInt("UserGold", 100);
			play.Run("call MainController.BuyStamina");
			Assert.Equal("体力を100ゴールドで\n回復しますか?", Play.Label("Main/staminaBuyDialog/Text"));
			Assert.True(MenuOn(false));
			// 100 gold pays exactly the price, leaving 0, and 5 + 5 = 10 stamina shows as "+5".
			play.Run("call MainController.BuyStaminaWithGold", "wait 1");
			Assert.Equal(0, Pref("UserGold"));
			Assert.Equal(10, Pref("UserStamina"));
			Assert.Equal("0", Play.Label("Main/goldText"));
			Assert.Equal("+5", Play.Label("Main/staminaDigits"));
		}
	}

	[Fact]
	public void TooLittleGoldOpensGoldShopDialogAndBlocksMenu()
	{
		using (var play = new Play()) {
			play.ToMain();
			PlayerPrefs.SetInt("UserGold", 99);
			play.Run("call MainController.BuyStamina");
			Assert.True(Shown("Main/goldShopDialog"));
			Assert.False(Shown("Main/staminaBuyDialog"));
			Assert.True(MenuOn(false));
			// Calling the purchase directly with 99 gold must still change neither gold nor
			// stamina.
			play.Run("call MainController.BuyStaminaWithGold");
			Assert.Equal(99, Pref("UserGold"));
			Assert.Equal(5, Pref("UserStamina"));
			play.Run("call goldShopDialog.CloseDialog");
			Assert.True(MenuOn(true));
		}
	}

	[Fact]
	public void OptionsTurnSoundAndMusicOnAndOff()
	{
		using (var play = new Play()) {
			play.ToMain();
			play.Run("call MainController.OpenOptionsDialog");
			Assert.True(Shown("optionsDialog/btnSoundOFF") && !Shown("optionsDialog/btnSoundON"));
			Assert.True(MenuOn(false));
			play.Run("call OptionsController.SoundOn", "call optionsDialog.CloseDialog");
			Assert.Equal(1, Pref("SFX"));
			Assert.Equal(new[] { 5 }, Enumerable.Range(0, 6).Where(i => M1Game.Instance.BGM[i].isPlaying));
			Assert.True(MenuOn(true));
			play.Run("call MainController.OpenOptionsDialog");
			Assert.True(Shown("optionsDialog/btnSoundON") && !Shown("optionsDialog/btnSoundOFF"));
			// Opening how-to-play from the options closes the options dialog but keeps the menu
			// blocked.
			play.Run("call OptionsController.SoundOff", "call MainController.OpenHowToPlayDialog");
			Assert.Equal(0, Pref("SFX"));
			Assert.DoesNotContain(M1Game.Instance.BGM, b => b.isPlaying);
			Assert.True(Shown("Main/howToPlayDialog") && !Shown("Main/optionsDialog"));
			Assert.True(MenuOn(false));
		}
	}

	// Below five, one stamina comes back an interval after the first deduction; a second round
	// meanwhile does not restart the wait. At five the recovery stops.
	[Fact]
	public void StaminaComesBackOverGameTime()
	{
		using (var play = new Play()) {
			play.ToMain();
			int interval = Interval();
			// Counted from the first deduction: this Round waits 3 s, then 100 s, a second Round 3
			// s, and interval − 116, so the check runs at interval − 10 (still 3). 20 s later, at
			// interval + 10, one comes back. That could not happen yet if the second deduction, at
			// about 103 s, had restarted the wait. One more interval brings 5 and clears the
			// timestamp.
			Run(play, Round);
			Assert.Equal(4, Pref("UserStamina"));
			Assert.NotEqual(0, Pref("StaminaTimestamp"));
			Run(play, "wait 100|" + Round + "|wait " + (interval - 116));
			Assert.Equal(3, Pref("UserStamina"));
			play.Run("wait 20");
			Assert.Equal(4, Pref("UserStamina"));
			play.Run("wait " + interval);
			Assert.Equal(5, Pref("UserStamina"));
			Assert.Equal(0, Pref("StaminaTimestamp"));
			Assert.Equal("5", Play.Label("Main/staminaDigits"));
			play.Run("wait " + interval);
			Assert.Equal(5, Pref("UserStamina"));
		}
	}

	[Fact]
	public void BuyingStaminaCancelsRecovery()
	{
		using (var play = new Play()) {
			play.ToMain();
			int interval = Interval();
			Run(play, Round + "|call MainController.BuyStamina|call MainController.BuyStaminaWithGold");
			// The round leaves 4 with recovery pending; buying adds 5 to reach 9 and clears
			// StaminaTimestamp, so nothing more arrives after a full interval.
			Assert.Equal(9, Pref("UserStamina"));
			Assert.Equal(0, Pref("StaminaTimestamp"));
			play.Run("wait " + (interval + 1));
			Assert.Equal(9, Pref("UserStamina"));
		}
	}

	// The stamina that came back while the app was closed is given when it starts again.
	[Fact]
	public void StaminaRecoveredWhileClosedIsGivenAtStart()
	{
		using (var play = new Play()) {
			int interval = Interval();
			PlayerPrefs.SetInt("UserStamina", 1);
			// Two intervals and 60 s have passed, so boot adds 2 (1 → 3) and the leftover 60 s
			// counts toward the next. At 3I − 5 s after the timestamp nothing more has come; at 3I
			// + 5 s the fourth arrives.
			PlayerPrefs.SetInt("StaminaTimestamp", M1Game.Instance.GetUnixTimestamp() - 2 * interval - 60);
			Player.Boot(Application.persistentDataPath);
			Assert.Equal(3, Pref("UserStamina"));
			play.Run("wait " + (interval - 65));
			Assert.Equal(3, Pref("UserStamina"));
			play.Run("wait 10");
			Assert.Equal(4, Pref("UserStamina"));
		}
	}

	// Rank is the count of thresholds reached: the boundaries and the top.
	[Theory]
	[InlineData(99L, 0)]
	[InlineData(100L, 1)]
	[InlineData(119L, 1)]
	[InlineData(120L, 2)]
	[InlineData(6924223177L, 99)]
	[InlineData(6924223178L, 100)]
	public void RankFromTotalScore(long score, int rank)
	{
		// Each pair sits one below a threshold and on it, e.g. 99 → 0 and 100 → 1.
		Assert.Equal(rank, RankManager.GetRankFromScore(score));
	}
}
