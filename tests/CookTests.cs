using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

// Starting a round, cooking, pausing and the result, then the rules they rest on.
public class CookTests
{
	const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;

	// Boots to Main, starts a round (rank 0: character 1, はなこ) and waits at the ingredient pickers.
	static void ToPickers(Play play)
	{
		play.ToMain();
		play.Run("call MainController.GoToOpen", "wait 6");
		Assert.True(GameObject.Find("Game2/btnStart") != null);
	}

	// Starts cooking with the picked ingredients and pins every gimmick of the round to one id.
	static GameController2 Cook(Play play, int gimmick)
	{
		var game = Play.Find<GameController2>();
		play.Run("call GameController2.PrepareGame");
		for (int i = 0; i < 1000 && !game.hasGameStarted; i++) play.Run("wait 0.01");
		Assert.True(game.hasGameStarted);
		typeof(GameController2).GetField("gimmicks", Private).SetValue(game, Enumerable.Repeat(gimmick, 40).ToList());
		return game;
	}

	// A finger that has made n whole turns (and a half) on the disc when the gimmick's check runs,
	// 4.9 s in, and lifts at 5.5 s.
	static string Turns(string disc, int n)
	{
		return "spin " + disc + " " + ((n + 0.5) * 5.5 / 4.9).ToString("0.####", CultureInfo.InvariantCulture) + " 5.5";
	}

	// Score and whole seconds left after one check: none 0 and 15.5 − 5.5 s, normal +12 points
	// and +3 s, extra +18 points and +6 s (character 1, base score 10).
	static string Outcome() { return Play.Label("Game2/scoreText") + " " + Play.Label("Game2/totalTimeText").Substring(0, 2); }
	static string Expected(string kind) { return kind == "extra" ? "18 15" : kind == "normal" ? "12 12" : "0 09"; }

	static int Owned(int itemId) { return DBController.Instance.GetNumberOfUserItemsByItemID(PlayerPrefs.GetString("UserID"), itemId); }
	static bool RowExists(int itemId) { return DBController.Instance.GetAllUserItems(PlayerPrefs.GetString("UserID")).Any(r => r.item_id == itemId); }

	[Fact]
	public void StartChecksAndDeductsStaminaThenOpensGame2()
	{
		using (var play = new Play()) {
			play.ToMain();
			PlayerPrefs.SetInt("UserStamina", 0);
			play.Run("call MainController.GoToOpen", "wait 2");
			Assert.Equal("Main", Application.loadedLevelName);
			Assert.Equal(0, PlayerPrefs.GetInt("UserStamina"));
			Assert.True(GameObject.Find("Main/btnStart").GetComponent<Collider>().enabled);

			PlayerPrefs.SetInt("UserStamina", 5);
			play.Run("call MainController.GoToOpen", "wait 2");
			Assert.Equal("Game2", Application.loadedLevelName);
			Assert.Equal(1, PlayerPrefs.GetInt("CurrentCharacter"));
			Assert.Equal(4, PlayerPrefs.GetInt("UserStamina"));
			Assert.Equal("はなこ", Play.Label("Game2/timerContainer/Label"));
			play.Run("wait 300");
			Assert.Equal(5, PlayerPrefs.GetInt("UserStamina"));
		}
	}

	[Fact]
	public void CookPicksInStockIngredientsDeductsThemAndScoresASpin()
	{
		using (var play = new Play()) {
			ToPickers(play);
			Assert.Contains("タコ", Play.Label("Game2/customerCharacter/SpeechBubble/TextLabel"));
			Assert.Contains("ソース", Play.Label("Game2/customerCharacter/SpeechBubble/TextLabel"));
			Assert.Equal("無限", Play.Label("Game2/selectPanel/ItemB/itemQuantity"));
			play.Run("call ItemB.ClickPrevious");
			Assert.Equal("チーズ", Play.Label("Game2/selectPanel/ItemB/itemName"));
			Assert.Equal("x0", Play.Label("Game2/selectPanel/ItemB/itemQuantity"));
			play.Run("call ItemB.ClickNext", "call ItemB.ClickNext");
			Assert.Equal("タコ", Play.Label("Game2/selectPanel/ItemB/itemName"));
			Assert.Equal("x3", Play.Label("Game2/selectPanel/ItemB/itemQuantity"));

			// エビ (113) is out of stock: the start does nothing.
			play.Run("call ItemB.ClickNext", "call GameController2.PrepareGame", "wait 2");
			Assert.True(GameObject.Find("Game2/selectPanel") != null);
			Assert.True(GameObject.Find("Game2/btnStart").GetComponent<Collider>().enabled);
			Assert.False(Play.Find<GameController2>().hasGameStarted);

			play.Run("call ItemB.ClickPrevious", "call ItemC.ClickNext");
			Cook(play, 1);
			Assert.Equal(2, Owned(112));
			Assert.Equal(2, Owned(152));
			Assert.Equal(0, Owned(113));
			play.Run(Turns("CT", 7));
			Assert.Equal(Expected("extra"), Outcome());
		}
	}

	[Fact]
	public void PauseFreezesTheRoundAndQuitGoesBackToMain()
	{
		using (var play = new Play()) {
			ToPickers(play);
			var game = Cook(play, 1);
			play.Run("wait 2", "call GameController2.PauseGame");
			Assert.True(game.isPaused);
			Assert.Equal(0f, Time.timeScale);
			string time = Play.Label("Game2/totalTimeText");
			string printed = play.Run("wait 10");
			Assert.DoesNotContain("Check:", printed);
			Assert.DoesNotContain("CT-0000-0000", printed);
			Assert.Equal(time, Play.Label("Game2/totalTimeText"));

			printed = play.Run("call PauseDialogController.ContinueGame", "wait 3");
			Assert.False(game.isPaused);
			Assert.Equal(1f, Time.timeScale);
			Assert.Contains("Check: 1", printed);
			Assert.NotEqual(time, Play.Label("Game2/totalTimeText"));

			play.Run("call GameController2.PauseGame", "call PauseDialogController.ConfirmQuit");
			Assert.True(GameObject.Find("Game2/pauseDialog/confirmDialog/BtnYes") != null);
			Assert.False(GameObject.Find("Game2/pauseDialog/btnContinueGame").GetComponent<Collider>().enabled);
			play.Run("call PauseDialogController.BackToMain", "wait 1");
			Assert.Equal("Main", Application.loadedLevelName);
			Assert.Equal(1f, Time.timeScale);
		}
	}

	[Fact]
	public void ResultShowsTasteGoldScoreGivesDropsAndSettlesOnMain()
	{
		using (var play = new Play()) {
			ToPickers(play);
			var game = Cook(play, 1);
			// Two turns a second: 9 turns, the extra bonus, at each of the 18 checks: 324, taste 5.
			play.Run("spin CT 182 91", "wait 10");
			Assert.Equal("324", Play.Label("Game2/resultTotalScoreText"));
			Assert.Equal("32", Play.Label("Game2/resultGoldText"));
			Assert.Equal("result_stamp5", GameObject.Find("Game2/taikoban").GetComponent<UISprite>().spriteName);
			Assert.Equal(5, DBController.Instance.GetTaikobanByCharacterID(PlayerPrefs.GetString("UserID"), 1));

			// Taste 5 draws four distinct prizes from one of the character's drop groups (1 or 2).
			var drops = game.allItemsFiltered.ToList();
			Assert.Equal(4, drops.Distinct().Count());
			var groups = GameDBController.Instance.GetAllDropItemsByGroupID(1).Concat(GameDBController.Instance.GetAllDropItemsByGroupID(2)).ToList();
			foreach (int id in drops) {
				DropItem drop = groups.First(d => d.item_id == id);
				Assert.Equal(id == 1 ? "x50G!" : "x" + drop.quantity + "個", Play.Label("Game2/rewardDialog/Amount"));
				Assert.Equal(GameDBController.Instance.GetItemNameByID(id), Play.Label("Game2/rewardDialog/Label"));
				if (id != 1) Assert.Equal((id == 112 || id == 152 ? 3 : 0) + drop.quantity, Owned(id));
				play.Run("call rewardDialog.GoToNextDropItem");
			}
			Assert.True(GameObject.Find("Game2/rewardDialog") == null);
			Assert.True(GameObject.Find("Game2/resultPanel/BtnBack") != null);
			int gold = 1000 + (drops.Contains(1) ? 50 : 0);
			Assert.Equal(gold, PlayerPrefs.GetInt("UserGold"));

			play.Run("call GameController2.GoToMain");
			Assert.Equal("324", PlayerPrefs.GetString("UserTotalScore"));
			Assert.Equal("0", PlayerPrefs.GetString("UserCurrentScore"));
			Assert.Equal(gold + 32, PlayerPrefs.GetInt("UserGold"));
			Assert.Equal(7, PlayerPrefs.GetInt("UserRank"));
			play.Run("wait 1");
			Assert.Equal("Main", Application.loadedLevelName);
		}
	}

	// CheckForBonus: the turns of the unbroken drag when the check runs decide the bonus.
	[Theory]
	[InlineData(1, "CT", 6, "normal")]
	[InlineData(1, "CT", 7, "extra")]
	[InlineData(1, "CT", 12, "extra")]
	[InlineData(1, "CT", 14, "none")]
	[InlineData(11, "CT", 2, "normal")]
	[InlineData(11, "CT", 3, "extra")]
	[InlineData(11, "CT", 4, "normal")]
	[InlineData(6, "CT", 15, "normal")]
	[InlineData(6, "CT", 16, "normal")]
	[InlineData(6, "CT", 17, "extra")]
	[InlineData(16, "CT/VerySmall", 6, "extra")]
	[InlineData(16, "CT/Small", 6, "normal")]
	[InlineData(16, "CT/Big", 6, "none")]
	[InlineData(3, "TR", 16, "normal")]
	[InlineData(3, "TR", 17, "extra")]
	public void BonusCheckRules(int gimmick, string disc, int turns, string kind)
	{
		using (var play = new Play()) {
			ToPickers(play);
			Cook(play, gimmick);
			play.Run(Turns(disc, turns));
			Assert.Equal(Expected(kind), Outcome());
		}
	}

	// The disc that earned a bonus stays for the next gimmick, but turning it there, away from
	// the new gimmick's place, earns nothing.
	[Fact]
	public void TurningADiscAwayFromTheGimmicksPlaceEarnsNoBonus()
	{
		using (var play = new Play()) {
			ToPickers(play);
			var game = Cook(play, 1);
			typeof(GameController2).GetField("gimmicks", Private).SetValue(game, new[] { 1 }.Concat(Enumerable.Repeat(3, 39)).ToList());
			play.Run(Turns("CT", 7));
			Assert.Equal("18", Play.Label("Game2/scoreText"));
			play.Run(Turns("CT", 8));
			Assert.Equal("18", Play.Label("Game2/scoreText"));
		}
	}

	// Each face the customer shows replaces and destroys the copy before it.
	[Fact]
	public void ExpressionChangesDestroyTheFaceTheyReplace()
	{
		using (var play = new Play()) {
			ToPickers(play);
			Cook(play, 1);
			var face = GameObject.Find("Game2/customerCharacter").GetComponent<UITexture>();
			var first = face.mainTexture;
			play.Run(Turns("CT", 6), "wait 0.5");
			var bonusFace = face.mainTexture;
			Assert.True(first == null && bonusFace != null);
			play.Run("wait 1.5");
			Assert.True(bonusFace == null && face.mainTexture != null);
		}
	}

	// A finger held still on the disc for more than one 0.1 s movement sample loses the bonus.
	[Theory]
	[InlineData(0.2f, "extra")]
	[InlineData(0.5f, "none")]
	public void FingerHeldStillBeforeTheCheckLosesTheBonus(float still, string kind)
	{
		using (var play = new Play()) {
			ToPickers(play);
			Cook(play, 1);
			HoldAfterTurns("Game2/gamePanel/CT/Big", 7.5f, 4.9f - still, 0.6f + still);
			Assert.Equal(Expected(kind), Outcome());
		}
	}

	// The favourite filling and sauce (112 and 152) together turn a normal bonus into the extra
	// points; the time added stays +3 s.
	[Theory]
	[InlineData("call ItemB.ClickNext", "call ItemC.ClickNext", "18 12")]
	[InlineData("call ItemB.ClickNext", "", "12 12")]
	[InlineData("", "call ItemC.ClickNext", "12 12")]
	public void FavouriteToppingRaisesANormalBonus(string filling, string sauce, string outcome)
	{
		using (var play = new Play()) {
			ToPickers(play);
			play.Run(filling, sauce);
			Cook(play, 1);
			play.Run(Turns("CT", 6));
			Assert.Equal(outcome, Outcome());
		}
	}

	// Starting deducts the filling and sauce; the "none" items 111 and 151 are not deducted and a
	// row that reaches 0 is deleted.
	[Theory]
	[InlineData("", "call ItemC.ClickNext", 111, 152)]
	[InlineData("call ItemB.ClickNext", "", 151, 112)]
	public void StartKeepsNoneItemsAndDeletesARowThatReachesZero(string filling, string sauce, int none, int last)
	{
		using (var play = new Play()) {
			ToPickers(play);
			DBController.Instance.DeductItem(PlayerPrefs.GetString("UserID"), last, 2);
			Assert.Equal(1, Owned(last));
			play.Run(filling, sauce);
			Cook(play, 1);
			Assert.Equal(9999999, Owned(none));
			Assert.False(RowExists(last));
		}
	}

	// Gold prizes go to UserGold up to 999999, and settling the round must not pass it either.
	[Fact]
	public void RoundGoldAndGoldPrizeStopAt999999()
	{
		using (var play = new Play()) {
			ToPickers(play);
			// Pin the drop draw: character 1 draws only from group 2, whose four items (gold 50
			// among them) taste 5 draws in full.
			var db = (SimpleSQL.SimpleSQLManager)typeof(GameDBController).GetField("dbManager", Private).GetValue(GameDBController.Instance);
			db.Execute("UPDATE characters SET drop_itemgroup1 = 2, drop_itemgroup2 = 0 WHERE char_id = 1");
			var game = Cook(play, 1);
			PlayerPrefs.SetInt("UserGold", 999990);
			play.Run("spin CT 182 91", "wait 10");
			Assert.Equal("9", Play.Label("Game2/resultGoldText"));
			Assert.Equal(new[] { 1, 113, 153, 203 }, game.allItemsFiltered.OrderBy(i => i));
			Assert.Equal(999999, PlayerPrefs.GetInt("UserGold"));
			while (GameObject.Find("Game2/rewardDialog/Amount").GetComponent<UILabel>().text != "x50G!") play.Run("call rewardDialog.GoToNextDropItem");
			Assert.Equal("ゴールド", Play.Label("Game2/rewardDialog/Label"));
		}
	}

	// NoBonus draws its voice clip from 6 to 10; the top draw plays "game_10".
	[Fact]
	public void NoBonusCanPlayClipTen()
	{
		FieldInfo field = typeof(UnityEngine.Random).GetField("random", BindingFlags.NonPublic | BindingFlags.Static);
		object saved = field.GetValue(null);
		try {
			using (var play = new Play()) {
				ToPickers(play);
				PlayerPrefs.SetInt("SFX", 1);
				Cook(play, 1);
				field.SetValue(null, new TopDraw());
				string printed = play.Run("wait 5");
				Assert.Contains("Check: 1", printed);
				Assert.Contains("PlayVoice: game_10", printed);
			}
		} finally {
			field.SetValue(null, saved);
		}
	}

	// HideBubble(delay) hides the customer's bubble after delay seconds.
	[Fact]
	public void HideBubbleWaitsItsDelay()
	{
		using (var play = new Play()) {
			ToPickers(play);
			play.Run("call CustomerCharacter.HideBubble 3", "wait 2.5");
			Assert.True(GameObject.Find("Game2/customerCharacter/SpeechBubble") != null);
			play.Run("wait 1");
			Assert.True(GameObject.Find("Game2/customerCharacter/SpeechBubble") == null);
		}
	}

	// Every integer draw gives its top value.
	class TopDraw : System.Random
	{
		public override int Next(int min, int max) { return max - 1; }
	}

	// A finger on the collider that turns `turns` times in `moving` seconds, then stays on the disc
	// without moving (Unity's Stationary phase) for `still` seconds and lifts. The spin command
	// cannot hold still, so the touch is set on the engine's input as the spin command sets it.
	static void HoldAfterTurns(string collider, float turns, float moving, float still)
	{
		FieldInfo pointed = typeof(Physics).GetField("pointed", BindingFlags.NonPublic | BindingFlags.Static);
		FieldInfo touches = typeof(Input).GetField("touches", BindingFlags.NonPublic | BindingFlags.Static);
		GameObject go = GameObject.Find(collider);
		pointed.SetValue(null, go.GetComponent<Collider>());
		Vector3 centre = Camera.main.WorldToScreenPoint(go.transform.position);
		int frames = (int)Math.Round(moving / Player.step), end = frames + (int)Math.Round(still / Player.step);
		for (int f = 0; f <= end + 1; f++) {
			float angle = -2f * Mathf.PI * turns * Math.Min(f, frames) / frames;
			var touch = new Touch { position = new Vector2(centre.x + 100f * Mathf.Cos(angle), centre.y + 100f * Mathf.Sin(angle)) };
			touch.phase = f == 0 ? TouchPhase.Began : f > end ? TouchPhase.Ended : f > frames ? TouchPhase.Stationary : TouchPhase.Moved;
			touches.SetValue(null, new[] { touch });
			Player.Frame();
		}
		touches.SetValue(null, new Touch[0]);
		pointed.SetValue(null, null);
	}
}
