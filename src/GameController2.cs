/*
 * Runs one round of a timed disc-spinning cooking minigame in a single Unity component: an intro,
 * ingredient selection, the play phase, a game-over sequence and a results screen with rewards.
 * Start hides the panels and launches the Begin and ShowItemSelection coroutines; the public
 * PrepareGame then deducts stock, runs a countdown and calls StartGame. During play, DoGimmick
 * runs every 5 seconds to pick the next target disc and schedules CheckForBonus 4.9 s later, while
 * Update gathers drag and rotation counters that CheckForBonus scores. Bonuses add score and time;
 * when either timer runs out, ProcessGameOver derives gold and taste level and hands off to
 * ShowResult, ShowResults and finally GoToMain or Retry, which write the totals to PlayerPrefs.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System;
using System.Xml;

/// <summary>
/// Holds every scene reference and all per-round state; the coroutines, Invoke timers and Update
/// below share these fields, so their resets and guards must stay in step.
/// </summary>
public class GameController2 : MonoBehaviour {

	/// <summary>
	/// Cached scene instance; it is filled lazily on first access to Instance.
	/// </summary>
	private static GameController2 _instance;
	/// <summary>
	/// On first access this searches the scene with FindObjectOfType and caches the result; if no
	/// instance exists, it returns null and searches again on the next access.
	/// </summary>
	public static GameController2 Instance {
		get {
			if (_instance == null) {
				_instance = FindObjectOfType<GameController2>();
			}
			return _instance;
		}
	}

	// GUI most frequently used
	[SerializeField][Header("GUI")] private UILabel rotationsText;
	/// <summary>
	/// Debug-style labels written by CheckForBonus: the final rotation count of each window and the
	/// running check number.
	/// </summary>
	[SerializeField] private UILabel finalRotationsText;
	[SerializeField] private UILabel checkText;
	[SerializeField] private GameObject header;
	[SerializeField] private GameObject scoreText;
	[SerializeField] private GameObject timerContainer;
	/// <summary>
	/// Its local x scale is the remaining fraction of the per-bonus timer; Update rewrites it every
	/// frame and ProcessGameOver sets it to 0.
	/// </summary>
	[SerializeField] private GameObject timerBar;
	[SerializeField] private GameObject pauseButton;
	[SerializeField] private GameObject bonusTimeLabel;
	[SerializeField] private GameObject scoreDisplay;
	[SerializeField] private GameObject cover;
	[SerializeField] private GameObject pauseDialog;
	[SerializeField] private GameObject background;
	[SerializeField] private UILabel totalTimeText;

	// Characters
	[SerializeField][Header("Characters")] private GameObject customerCharacter;
	[SerializeField] private GameObject customerCharacterSpeechBubble;
	[SerializeField] private Texture2D[] customerCharacterText;
	[SerializeField] private GameObject takoCharacter;
	[SerializeField] private Texture2D[] takoCharacterText;

	// Select panel scene 1
	[Header("Select Panel")]
	[SerializeField] private GameObject selectPanel;
	/// <summary>
	/// Enabled one at a time with a 0.1 s stagger in ShowItemSelection.
	/// </summary>
	[SerializeField] private GameObject[] selectors;
	[SerializeField] private GameObject btnStart;

	// Game scene
	[Header("Gameplay")]
	[SerializeField] private GameObject countDown;
	[SerializeField] private GameObject ingredient;
	[SerializeField] private GameObject gamePanel;
	[SerializeField] private GameObject ironPlate;
	[SerializeField] private GameObject bonusLabel;
	[SerializeField] private UILabel bonusScoreLabel;
	[SerializeField] private GameObject takoyakiBall;
	/// <summary>
	/// Cooking stages of the ball; indices 0 to 3 are used, so the array needs at least four
	/// entries. PrepareGameCoroutine steps through 0, 1 and 2, LateUpdate enables 3, and
	/// HideTakoyakiBallPhase2 fades out and hides 2.
	/// </summary>
	[SerializeField] private GameObject[] takoyakiBallPhase;
	[SerializeField] public ParticleSystem fxSparkles;
	[SerializeField] public ParticleSystem fxSparklesBonus;
	[SerializeField] public ParticleSystem fxSparklesColor;
	[SerializeField] private ParticleSystem fxSmoke;
	/// <summary>
	/// One disc per location code. Their parents are named after a location code (CT, TL, TR, BL,
	/// BR); the raycast in Update hits children named Big, Small or VerySmall and reads the
	/// location from the hit collider's parent name.
	/// </summary>
	[SerializeField] private GameObject discCT;
	[SerializeField] private GameObject discTL;
	[SerializeField] private GameObject discTR;
	[SerializeField] private GameObject discBL;
	[SerializeField] private GameObject discBR;
	/// <summary>
	/// LateUpdate moves this camera toward an offset from ironPlateCameraOrigin that depends on
	/// which location is being dragged.
	/// </summary>
	[SerializeField] public Camera ironPlateCamera;
	/// <summary>
	/// Has a child for each location code, each holding ArrowBig, ArrowSmall, ArrowVSmall and
	/// ArrowNeutral; ActivateGuides shows exactly one child and one arrow for each gimmick.
	/// </summary>
	[SerializeField] private GameObject guides;

	// Game over
	[SerializeField][Header("Game Over")] private GameObject successPanel;
	[SerializeField] private GameObject successPanelShine;
	[SerializeField] private GameObject successPanelImage;

	// Result panel scene after game
	[SerializeField][Header("Result Panel")] private GameObject resultPanel;
	[SerializeField] private GameObject taikoban;
	[SerializeField] private UILabel resultScoreText;
	[SerializeField] private UILabel resultBonusText;
	[SerializeField] private UILabel resultTasteText;
	[SerializeField] private UILabel resultGoldText;
	[SerializeField] private UILabel resultExpText;
	[SerializeField] private UILabel resultTotalScoreText;
	[SerializeField] private GameObject rewardDialog;

	// Item selection
	[SerializeField] private GameObject[] UIItems;

	// Variables
	/// <summary>
	/// Use these variables to pass data between scenes.
	/// Problem exists when scene loads, wherein variables are initialized to their default values.
	/// </summary>
	[HideInInspector] public int selectedIngredient1;
	/// <summary>
	/// Item IDs checked for stock in PrepareGame, deducted in PrepareGameCoroutine, compared with
	/// the character's favourites in IsToppingOK, and (ingredient 3) used to pick the finish image.
	/// </summary>
	[HideInInspector] public int selectedIngredient2;
	[HideInInspector] public int selectedIngredient3;

	// Objects to manipulate
	[SerializeField] private UITexture finalTakoyakiImage;
	[SerializeField] private UISprite finalTakoyakiName;
	[SerializeField] private GameObject resultBackgroundGood;
	[SerializeField] private GameObject resultBackgroundBad;
	[SerializeField] private GameObject resultBackgroundLoop;
	/// <summary>
	/// Rest positions captured in Awake, before any lerp runs; LateUpdate eases the camera and ball
	/// back toward them.
	/// </summary>
	[HideInInspector] public Vector2 ironPlateCameraOrigin;
	[HideInInspector] public Vector2 takoyakiBallOrigin;
	Vector2 discCTOrigin;
	Vector2 discTLOrigin;
	Vector2 discTROrigin;
	Vector2 discBLOrigin;
	Vector2 discBROrigin;
	Vector2 bonusTimeLabelOrigin;

	// Gameplay variables
	private float timer = 15.50f;
	private float fullTimer = 90.50f;
	/// <summary>
	/// True while a pointer drag over a disc collider is in progress; it drives the sparkles, the
	/// camera and ball movement in LateUpdate, and the CheckMovement sampling.
	/// </summary>
	[HideInInspector] public bool isDragging;
	[HideInInspector]public GameObject currentDisc;
	/// <summary>
	/// Frame counts of angle changes within the current drag: a non-increasing z angle counts
	/// toward Pos and an increasing one toward Neg. CheckForBonus uses their ratio to judge the
	/// spin direction.
	/// </summary>
	[HideInInspector] public int discRotationDirectionPos;
	[HideInInspector] public int discRotationDirectionNeg;
	[HideInInspector] private Vector3 dir;
	RaycastHit hit;
	Ray ray;
	Vector2 discScreenPoint;
	/// <summary>
	/// Total pointer travel in screen pixels since the drag began; CheckMovement compares it with
	/// oldDraggedDistance every 0.1 s to detect stalls.
	/// </summary>
	float draggedDistance;
	Vector2 lastPosition;
	/// <summary>
	/// trackMouse enables distance accumulation; firstEntry makes the next drag frame reset all
	/// accumulators and record the start position.
	/// </summary>
	bool trackMouse;
	bool firstEntry;
	/// <summary>
	/// Previous euler angles, used to work out the per-frame change in z; DoGimmick seeds it from
	/// the ball, and each drag frame then overwrites it with the disc's angles.
	/// </summary>
	Vector3 lastEuler;
	/// <summary>
	/// rotationAngle is the last pointer angle around the disc centre in degrees; rotationAmount is
	/// the signed sum of per-frame deltas, so it can grow past ±360.
	/// </summary>
	float rotationAngle;
	float rotationAmount;
	GameObject previousDisc;
	/// <summary>
	/// Number of drag frames spent on each disc size during the current gimmick window; they are
	/// reset only in DoGimmick.
	/// </summary>
	int discBig;
	int discSmall;
	int discVerySmall;
	/// <summary>
	/// Parent of the dragged collider; its name (a location code) selects the camera and ball
	/// offsets in LateUpdate.
	/// </summary>
	GameObject currentPosition;
	/// <summary>
	/// Whole turns taken from rotationAmount, ignoring direction.
	/// </summary>
	int numOfRotations;
	int numOfRotationsTakoyakiBall;
	/// <summary>
	/// Location object kept visible from the previous window when the player finished it on the
	/// target location; otherwise null, so DoGimmick shows only the new target.
	/// </summary>
	GameObject lastDisc;
	Vector3 takoyakiBallOriginalSize;
	Vector3 cylinderContainerCTColliderOriginalSize;
	Vector3 cylinderContainerOrigin;
	Vector2 gamePanelOrigin;
	Vector2 currentCylinderOrigin;
	Vector2 panCameraOrigin;
	/// <summary>
	/// Count of CheckForBonus calls, shown only in the log and checkText.
	/// </summary>
	int check;

	// Bonus
	public float bonus;
	private string bonusToShow;

	// Formatting result variables
	public int tasteLevel;
	private int obtainedGold;

	// Formatting result variables
	int fullRotations;
	float lastAngle;
	float angle;
	/// <summary>
	/// Number of 0.1 s samples in the current window in which the drag distance did not grow; more
	/// than one cancels the bonus.
	/// </summary>
	int wrongMovements;

	// Timer index
	private int timerIndex;

	// Bonus label
	Vector2 bonusLabelOrigin;

	// Gimmicks
	IList<int> gimmicks;
	int gimmickIndex;
	/// <summary>
	/// Full identifier in the form LOCATION-SPEED-SIZE; DoGimmick splits it into the three public
	/// fields below, and CheckForBonus matches the whole string against its rules.
	/// </summary>
	string gimmickIdentifier;
	[HideInInspector] public string gimmickIdentifierLocation;
	[HideInInspector] public string gimmickIdentifierSpeed;
	[HideInInspector] public string gimmickIdentifierSize;
	int previousGimmick;

	// States
	public bool hasGameStarted;
	public bool isGameOver;
	public bool isPaused;
	bool isLastBonusCheck;
	bool hasTimerStarted;
	/// <summary>
	/// Makes sure the repeating alert sound is started only once per timer period; StartTimer
	/// clears it.
	/// </summary>
	bool isTimeAlert;
	[HideInInspector] public bool isPauseDialog;

	//LIST FOR REWARDS
	public List<int> allItems;
	public List<int> allItemsFiltered;
	public Dictionary<int, int> goldItemsFiltered;

	// Miscellaneous
	int score;

	/// <summary>
	/// Denominator for the timer bar after an extra bonus; while it is zero the bar divides by
	/// 15.5.
	/// </summary>
	float newGameTimer;
	/// <summary>
	/// Value of draggedDistance at the previous CheckMovement sample.
	/// </summary>
	float oldDraggedDistance;

	/// <summary>
	/// Resets the round state and records the rest positions and sizes of the moving objects before
	/// Start or any tween changes them.
	/// </summary>
	void Awake() {
		score = 0;
		bonus = 0.00f;
		tasteLevel = 0;
		gimmickIndex = 0;

		// Starts with a full timer bar.
		timerBar.transform.localScale = new Vector2 (1.00f, 1.00f);
		takoyakiBallOrigin = new Vector2(takoyakiBall.transform.localPosition.x, takoyakiBall.transform.localPosition.y);
		bonusLabelOrigin = new Vector2(bonusLabel.transform.localPosition.x, bonusLabel.transform.localPosition.y);

		takoyakiBallOriginalSize = new Vector3(takoyakiBall.transform.localScale.x, takoyakiBall.transform.localScale.y, takoyakiBall.transform.localScale.z);
		ironPlateCameraOrigin = new Vector2(ironPlateCamera.transform.localPosition.x, ironPlateCamera.transform.localPosition.y);
		discCTOrigin = new Vector2(discCT.transform.localPosition.x, discCT.transform.localPosition.y);
		discTLOrigin = new Vector2(discTL.transform.localPosition.x, discTL.transform.localPosition.y);
		discTROrigin = new Vector2(discTR.transform.localPosition.x, discTR.transform.localPosition.y);
		discBLOrigin = new Vector2(discBL.transform.localPosition.x, discBL.transform.localPosition.y);
		discBROrigin = new Vector2(discBR.transform.localPosition.x, discBR.transform.localPosition.y);
		gamePanelOrigin = new Vector2(gamePanel.transform.localPosition.x, gamePanel.transform.localPosition.y);
		bonusTimeLabelOrigin = new Vector2(bonusTimeLabel.transform.localPosition.x, bonusTimeLabel.transform.localPosition.y);

		hasGameStarted = false;
		isGameOver = false;
		isPaused = false;
		isDragging = false;
		currentDisc = null;
		lastDisc = null;
		currentPosition = null;
		hasTimerStarted = false;
		isPauseDialog = false;
		obtainedGold = 0;
		previousGimmick = 0;
		timerIndex = 0;
		// Created here because ShowResults only ever adds to it.
		allItems = new List<int>();
	}

	/// <summary>
	/// Hides every gameplay and result element so only the select panel remains, sets the customer
	/// portrait and name, logs the scoring constants and starts the intro.
	/// </summary>
	void Start () {

		// Hide things
		header.SetActive(false);
		bonusTimeLabel.SetActive(false);
		pauseButton.SetActive(false);
		scoreDisplay.SetActive(false);
		countDown.SetActive(false);
		ingredient.SetActive(false);
		gamePanel.SetActive(false);
		ironPlate.SetActive(false);
		takoyakiBall.SetActive(false);
		selectPanel.SetActive(true);
		successPanel.SetActive(false);
		cover.SetActive(false);
		pauseDialog.SetActive(false);
		resultPanel.SetActive(false);
		rewardDialog.SetActive(false);
		bonusLabel.SetActive(false);
		taikoban.SetActive(false);
		guides.SetActive(false);
		totalTimeText.gameObject.SetActive(false);

		// Status
		if(PlayerPrefs.GetInt("CurrentCharacter") != 0) { // Normal character

			// Image
			Texture2D characterTex = Instantiate(Resources.Load("Characters/" + GameDBController.Instance.GetCharacterFilenameByID(PlayerPrefs.GetInt("CurrentCharacter")))) as Texture2D;
			customerCharacter.GetComponent<UITexture>().mainTexture = characterTex;

		} else { // Special character

		}

		timerContainer.transform.FindChild("Label").GetComponent<UILabel>().text = GameDBController.Instance.GetCharacterNameByID(PlayerPrefs.GetInt("CurrentCharacter")).ToString();
		Debug.Log("User rank:" + PlayerPrefs.GetInt ("UserRank"));
		// These log calls run the same scoring formulas used later; with NumberOfBonusChecks fixed
		// at 18, a base score of 90 logs 100, 150 and a maximum of 2700.
		Debug.Log ("maxscore:"+MaxPossibleScore());
		Debug.Log ("numbonuschecks:"+NumberOfBonusChecks());
		Debug.Log ("bonus:"+NormalBonus());
		Debug.Log ("extrabonus:"+ExtraBonus());
		StartCoroutine(Begin());
	}

	/// <summary>
	/// Staged intro: header, then customer, speech bubble and Tako line, taking about 2.9 s in
	/// total before ShowItemSelection takes over.
	/// </summary>
	IEnumerator Begin() {

		Debug.Log ("Begin");

		// Hide stuff
		customerCharacterSpeechBubble.SetActive(false);
		customerCharacter.SetActive(false);
		takoCharacter.SetActive(false);
		foreach(GameObject selector in selectors) {
			selector.SetActive(false);
		}
		btnStart.SetActive(false);

		// Delay
		yield return new WaitForSeconds(0.5f);
		header.SetActive(true);
		// MoveFrom starts the header at local y 800 and slides it back to its placed position in
		// 0.5 s.
		iTween.MoveFrom (header, iTween.Hash("time", 0.5f, "y", 800f, "easetype", iTween.EaseType.easeOutCubic, "isLocal", true));
		M1Game.Instance.PlaySound(2);

		// Delay
		yield return new WaitForSeconds(0.4f);
		customerCharacter.SetActive(true);
		iTween.MoveFrom(customerCharacter, iTween.Hash("time", 0.8f, "x", 510, "easetype", iTween.EaseType.easeOutCubic, "isLocal", true));
		yield return new WaitForSeconds(0.8f);

		// Customer's speech bubble
		customerCharacterSpeechBubble.SetActive(true);
		string text01 = GameDBController.Instance.GetCharacterTextFileByID(PlayerPrefs.GetInt ("CurrentCharacter"), 1);
		// DB text stores line breaks as the two characters backslash and n; every text read in
		// this class is converted to real newlines before display.
		text01 = text01.Replace ("\\n", "\n");
		customerCharacter.GetComponent<CustomerCharacter>().SetText(text01);

		iTween.ScaleFrom (customerCharacterSpeechBubble, iTween.Hash("time", 0.3f, "x", 0.5f, "y", 0.5f, "easetype", iTween.EaseType.spring, "isLocal", true));
		yield return new WaitForSeconds(0.2f);

		// Tako speech bubble
		takoCharacter.SetActive(true);
		takoCharacter.GetComponent<TakoCharacter>().SetTextLabelCustom ("お客さん来たで〜");
		yield return new WaitForSeconds(1.0f);

		StartCoroutine (ShowItemSelection());
	}

	/// <summary>
	/// Shows the customer's request, highlighting the two favourite items, then pops in the
	/// selectors and the start button.
	/// </summary>
	IEnumerator ShowItemSelection() {

		// Customer's speech bubble
		string loveTop1 = GameDBController.Instance.GetItemNameByID(GameDBController.Instance.GetCharacterLoveTop1ByID(PlayerPrefs.GetInt ("CurrentCharacter")));
		string loveTop2 = GameDBController.Instance.GetItemNameByID(GameDBController.Instance.GetCharacterLoveTop2ByID(PlayerPrefs.GetInt ("CurrentCharacter")));

		string text02 = GameDBController.Instance.GetCharacterTextFileByID(PlayerPrefs.GetInt ("CurrentCharacter"), 2);
		// Replaces the quoted love_top placeholders with the favourite item names, wrapped in NGUI
		// colour markup so they show in red.
		text02 = text02.Replace("\"love_top1\"", "[c][ff0000]"+ loveTop1 +"[-][/c]");
		text02 = text02.Replace("\"love_top2\"", "[c][ff0000]"+ loveTop2 +"[-][/c]");
		text02 = text02.Replace ("\\n", "\n");

		// Blah blah blah
		customerCharacter.GetComponent<CustomerCharacter>().SetText(text02);
		takoCharacter.GetComponent<TakoCharacter>().SetTextLabelCustom ("具材を決めて焼くんや!");

		yield return new WaitForSeconds(0.2f);

		// Selectors
		for(var i = 0; i < selectors.Length; i++) {
			selectors [i].SetActive(true);
			iTween.ScaleFrom (selectors[i], iTween.Hash("time", 0.4f, "x", 0.5f, "y", 0.5f, "easetype", iTween.EaseType.easeOutElastic));
			yield return new WaitForSeconds(0.1f);
		}

		yield return new WaitForSeconds(0.1f);

		// Button Start
		btnStart.SetActive(true);
		iTween.ScaleFrom (btnStart, iTween.Hash("time", 0.4f, "x", 0.5f, "y", 0.5f, "easetype", iTween.EaseType.easeOutElastic));
	}

	/// <summary>
	/// Starts the round only when the user holds at least one of both selectedIngredient2 and
	/// selectedIngredient3; otherwise it does nothing. The check also applies to IDs 111 and 151,
	/// which PrepareGameCoroutine does not deduct.
	/// </summary>
	public void PrepareGame() {

		// Check stock (dsc1)
		if(DBController.Instance.GetNumberOfUserItemsByItemID(PlayerPrefs.GetString("UserID"), selectedIngredient2) > 0) {

			// Check stock (dsc2)
			if(DBController.Instance.GetNumberOfUserItemsByItemID(PlayerPrefs.GetString("UserID"), selectedIngredient3) > 0) {
				StartCoroutine(PrepareGameCoroutine());
			} else {
			}
		} else {
		}
	}

	/// <summary>
	/// Moves from selection to play: shows the game UI, throws the ingredient, deducts stock, swaps
	/// ball phases and runs the Ready/Start countdown. Including all waits, it takes about 6.7 s
	/// before StartGame.
	/// </summary>
	IEnumerator PrepareGameCoroutine() {

		// Turning off the start button collider keeps a second press from starting this coroutine
		// again.
		btnStart.GetComponent<Collider> ().enabled = false;

		Debug.Log ("IEnumerator PrepareGameCoroutine");

		yield return new WaitForSeconds(0.5f);
		totalTimeText.gameObject.SetActive(true);
		totalTimeText.text = "15:00";
		// The background object is destroyed rather than hidden, so it stays gone for the rest of
		// this scene.
		Destroy (background);
		background = null;
		selectPanel.SetActive (false);
		takoyakiBall.SetActive(true);
		gamePanel.SetActive(true);
		ironPlate.SetActive(true);
		scoreDisplay.SetActive(true);
		pauseButton.SetActive(true);

		string text04 = GameDBController.Instance.GetCharacterTextFileByID(PlayerPrefs.GetInt ("CurrentCharacter"), 4);
		text04 = text04.Replace ("\\n", "\n");

		// Blah blah blah
		customerCharacter.GetComponent<CustomerCharacter>().SetText(text04);
		takoCharacter.GetComponent<TakoCharacter>().SetTextLabelCustom ("生地と具を入れて〜");

		// Reset cauldron
		foreach (GameObject ball in takoyakiBallPhase)
				ball.SetActive (false);

		// Show new cauldron
		yield return new WaitForSeconds(0.8f);
		takoyakiBallPhase[0].SetActive(true);
		iTween.ScaleFrom(takoyakiBallPhase [0], iTween.Hash("time", 1f, "x", 0.3f, "y", 0.3f));

		// Show ingredient on hand
		yield return new WaitForSeconds(0.5f);
		ingredient.SetActive(true);

		// Ingredient
		string iconText = GameDBController.Instance.GetItemIconByID(selectedIngredient2);
		// The ingredient's icon name has its icon_g_ prefix changed to gg_ to find the matching
		// texture under Resources/Ingredients.
		iconText = iconText.Replace ("icon_g_", "gg_");
		if (iconText != null) {
			Texture2D ingredientTex = Instantiate(Resources.Load ("Ingredients/" + iconText)) as Texture2D;
			ingredient.GetComponent<UITexture>().mainTexture = ingredientTex;
			iTween.MoveTo(ingredient, iTween.Hash ("path", iTweenPath.GetPath ("IngredientThrowPath"), "time", 0.5f, "easetype", iTween.EaseType.easeInSine));
		}

		UserItemsTable deductedIngredient;

		// Filling is not empty, deduct it
		if(selectedIngredient2 != 111) {
			deductedIngredient = new UserItemsTable ();
			deductedIngredient.item_id = selectedIngredient2;
			deductedIngredient.user_id = PlayerPrefs.GetString ("UserID");
			deductedIngredient.type = GameDBController.Instance.GetItemTypeByID (selectedIngredient2);
			deductedIngredient.quantity = DBController.Instance.GetNumberOfUserItemsByItemID (PlayerPrefs.GetString ("UserID"), selectedIngredient2) - 1;
			deductedIngredient.updated_timestamp = M1Game.Instance.GetUnixTimestamp ().ToString ();
			DBController.Instance.dbManager.UpdateTable (deductedIngredient);

			if (DBController.Instance.GetNumberOfUserItemsByItemID(PlayerPrefs.GetString("UserID"), selectedIngredient2) == 0) {
				UserItemsTable itemToDelete = new UserItemsTable ();
				itemToDelete.item_id = selectedIngredient2;
				DBController.Instance.dbManager.Delete<UserItemsTable>(itemToDelete);
			}
		}

		// Sauce is not empty, deduct it
		if(selectedIngredient3 != 151) {
			deductedIngredient = new UserItemsTable ();
			deductedIngredient.item_id = selectedIngredient3;
			deductedIngredient.user_id = PlayerPrefs.GetString ("UserID");
			deductedIngredient.type = GameDBController.Instance.GetItemTypeByID (selectedIngredient3);
			deductedIngredient.quantity = DBController.Instance.GetNumberOfUserItemsByItemID (PlayerPrefs.GetString ("UserID"), selectedIngredient3) - 1;
			deductedIngredient.updated_timestamp = M1Game.Instance.GetUnixTimestamp ().ToString ();
			DBController.Instance.dbManager.UpdateTable (deductedIngredient);

			if (DBController.Instance.GetNumberOfUserItemsByItemID(PlayerPrefs.GetString("UserID"), selectedIngredient3) == 0) {
				UserItemsTable itemToDelete = new UserItemsTable ();
				itemToDelete.item_id = selectedIngredient3;
				DBController.Instance.dbManager.Delete<UserItemsTable>(itemToDelete);
			}
		}

		// Delay
		yield return new WaitForSeconds(0.5f);
		// Phase 1 appears 0.4 s before phase 0 is hidden, so the two overlap and no frame shows an
		// empty plate.
		takoyakiBallPhase[1].SetActive(true);

		// Ensures 1st time and 2nd time
		yield return new WaitForSeconds(0.4f);
		takoyakiBallPhase[0].SetActive(false);

		yield return new WaitForSeconds(0.6f);
		takoCharacter.GetComponent<TakoCharacter>().SetTextLabelCustom ("クルクル回すんやで!");

		// Show count down
		countDown.SetActive(true);
		iTween.PunchScale(countDown, iTween.Hash("time",0.8f, "x", 0.2f, "y", 0.2f, "z", 0.2f, "isLocal", true));
		countDown.transform.FindChild ("Ready").gameObject.SetActive(false);
		countDown.transform.FindChild ("Start").gameObject.SetActive(false);

		yield return new WaitForSeconds(0.3f);
		countDown.transform.FindChild ("Ready").gameObject.SetActive(true);
		iTween.MoveFrom (countDown.transform.FindChild ("Ready").gameObject, iTween.Hash ("time", 1f, "x", 600f, "isLocal", true));
		yield return new WaitForSeconds(1.5f);
		countDown.transform.FindChild ("Ready").gameObject.SetActive(false);
		countDown.transform.FindChild ("Start").gameObject.SetActive(true);
		iTween.PunchScale(countDown.transform.FindChild ("Start").gameObject, iTween.Hash("time",0.4f, "x", 0.2f, "y", 0.2f, "z", 0.2f, "isLocal", true));
		yield return new WaitForSeconds(1.2f);

		// Fades the countdown out while it grows by 0.5 in scale over 0.7 s.
		countDown.GetComponent<TweenAlpha>().PlayForward();
		iTween.ScaleTo(countDown, iTween.Hash("time", 0.7f, "x", countDown.transform.localScale.x + 0.5f, "y", countDown.transform.localScale.y+0.5f, "isLocal", true, "easetype", iTween.EaseType.linear));

		// Delay
		yield return new WaitForSeconds(0.7f);
		takoyakiBallPhase[2].SetActive(true);

		// Delay
		yield return new WaitForSeconds(0.2f);
		takoyakiBallPhase[1].SetActive(false);

		// Start the game
		StartGame ();
	}
	
	/// <summary>
	/// Begins play: builds the gimmick list before the repeating DoGimmick call that reads it, then
	/// starts the 15.5 s timer.
	/// </summary>
	void StartGame() {

		Debug.Log ("void StartGame");

		// Configure UI
		ingredient.SetActive(false);

		Debug.Log ("topping:" + IsToppingOK());

		// Start gimmicks
		GetGimmicks ();
		hasGameStarted = true;
		InvokeRepeating ("DoGimmick", 0f, 5f);
		StartTimer(false);
		M1Game.Instance.PlaySound(5);

		// Set score
		scoreText.GetComponent<UILabel>().text = score.ToString();
	}

	/// <summary>
	/// Draws 40 gimmick IDs, weighted, from the current character's gimmick group; this count
	/// limits how many DoGimmick calls can run before gimmickIndex passes the end of the list.
	/// </summary>
	void GetGimmicks() {
		int group = GameDBController.Instance.GetCharacterGimmickGroupByID(PlayerPrefs.GetInt ("CurrentCharacter"));
		List<TableGimmickGroups> list = GameDBController.Instance.GetAllGimmicksByGroupID(group);
		gimmicks = M1Game.Instance.GetRandomGimmicksFromListByWeight(list, 40);
	}

	/// <summary>
	/// Starts one 5-second gimmick window: takes the next ID, shows its target disc and guide,
	/// clears the counters, and schedules the bonus check and movement sampling. Paused or finished
	/// games skip the whole window, including the scheduling.
	/// </summary>
	void DoGimmick() {
		if(hasGameStarted && !isGameOver  && !isPaused) {

			int ID = gimmicks[gimmickIndex];
			gimmickIndex ++;

			// Get gimmick
			gimmickIdentifier = GameDBController.Instance.GetGimmickIdentifierByID(ID);

			Debug.Log(gimmickIdentifier);

			// Show new small cylinder lol
			string[] components = gimmickIdentifier.Split('-');
			gimmickIdentifierLocation = components[0];
			gimmickIdentifierSpeed = components[1];
			gimmickIdentifierSize = components[2];

			// Enable small cylinder plate
			if(lastDisc == null) { // null disc
				Debug.Log ("null");
				switch(gimmickIdentifierLocation) {
					case "CT" :
						discCT.SetActive (true);
						discTL.SetActive (false);
						discTR.SetActive (false);
						discBL.SetActive (false);
						discBR.SetActive (false);
						break;
					case "TL" :
						discCT.SetActive (false);
						discTL.SetActive (true);
						discTR.SetActive (false);
						discBL.SetActive (false);
						discBR.SetActive (false);
						break;
					case "TR" :
						discCT.SetActive (false);
						discTL.SetActive (false);
						discTR.SetActive (true);
						discBL.SetActive (false);
						discBR.SetActive (false);
						break;
					case "BL" :
						discCT.SetActive (false);
						discTL.SetActive (false);
						discTR.SetActive (false);
						discBL.SetActive (true);
						discBR.SetActive (false);
						break;
					case "BR" :
						discCT.SetActive (false);
						discTL.SetActive (false);
						discTR.SetActive (false);
						discBL.SetActive (false);
						discBR.SetActive (true);
						break;
					default :
						break;
				}
			} else {
				switch(gimmickIdentifierLocation) {
					case "CT" :
						discCT.SetActive (true);
						break;
					case "TL" :
						discTL.SetActive (true);
						break;
					case "TR" :
						discTR.SetActive (true);
						break;
					case "BL" :
						discBL.SetActive (true);
						break;
					case "BR" :
						discBR.SetActive (true);
						break;
					default :
						break;
				}
			}

			// Talk to customer
			takoCharacter.GetComponent<TakoCharacter>().SetTextLabel(ID);

			// Clears every per-window accumulator so that CheckForBonus judges only input from
			// this window.
			discBig = 0;
			discSmall = 0;
			discVerySmall = 0;
			discRotationDirectionPos = 0;
			discRotationDirectionNeg = 0;
			lastEuler = takoyakiBall.transform.eulerAngles;
			rotationAngle = 0;
			rotationAmount = 0;
			draggedDistance = 0;
			trackMouse = false;
			firstEntry = true;
			numOfRotations = 0;
			wrongMovements = 0;
			oldDraggedDistance = 0;

			StartCoroutine (ActivateGuides ());

			// The check at 4.9 s lands just before the next DoGimmick at 5 s. CheckForBonus
			// cancels the 0.1 s CheckMovement sampling, so each window starts its own sampling
			// afresh.
			Invoke("CheckForBonus", 4.90f);
			InvokeRepeating("CheckMovement", 0.1f, 0.1f);
		}
	}

	/// <summary>
	/// Shows the guide for the target location for about 2 s, with the arrow chosen by size and a
	/// spin chosen by speed, then resets and hides it.
	/// </summary>
	IEnumerator ActivateGuides() {

		guides.SetActive(true);

		// Guides
		foreach(Transform child in guides.transform) {
			child.gameObject.SetActive(false);
		}
		guides.transform.FindChild(gimmickIdentifierLocation).gameObject.SetActive(true);

		// Arrows
		switch(gimmickIdentifierSize) {
			case "LARG" :
				guides.transform.FindChild(gimmickIdentifierLocation).transform.FindChild("ArrowBig").gameObject.SetActive(true);
				guides.transform.FindChild(gimmickIdentifierLocation).transform.FindChild("ArrowSmall").gameObject.SetActive(false);
				guides.transform.FindChild(gimmickIdentifierLocation).transform.FindChild("ArrowVSmall").gameObject.SetActive(false);
				guides.transform.FindChild(gimmickIdentifierLocation).transform.FindChild("ArrowNeutral").gameObject.SetActive(false);
				break;
			case "SMALL" :

				guides.transform.FindChild(gimmickIdentifierLocation).transform.FindChild("ArrowBig").gameObject.SetActive(false);
				guides.transform.FindChild(gimmickIdentifierLocation).transform.FindChild("ArrowSmall").gameObject.SetActive(true);
				guides.transform.FindChild(gimmickIdentifierLocation).transform.FindChild("ArrowVSmall").gameObject.SetActive(false);
				guides.transform.FindChild(gimmickIdentifierLocation).transform.FindChild("ArrowNeutral").gameObject.SetActive(false);
				break;
			case "VSMALL" :

				guides.transform.FindChild(gimmickIdentifierLocation).transform.FindChild("ArrowBig").gameObject.SetActive(false);
				guides.transform.FindChild(gimmickIdentifierLocation).transform.FindChild("ArrowSmall").gameObject.SetActive(false);
				guides.transform.FindChild(gimmickIdentifierLocation).transform.FindChild("ArrowVSmall").gameObject.SetActive(true);
				guides.transform.FindChild(gimmickIdentifierLocation).transform.FindChild("ArrowNeutral").gameObject.SetActive(false);
				break;
			default :

				guides.transform.FindChild(gimmickIdentifierLocation).transform.FindChild("ArrowBig").gameObject.SetActive(false);
				guides.transform.FindChild(gimmickIdentifierLocation).transform.FindChild("ArrowSmall").gameObject.SetActive(false);
				guides.transform.FindChild(gimmickIdentifierLocation).transform.FindChild("ArrowVSmall").gameObject.SetActive(false);
				guides.transform.FindChild(gimmickIdentifierLocation).transform.FindChild("ArrowNeutral").gameObject.SetActive(true);
				break;
		}

		// Animations
		switch(gimmickIdentifierSpeed) {
			case "FAST" :
				iTween.RotateBy(guides.transform.FindChild(gimmickIdentifierLocation).gameObject, iTween.Hash("time", 2.0f, "z", -6.0f, "easetype", iTween.EaseType.easeInSine));
				break;
			case "SLOW" :
				iTween.RotateBy(guides.transform.FindChild(gimmickIdentifierLocation).gameObject, iTween.Hash("time", 2.0f, "z", -0.2f, "easetype", iTween.EaseType.easeInSine));
				break;
			default :
				iTween.RotateBy(guides.transform.FindChild(gimmickIdentifierLocation).gameObject, iTween.Hash("time", 2.0f, "z", -2f, "easetype", iTween.EaseType.easeInSine));
				break;
		}

		// Waits just past the 2 s spin, then snaps the guide back to zero rotation so the next
		// spin starts from rest.
		yield return new WaitForSeconds(2.05f);
		iTween.RotateTo(guides.transform.FindChild(gimmickIdentifierLocation).gameObject, iTween.Hash("time", 0.0f, "rotation", new Vector3(0f, 0f, 0f), "easetype", iTween.EaseType.easeInSine));
		guides.SetActive(false);
	}

	/// <summary>
	/// Toggles pause only while a round is running. Time.timeScale 0 stops scaled time, which
	/// freezes the timers, WaitForSeconds and scaled tweens; Update and LateUpdate also check
	/// isPaused themselves.
	/// </summary>
	public void PauseGame(){
		if(hasGameStarted && !isGameOver) {

			if(isPaused) {
				isPaused = false;
				isPauseDialog = false;
				Time.timeScale = 1.0f;
				cover.SetActive(false);
				gamePanel.SetActive(true);
				pauseButton.GetComponent<BoxCollider>().enabled = true;
			} else {
				isPaused = true;
				isPauseDialog = true;
				Time.timeScale = 0.0f;
				cover.SetActive(true);
				pauseDialog.SetActive(true);
				gamePanel.SetActive(false);
				pauseButton.GetComponent<BoxCollider>().enabled = false;
			}
		}
	}

	/// <summary>
	/// Restarts the timer period: stops any alert, then on the first call sets 15.5 s and on later
	/// calls adds 6 s for an extra bonus or 3 s otherwise.
	/// </summary>
	void StartTimer(bool isExtraBonus) {

		CancelInvoke ("PlayAlert");
		isTimeAlert = false;

		// 3 seconds for first timer pause, no timer pause in timerIndex 0
		timerIndex++;
		hasTimerStarted = true;

		// An extra bonus also resets the bar scale: at 4.2 s remaining, timer becomes 10.2 and
		// newGameTimer 10.7, so the bar shows about 0.95. A normal bonus from 4.2 gives 7.2 over
		// the previous denominator, for example 7.2/15.5 ≈ 0.46.
		if(timerIndex > 1) {
			if(isExtraBonus) {
				timer += 6.0f;
				newGameTimer = timer + 0.5f;
			} else {
				timer += 3.0f;
			}

		} else {
			timer = 15.50f;
		}
	}

	void PlayAlert() { // alert
		M1Game.Instance.PlaySound(4);
	}

	/// <summary>
	/// Each running frame: counts down both timers, redraws the bar and time text, starts the
	/// alert, drives the sparkles, and turns pointer input over the discs into rotation and
	/// direction counters. The editor reads the mouse; devices read a single touch.
	/// </summary>
	void Update() {
		if (hasGameStarted && !isPaused && !isGameOver) {

			// timer
			fullTimer -= Time.deltaTime;
			timer -= Time.deltaTime;
			// newGameTimer stays 0 until the first extra bonus, so until then the bar is measured
			// against 15.5 s.
			if(newGameTimer != 0) {
				timerBar.transform.localScale = new Vector2 (timer/newGameTimer, 1);
			} else {
				timerBar.transform.localScale = new Vector2 (timer/15.50f, 1);
			}

			// Full timer
			if(fullTimer <= 0) {
				GameOver();
			}

			// Shows seconds and hundredths rather than minutes: timer 12.347 gives secs 12 and
			// msec floor(1234.7) % 100 = 34, shown as 12:34.
			int mins = Mathf.FloorToInt(timer / 60f);
			int secs = Mathf.FloorToInt(timer - mins * 60);
			int msec = Mathf.FloorToInt(timer * 100f);
			msec %= 100;
			string formattedText = string.Format("{0:00}:{1:00}", secs, msec);

			// GameOver can be reached here on the same frame as the fullTimer check;
			// ProcessGameOver sets isGameOver before its first yield, so this block stops on the
			// next frame.
			if(timer <= 0.0f) {
				totalTimeText.text = "00:00";
				GameOver();
			} else if(timer < 1.0f) {
				isLastBonusCheck = true;
				totalTimeText.text = formattedText;
			} else {
				totalTimeText.text = formattedText;
			}

			// Alert
			if(!isTimeAlert) {
				if(timer <= 5.0f) {
					isTimeAlert = true;
					InvokeRepeating("PlayAlert", 0f, 1);
				}
			}

			// help ux, particles follow fingers
			if(isDragging) {
				if(!fxSparkles.isPlaying)
					fxSparkles.Play();
			} else {
				fxSparkles.Stop();
			}

			if(Application.isEditor) {

				// Distance is added only after a drag's first frame has set lastPosition.
				if(trackMouse) {
					Vector2 pos = Input.mousePosition;
					draggedDistance += (pos - lastPosition).magnitude;
					lastPosition = pos;
				}

				// Raycasts from the main camera up to 11 units. If nothing is hit, none of the
				// branches below run and the drag state from the last frame is kept.
				ray = Camera.main.ScreenPointToRay (Input.mousePosition);
				
				// Check gimmick
				if(Physics.Raycast (ray, out hit, 11.0f)) {

					#region Main
					// Only colliders named Big, Small or VerySmall count as discs; a hit on any
					// other collider ends the drag and clears the accumulators.
					if(hit.collider.name == "Big" || hit.collider.name == "Small" || hit.collider.name == "VerySmall") {

						// Start process
						if (Input.GetMouseButtonDown (0)) {
							firstEntry = true;
						} else if (Input.GetMouseButton(0)) { // is dragging
							isDragging = true;
							currentDisc = hit.collider.gameObject;
							currentPosition = currentDisc.transform.parent.gameObject;

							// Hide the last disc
							if(lastDisc != null) {
								if(lastDisc != hit.collider.gameObject.transform.parent.gameObject) {
									lastDisc.SetActive(false);
								}
							}

							#region counter
							// These counters go up once per drag frame, so they measure time spent
							// on each size rather than distance; CheckForBonus turns them into
							// percentages.
							if(currentDisc.name == "Big") {
								discBig++;
							}
							if(currentDisc.name == "Small") {
								discSmall++;
							}
							if(currentDisc.name == "VerySmall") {
								discVerySmall++;
							}
							if(previousDisc == null) {
								previousDisc = currentDisc;
							} else {
								if(currentDisc != previousDisc) {
									previousDisc = currentDisc;
								} else {

								}
							}
							#endregion

							// The first frame of each drag clears the accumulators, so rotations
							// count only within one continuous drag.
							if(firstEntry) {
								trackMouse = true;
								draggedDistance = 0;
								lastPosition = Input.mousePosition;
								firstEntry = false;
								rotationAmount = 0;
								rotationAngle = 0;
								discRotationDirectionNeg = 0;
								discRotationDirectionPos = 0;
								numOfRotations = 0;
								oldDraggedDistance = 0;
							}

							// Measures the pointer's angle around the disc centre in screen space.
							// Mathf.DeltaAngle returns the shortest signed step, so going from
							// 170° to -170° adds 20° rather than -340°. On the first frame
							// rotationAngle is 0, so that step is measured from 0°.
							dir = new Vector3(Input.mousePosition.x,Input.mousePosition.y, 0) - Camera.main.WorldToScreenPoint(currentDisc.transform.position);
							float newRotationAngle = Mathf.Atan2(dir.y,dir.x)*Mathf.Rad2Deg;
							rotationAmount += Mathf.DeltaAngle(rotationAngle, newRotationAngle);
							rotationAngle = newRotationAngle;
							currentDisc.transform.rotation = Quaternion.AngleAxis(rotationAngle, Vector3.forward);

							// Compute rotations
							numOfRotations = Mathf.Abs((int)rotationAmount/360);
							rotationsText.text = numOfRotations.ToString ();

							// More checks
							float changeInEuler = currentDisc.transform.eulerAngles.z - lastEuler.z;
							if(changeInEuler > 180)
								changeInEuler -= 360;
							if(changeInEuler < -180)
								changeInEuler += 360;
							lastEuler = currentDisc.transform.eulerAngles;
							if(changeInEuler <= 0) {
								discRotationDirectionPos++;
							}
							else {
								discRotationDirectionNeg++;
							}
						} else if(Input.GetMouseButtonUp(0)) { // select to no longer dragging
							firstEntry = true;
							isDragging = false;
							trackMouse = false;
							draggedDistance = 0;
							rotationAmount = 0;
							rotationAngle = 0;
							discRotationDirectionNeg = 0;
							discRotationDirectionPos = 0;
							numOfRotations = 0;
							oldDraggedDistance = 0;
						} else {

						}
					} else { // don't have selected plate
						isDragging = false;
						firstEntry = true;
						trackMouse = false;
						draggedDistance = 0;
						rotationAmount = 0;
						rotationAngle = 0;
						discRotationDirectionNeg = 0;
						discRotationDirectionPos = 0;
						numOfRotations = 0;
						oldDraggedDistance = 0;
					}
					#endregion
				}
			} else { // device

				// Frames with zero or several touches are ignored, so multi-touch neither counts
				// nor resets.
				if(Input.touchCount == 1) {

					if(trackMouse) {
						Vector2 pos = Input.GetTouch(0).position;
						draggedDistance += (pos - lastPosition).magnitude;
						lastPosition = pos;
					}
				
					ray = Camera.main.ScreenPointToRay (Input.GetTouch(0).position);
				
					// Check gimmick
					if(Physics.Raycast (ray, out hit, 11.0f)) {

						#region Main
						if(hit.collider.name == "Big" || hit.collider.name == "Small" || hit.collider.name == "VerySmall") {

							// Start process
							switch(Input.GetTouch(0).phase) {
							case TouchPhase.Began:
								firstEntry = true;
								break;
							case TouchPhase.Moved:
								isDragging = true;
								currentDisc = hit.collider.gameObject;
								currentPosition = currentDisc.transform.parent.gameObject;

								// Hide the last disc
								if(lastDisc != null) {
									if(lastDisc != hit.collider.gameObject.transform.parent.gameObject) {
										lastDisc.SetActive(false);
									}
								}

								#region counter
								if(currentDisc.name == "Big") {
									discBig++;
								}
								if(currentDisc.name == "Small") {
									discSmall++;
								}
								if(currentDisc.name == "VerySmall") {
									discVerySmall++;
								}
								if(previousDisc == null) {
									previousDisc = currentDisc;
								} else {
									if(currentDisc != previousDisc) {
										previousDisc = currentDisc;
									} else {

									}
								}
								#endregion

								if(firstEntry) {
									trackMouse = true;
									draggedDistance = 0;
									lastPosition = Input.GetTouch(0).position;
									firstEntry = false;
									rotationAmount = 0;
									rotationAngle = 0;
									discRotationDirectionNeg = 0;
									discRotationDirectionPos = 0;
									numOfRotations = 0;
									oldDraggedDistance = 0;
								}

								dir = new Vector3(Input.GetTouch(0).position.x,Input.GetTouch(0).position.y, 0) - Camera.main.WorldToScreenPoint(currentDisc.transform.position);
								float newRotationAngle = Mathf.Atan2(dir.y,dir.x)*Mathf.Rad2Deg;
								rotationAmount += Mathf.DeltaAngle(rotationAngle, newRotationAngle);
								rotationAngle = newRotationAngle;
								currentDisc.transform.rotation = Quaternion.AngleAxis(rotationAngle, Vector3.forward);

								// Compute rotations
								numOfRotations = Mathf.Abs((int)rotationAmount/360);
								rotationsText.text = numOfRotations.ToString ();

								// More checks
								float changeInEuler = currentDisc.transform.eulerAngles.z - lastEuler.z;
								if(changeInEuler > 180)
									changeInEuler -= 360;
								if(changeInEuler < -180)
									changeInEuler += 360;
								lastEuler = currentDisc.transform.eulerAngles;
								if(changeInEuler <= 0) {
									discRotationDirectionPos++;
								}
								else {
									discRotationDirectionNeg++;
								}
								break;
							case TouchPhase.Ended:
								firstEntry = true;
								isDragging = false;
								trackMouse = false;
								draggedDistance = 0;
								rotationAmount = 0;
								rotationAngle = 0;
								discRotationDirectionNeg = 0;
								discRotationDirectionPos = 0;
								numOfRotations = 0;
								oldDraggedDistance = 0;
								break;
							case TouchPhase.Canceled:
								firstEntry = true;
								isDragging = false;
								trackMouse = false;
								draggedDistance = 0;
								rotationAmount = 0;
								rotationAngle = 0;
								discRotationDirectionNeg = 0;
								discRotationDirectionPos = 0;
								numOfRotations = 0;
								oldDraggedDistance = 0;
								break;
							}
						} else {
							isDragging = false;
							firstEntry = true;
							trackMouse = false;
							draggedDistance = 0;
							rotationAmount = 0;
							rotationAngle = 0;
							discRotationDirectionNeg = 0;
							discRotationDirectionPos = 0;
							numOfRotations = 0;
							oldDraggedDistance = 0;
						}
						#endregion
					}
				}
			}
		}
	}

	/// <summary>
	/// While dragging, eases the camera and ball toward offsets for the dragged location, makes the
	/// ball follow the disc's rotation and shows cooking effects; otherwise eases both back to
	/// rest.
	/// </summary>
	void LateUpdate() {
		if(hasGameStarted && !isPaused && !isGameOver) {
			if(isDragging) {
				switch(currentPosition.name) {
					case "CT" :
						// A lerp factor of deltaTime × 20 moves about a third of the remaining
						// distance per frame at 60 fps (1/60 × 20 ≈ 0.33), giving an easing
						// approach. The camera z is held at -112.
						ironPlateCamera.transform.localPosition = Vector3.Lerp(ironPlateCamera.transform.localPosition, new Vector3(ironPlateCameraOrigin.x, ironPlateCameraOrigin.y, -112), Time.deltaTime * 20.0f);
						takoyakiBall.transform.localPosition = Vector3.Lerp(takoyakiBall.transform.localPosition, new Vector2(takoyakiBallOrigin.x, takoyakiBallOrigin.y), Time.deltaTime * 20.0f);
						break;
					case "BL":
						ironPlateCamera.transform.localPosition = Vector3.Lerp(ironPlateCamera.transform.localPosition, new Vector3(ironPlateCameraOrigin.x+85, ironPlateCameraOrigin.y+85, -112), Time.deltaTime * 20.0f);
						takoyakiBall.transform.localPosition = Vector3.Lerp(takoyakiBall.transform.localPosition, new Vector2(takoyakiBallOrigin.x-98, takoyakiBallOrigin.y-112), Time.deltaTime * 20.0f);
						break;
					case "TL" :
						ironPlateCamera.transform.localPosition = Vector3.Lerp(ironPlateCamera.transform.localPosition, new Vector3(ironPlateCameraOrigin.x+85, ironPlateCameraOrigin.y-85, -112), Time.deltaTime * 20.0f);
						takoyakiBall.transform.localPosition = Vector3.Lerp(takoyakiBall.transform.localPosition, new Vector2(takoyakiBallOrigin.x-98, takoyakiBallOrigin.y+108), Time.deltaTime * 20.0f);
						break;
					case "BR" :
						ironPlateCamera.transform.localPosition = Vector3.Lerp(ironPlateCamera.transform.localPosition, new Vector3(ironPlateCameraOrigin.x-85, ironPlateCameraOrigin.y+85, -112), Time.deltaTime * 20.0f);
						takoyakiBall.transform.localPosition = Vector3.Lerp(takoyakiBall.transform.localPosition, new Vector2(takoyakiBallOrigin.x+98, takoyakiBallOrigin.y-112), Time.deltaTime * 20.0f);
						break;
					case "TR" :
						ironPlateCamera.transform.localPosition = Vector3.Lerp(ironPlateCamera.transform.localPosition, new Vector3(ironPlateCameraOrigin.x-85, ironPlateCameraOrigin.y-85, -112), Time.deltaTime * 20.0f);
						takoyakiBall.transform.localPosition = Vector3.Lerp(takoyakiBall.transform.localPosition, new Vector2(takoyakiBallOrigin.x+95, takoyakiBallOrigin.y+108), Time.deltaTime * 20.0f);
						break;
					// An unknown location name moves the game panel back to its origin instead of
					// the ball.
					default:
						ironPlateCamera.transform.localPosition = Vector3.Lerp(ironPlateCamera.transform.localPosition, new Vector3(ironPlateCameraOrigin.x, ironPlateCameraOrigin.y, -112), Time.deltaTime * 20.0f);
						gamePanel.transform.localPosition = Vector3.Lerp(gamePanel.transform.localPosition, new Vector2(gamePanelOrigin.x, gamePanelOrigin.y), Time.deltaTime * 20.0f);
						break;
				}

				if(currentDisc != null) {
					// Slerp clamps t to 1, and deltaTime × 100 reaches 1 once a frame lasts 10 ms
					// or more, so at usual frame rates the ball copies the disc's rotation at
					// once.
					takoyakiBall.transform.rotation = Quaternion.Slerp(takoyakiBall.transform.rotation, currentDisc.transform.rotation, Time.deltaTime * 100.0f);
				}

				// From two turns in the current drag, phase 3 and smoke appear; a new
				// HideTakoyakiBallPhase2 coroutine is started on every frame that the condition
				// holds.
				if(numOfRotations >= 2) {
					takoyakiBallPhase[3].SetActive(true);
					StartCoroutine (HideTakoyakiBallPhase2 ());
					if(!fxSmoke.isPlaying) {
						fxSmoke.Play();
					}
				}
			} else {
				ironPlateCamera.transform.localPosition = Vector3.Lerp(ironPlateCamera.transform.localPosition, new Vector3(ironPlateCameraOrigin.x, ironPlateCameraOrigin.y, -112), Time.deltaTime * 20.0f);
				takoyakiBall.transform.localPosition = Vector3.Lerp(takoyakiBall.transform.localPosition, new Vector2(takoyakiBallOrigin.x, takoyakiBallOrigin.y), Time.deltaTime * 20.0f);
			}
		}
	}

	/// <summary>
	/// After 0.8 s, plays phase 2's tweens in tween group 1, then hides phase 2 another 0.8 s
	/// later.
	/// </summary>
	IEnumerator HideTakoyakiBallPhase2() {
		yield return new WaitForSeconds (0.8f);

		UITweener[] tweens =  takoyakiBallPhase [2].GetComponents<UITweener> ();
		foreach (UITweener tween in tweens) {
			if(tween.tweenGroup == 1) {
				tween.Play ();
			}
		}

		yield return new WaitForSeconds (0.8f);
		takoyakiBallPhase[2].SetActive (false);
	}

	/// <summary>
	/// Clears the bonus value and the drag accumulators after a bonus, so a drag that continues
	/// into the next window starts counting from zero. The size counters are left for DoGimmick to
	/// clear.
	/// </summary>
	void ResetBonus() {
		bonus = 0.00f;
		firstEntry = true;
		trackMouse = false;
		draggedDistance = 0;
		rotationAmount = 0;
		rotationAngle = 0;
		discRotationDirectionNeg = 0;
		discRotationDirectionPos = 0;
		numOfRotations = 0;
		wrongMovements = 0;
		oldDraggedDistance = 0;
	}

	/// <summary>
	/// Scores the finished window. The last touched disc must be at the target location, enough
	/// frames must turn the expected way, at most one stall is allowed, and then the gimmick's own
	/// rule on turns and disc sizes picks an extra bonus, a normal bonus or none.
	/// </summary>
	void CheckForBonus() {
		CancelInvoke ("CheckMovement");

		check++;
		Debug.Log ("Check: " + check);
		checkText.text = "Check: " + check.ToString ();

		// If the player finished on the target location, that location object is kept as lastDisc
		// and stays visible into the next window; otherwise any kept disc is hidden and DoGimmick
		// will show only the next target.
		if(currentDisc != null) {
			if(currentDisc.transform.parent.gameObject.name != gimmickIdentifierLocation) {
				if(lastDisc != null) {
					lastDisc.SetActive(false);
				}
				lastDisc = null;
			} else {
				lastDisc = currentDisc.transform.parent.gameObject;
			}
		} else {
			lastDisc = null;
		}

		int big = discBig;
		int small = discSmall;
		int verysmall = discVerySmall;
		int dragged = (int)draggedDistance;
		int rotations = numOfRotations;
		finalRotationsText.text = rotations.ToString ();
		int directionPos = discRotationDirectionPos;
		int directionNeg = discRotationDirectionNeg;
		float big_perc = 0;
		float small_perc = 0;
		float verysmall_perc = 0;
		bool isPositive = false;

		int sum = directionPos + directionNeg;
		if(currentDisc != null) {
			if(currentDisc.transform.parent.gameObject.name == gimmickIdentifierLocation) {
				if(sum != 0) {
					// Integer percentage of frames counted toward Pos, divided before it is stored
					// as a float: Pos 45 and Neg 5 give 4500/50 = 90, which passes; Pos 44 and Neg
					// 6 give 88, which fails.
					float min = (100 * directionPos / sum);
					// LARG and any unlisted size, such as 0000, need 90%; SMALL and VSMALL need
					// only 50%.
					if(gimmickIdentifierSize == "LARG") {
						if (min >= 90) {
							int sum2 = big + small + verysmall;
							if (sum2 != 0) {
								// Size shares are truncated integer percentages: big 3, small 5
								// and very small 12 frames give 15, 25 and 60.
								big_perc = (100 * big / sum2);
								small_perc = (100 * small / sum2);
								verysmall_perc = (100 * verysmall / sum2);
								isPositive = true;
							} else {
								isPositive = false;
							} 
						} else {
							isPositive = false;
						}
					} else if(gimmickIdentifierSize == "SMALL") {
						if (min >= 50) {
							int sum2 = big + small + verysmall;
							if (sum2 != 0) {
								big_perc = (100 * big / sum2);
								small_perc = (100 * small / sum2);
								verysmall_perc = (100 * verysmall / sum2);
								isPositive = true;
							} else {
								isPositive = false;
							} 
						} else {
							isPositive = false;
						}
					} else if(gimmickIdentifierSize == "VSMALL") {
						if (min >= 50) {
							int sum2 = big + small + verysmall;
							if (sum2 != 0) {
								big_perc = (100 * big / sum2);
								small_perc = (100 * small / sum2);
								verysmall_perc = (100 * verysmall / sum2);
								isPositive = true;
							} else {
								isPositive = false;
							} 
						} else {
							isPositive = false;
						}
					} else {
						if (min >= 90) {
							int sum2 = big + small + verysmall;
							if (sum2 != 0) {
								big_perc = (100 * big / sum2);
								small_perc = (100 * small / sum2);
								verysmall_perc = (100 * verysmall / sum2);
								isPositive = true;
							} else {
								isPositive = false;
							} 
						} else {
							isPositive = false;
						}
					}
				} else {
					isPositive = false;
				}
			} else {
				isPositive = false;
			}
		} else {
			isPositive = false;
		}

		// Two or more stalled samples from CheckMovement cancel the bonus whatever the rotation.
		if(wrongMovements > 1) {
			isPositive = false;
		}

		if (isPositive) { // compute more
			// Identifiers not listed, such as those ending in LARG, reach the default case and get
			// neither a bonus nor NoBonus, so the timer is not extended for them. Without bonuses
			// the 15.5 s timer ends the game after about three windows.
			switch (gimmickIdentifier) {
				// The nested tests reduce to: 17 turns or more give the extra bonus, 6 to 16 a
				// normal bonus, fewer than 6 none. The next three corner rules are the same.
				case "TR-0000-0000" : // 0 resolved
					if (rotations>=6) {
						if(rotations<15) {
							ApplyBonus (false);
						} else if(rotations>=15) {
							if(rotations<17) {
								ApplyBonus (false);
							} else if(rotations>=17) {
								ApplyBonus (true);
							}
						}
					} else {
						NoBonus ();
					}
					break;

				case "BR-0000-0000" : // 0 resolved
					if (rotations>=6) {
						if(rotations<15) {
							ApplyBonus (false);
						} else if(rotations>=15) {
							if(rotations<17) {
								ApplyBonus (false);
							} else if(rotations>=17) {
								ApplyBonus (true);
							}
						}
					} else {
						NoBonus ();
					}
					break;

				case "TL-0000-0000" : // 0 resolved
					if (rotations>=6) {
						if(rotations<15) {
							ApplyBonus (false);
						} else if(rotations>=15) {
							if(rotations<17) {
								ApplyBonus (false);
							} else if(rotations>=17) {
								ApplyBonus (true);
							}
						}
					} else {
						NoBonus ();
					}
					break;

				case "BL-0000-0000" : // 0 resolved
					if (rotations>=6) {
						if(rotations<15) {
							ApplyBonus (false);
						} else if(rotations>=15) {
							if(rotations<17) {
								ApplyBonus (false);
							} else if(rotations>=17) {
								ApplyBonus (true);
							}
						}
					} else {
						NoBonus ();
					}
					break;

				// FAST rules reward speed: 17 turns or more give extra, 15 or 16 give normal,
				// anything lower gives none.
				case "CT-FAST-0000" : // 0 resolved
					if(rotations>=17) {
						ApplyBonus (true);
					} else if(rotations>=15) {
						ApplyBonus (false);
					} else {
						NoBonus ();
					}
					break;

				// SLOW rules need an exact count: 3 turns give extra, 2 or 4 give normal, and any
				// other count, even a higher one, gives none.
				case "CT-SLOW-0000" : // 0 resolved
					switch(rotations) {
						case 4:
							ApplyBonus (false);
							break;
						case 3:
							ApplyBonus (true);
							break;
						case 2:
							ApplyBonus (false);
							break;
						default:
							NoBonus ();
							break;
					}
					break;

				// Needs 6 turns or more. At least 75% of frames on the very small disc give extra;
				// otherwise at least 37% on the small disc gives normal. For example, very small
				// 60 and small 25 give no bonus.
				case "CT-0000-VSMALL" :
					if(rotations >= 6) {
						if(verysmall_perc >= 75) {
							ApplyBonus (true);
						} else if(verysmall_perc < 75) {
							if(small_perc >= 37) {
								ApplyBonus (false);
							} else {
								NoBonus ();
							}
						} else {
							NoBonus ();
						}
					} else {
						NoBonus ();
					}
					break;

				case "TR-FAST-0000" : // 0 resolved
					if(rotations>=17) {
						ApplyBonus (true);
					} else if(rotations>=15) {
						ApplyBonus (false);
					} else {
						NoBonus ();
					}
					break;

				case "TR-SLOW-0000" : // 0 resolved
					switch(rotations) {
						case 4:
							ApplyBonus (false);
							break;
						case 3:
							ApplyBonus (true);
							break;
						case 2:
							ApplyBonus (false);
							break;
						default:
							NoBonus ();
							break;
					}
					break;

				case "TR-0000-VSMALL" :
					if(rotations >= 6) {
						if(verysmall_perc >= 75) {
							ApplyBonus (true);
						} else if(verysmall_perc < 75) {
							if(small_perc >= 37) {
								ApplyBonus (false);
							} else {
								NoBonus ();
							}
						} else {
							NoBonus ();
						}
					} else {
						NoBonus ();
					}
					break;

				case "BR-FAST-0000" : // 0 resolved
					if(rotations>=17) {
						ApplyBonus (true);
					} else if(rotations>=15) {
						ApplyBonus (false);
					} else {
						NoBonus ();
					}
					break;

				case "BR-SLOW-0000" :	// 0 resolved
					switch(rotations) {
						case 4:
							ApplyBonus (false);
							break;
						case 3:
							ApplyBonus (true);
							break;
						case 2:
							ApplyBonus (false);
							break;
						default:
							NoBonus ();
							break;
					}
					break;

				case "BR-0000-VSMALL" :
					if(rotations >= 6) {
						if(verysmall_perc >= 75) {
							ApplyBonus (true);
						} else if(verysmall_perc < 75) {
							if(small_perc >= 37) {
								ApplyBonus (false);
							} else {
								NoBonus ();
							}
						} else {
							NoBonus ();
						}
					} else {
						NoBonus ();
					}
					break;

				case "TL-FAST-0000" : // 0 resolved
					if(rotations>=17) {
						ApplyBonus (true);
					} else if(rotations>=15) {
						ApplyBonus (false);
					} else {
						NoBonus ();
					}
					break;

				case "TL-SLOW-0000" : // 0 resolved
					switch(rotations) {
						case 4:
							ApplyBonus (false);
							break;
						case 3:
							ApplyBonus (true);
							break;
						case 2:
							ApplyBonus (false);
							break;
						default:
							NoBonus ();
							break;
					}
					break;

				case "TL-0000-VSMALL" :
					if(rotations >= 6) {
						if(verysmall_perc >= 75) {
							ApplyBonus (true);
						} else if(verysmall_perc < 75) {
							if(small_perc >= 37) {
								ApplyBonus (false);
							} else {
								NoBonus ();
							}
						} else {
							NoBonus ();
						}
					} else {
						NoBonus ();
					}
					break;

				case "BL-FAST-0000" : // 0 resolved
					if(rotations>=17) {
						ApplyBonus (true);
					} else if(rotations>=15) {
						ApplyBonus (false);
					} else {
						NoBonus ();
					}
					break;

				case "BL-SLOW-0000" : // 0 resolved
					switch(rotations) {
						case 4:
							ApplyBonus (false);
							break;
						case 3:
							ApplyBonus (true);
							break;
						case 2:
							ApplyBonus (false);
							break;
						default:
							NoBonus ();
							break;
					}
					break;

				case "BL-0000-VSMALL" :
					if(rotations >= 6) {
						if(verysmall_perc >= 75) {
							ApplyBonus (true);
						} else if(verysmall_perc < 75) {
							if(small_perc >= 37) {
								ApplyBonus (false);
							} else {
								NoBonus ();
							}
						} else {
							NoBonus ();
						}
					} else {
						NoBonus ();
					}
					break;

				// The centre plain rule: 7 to 12 turns give extra, 6 or 13 give normal, anything
				// else none.
				case "CT-0000-0000" : // 0 resolved
					switch(rotations) {
						case 6:
							ApplyBonus (false);
							break;
						case 7:
							ApplyBonus (true);
							break;
						case 8:
							ApplyBonus (true);
							break;
						case 9:
							ApplyBonus (true);
							break;
						case 10:
							ApplyBonus (true);
							break;
						case 11:
							ApplyBonus (true);
							break;
						case 12:
							ApplyBonus (true);
							break;
						case 13:
							ApplyBonus (false);
							break;
						default:
							NoBonus ();
							break;
					}
					break;

				// Needs more than 75% of frames on the small and very small discs together; with
				// that, 17 turns or more give extra and 15 or 16 give normal.
				case "CT-FAST-SMALL" :
					if(rotations >= 17) {
						if(verysmall_perc + small_perc > 75) {
							ApplyBonus (true);
						} else {
							NoBonus ();
						}
					} else if(rotations >= 15) {
						if(verysmall_perc + small_perc > 75) {
							ApplyBonus (false);
						} else {
							NoBonus ();
						}
					} else {
						NoBonus ();
					}
					break;

				// With more than 75% of frames on the small discs, 2 or 3 turns give extra and 4
				// give normal.
				case "CT-SLOW-SMALL" :
					switch(rotations) {
						case 2:
							if(verysmall_perc + small_perc > 75) {
								ApplyBonus (true);
							} else {
								NoBonus ();
							}
							break;
						case 3:
							if(verysmall_perc + small_perc > 75) {
								ApplyBonus (true);
							} else {
								NoBonus ();
							}
							break;
						case 4:
							if(verysmall_perc + small_perc > 75) {
								ApplyBonus (false);
							} else {
								NoBonus ();
							}
							break;
						default:
							NoBonus ();
							break;
					}
					break;

			default:
				break;
			}
		} else { // default no bonus
			NoBonus ();
		}
	}

	/// <summary>
	/// One second later, switches both characters to expression c and shows the customer's text
	/// number 7.
	/// </summary>
	IEnumerator SetNoBonusExpression()
	{
		yield return new WaitForSeconds (1f);
		customerCharacter.GetComponent<CustomerCharacter>().SetExpression ("c", true);
		takoCharacter.GetComponent<TakoCharacter>().SetExpression ("c", true);

		string textExpression = GameDBController.Instance.GetCharacterTextFileByID(PlayerPrefs.GetInt ("CurrentCharacter"), 7);
		textExpression = textExpression.Replace ("\\n", "\n");

		customerCharacter.GetComponent<CustomerCharacter>().SetText(textExpression);
	}

	/// <summary>
	/// No-bonus feedback. The integer Random.Range(6, 11) gives 6 to 10, so the voice key is 06 to
	/// 09, or 10 without the leading zero.
	/// </summary>
	void NoBonus() {
		fxSparklesBonus.Stop();
		StartCoroutine(SetNoBonusExpression());
		int num = UnityEngine.Random.Range(6, 11);
		if (num == 10) {
			M1Game.Instance.PlayVoice("game", "10", 0);
		} else {
			M1Game.Instance.PlayVoice("game", "0" + num.ToString(), 0);
		}
	}

	/// <summary>
	/// The guard keeps a second ProcessGameOver from starting once the first has set isGameOver.
	/// </summary>
	void GameOver() {
		if(!isGameOver) {
			StartCoroutine (ProcessGameOver ());
		}
	}

	/// <summary>
	/// One second later, switches both characters to expression b and shows the customer's text
	/// number 5.
	/// </summary>
	IEnumerator SetBonusExpression()
	{
		yield return new WaitForSeconds(1f);
		customerCharacter.GetComponent<CustomerCharacter>().SetExpression ("b", true);
		takoCharacter.GetComponent<TakoCharacter>().SetExpression ("b", true);

		string textExpression = GameDBController.Instance.GetCharacterTextFileByID(PlayerPrefs.GetInt ("CurrentCharacter"), 5);
		textExpression = textExpression.Replace ("\\n", "\n");

		customerCharacter.GetComponent<CustomerCharacter>().SetText(textExpression);
	}

	/// <summary>
	/// Awards a bonus: plays feedback, adds points, shows labels and extends the timer. A normal
	/// bonus with both favourite toppings still earns extra-bonus points and colour sparkles, but
	/// its time label and extension stay +3 s.
	/// </summary>
	void ApplyBonus(bool extraBonus) {
		StartCoroutine(SetBonusExpression());

		// The integer Random.Range(1, 5) gives voice keys 01 to 04.
		M1Game.Instance.PlayVoice("game", "0" + UnityEngine.Random.Range(1, 5).ToString(), 0);
		M1Game.Instance.PlaySound(6);


		fxSparklesBonus.Stop();
		fxSparklesBonus.Play ();

		// bonusToShow must be set before ShowBonusLabel starts, because that coroutine reads it at
		// once.
		if(extraBonus) {
			score += ExtraBonus();
			bonusToShow = ExtraBonus().ToString();
			StartCoroutine (PlaySparklesColor ());
		} else {
			if(IsToppingOK()) {
				score += ExtraBonus();
				bonusToShow = ExtraBonus().ToString();
				StartCoroutine (PlaySparklesColor ());
			} else {
				score += NormalBonus();
				bonusToShow = NormalBonus().ToString();
			}
		}

		// ResetBonus runs before StartTimer so the next counting starts clean.
		ResetBonus ();
		scoreText.GetComponent<UILabel>().text = score.ToString();
		if(extraBonus) {
			StartCoroutine(ShowBonusTimeLabel(true));
		} else {
			StartCoroutine(ShowBonusTimeLabel(false));
		}
		StartCoroutine (ShowBonusLabel());
		if(extraBonus) {
			StartTimer (true);
		} else {
			StartTimer (false);
		}
	}

	IEnumerator PlaySparklesColor() {
		fxSparklesColor.Play ();
		yield return new WaitForSeconds (2.0f);
		fxSparklesColor.Stop ();
	}

	/// <summary>
	/// Score a run would reach if every one of the 18 checks gave an extra bonus, rounding up after
	/// each step. Base 90: ceil(90 × 20 / 18) = 100, × 1.5 = 150, × 18 = 2700.
	/// </summary>
	int MaxPossibleScore ()
	{
		double bonusPerCheck = GameDBController.Instance.GetCharacterBaseScoreByID (PlayerPrefs.GetInt ("CurrentCharacter")) * 10.0 * 2.0 / NumberOfBonusChecks ();
		bonusPerCheck = System.Math.Ceiling (bonusPerCheck);
		bonusPerCheck *= 1.5;
		bonusPerCheck = System.Math.Ceiling (bonusPerCheck);
		return (int)bonusPerCheck * NumberOfBonusChecks ();
	}

	/// <summary>
	/// Points per normal bonus: base score × 20 spread over 18 checks and rounded up. Base 10 gives
	/// ceil(11.11) = 12.
	/// </summary>
	int NormalBonus() {
		double bonus = GameDBController.Instance.GetCharacterBaseScoreByID(PlayerPrefs.GetInt ("CurrentCharacter")) * 10.0 * 2.0 / NumberOfBonusChecks();
		bonus = System.Math.Ceiling(bonus);
		return (int)bonus;
	}

	/// <summary>
	/// NormalBonus × 1.5, truncated by the int cast: 12 gives 18 and 5 gives 7. MaxPossibleScore
	/// rounds the same product up, giving 8 for base 4.
	/// </summary>
	int ExtraBonus() {
		double bonus = GameDBController.Instance.GetCharacterBaseScoreByID(PlayerPrefs.GetInt ("CurrentCharacter")) * 10.0 * 2.0 / NumberOfBonusChecks();
		bonus = System.Math.Ceiling(bonus);
		bonus *= 1.5;
		return (int)bonus;
	}

	/// <summary>
	/// Fixed divisor for every scoring formula above.
	/// </summary>
	int NumberOfBonusChecks() {
		return 18;
	}

	/// <summary>
	/// Maps the score's share of MaxPossibleScore to five bands of 20%: with a maximum of 2700, a
	/// score of 1700 is about 63%, giving level 4.
	/// </summary>
	int TasteEvaluationLevel(int totalScore){
		int level = 0;
		float perc = 100.0f * totalScore / MaxPossibleScore();
		if(perc >= 80) {
			level = 5;
		} else if(perc >= 60 && perc < 80) {
			level = 4;
		} else if(perc >= 40 && perc < 60) {
			level = 3;
		} else if(perc >= 20 && perc < 40) {
			level = 2;
		} else if(perc < 20){
			level = 1;
		}

		return level;
	}

	/// <summary>
	/// Shows +points for 2.3 s, shorter than the 5 s between checks.
	/// </summary>
	IEnumerator ShowBonusLabel() {
		bonusLabel.SetActive(true);
		bonusScoreLabel.text = "+" + bonusToShow;
		iTween.PunchScale(bonusLabel, iTween.Hash("time",0.4f, "x", 1.2f, "y", 1.2f));
		yield return new WaitForSeconds (2.3f);
		bonusLabel.SetActive(false);
	}

	/// <summary>
	/// Shows +6 or +3 after 0.3 s, matching what StartTimer adds.
	/// </summary>
	IEnumerator ShowBonusTimeLabel(bool isExtraBonus) {
		yield return new WaitForSeconds (0.3f);
		if(isExtraBonus) {
			bonusTimeLabel.GetComponent<UILabel>().text = "+6";
		} else {
			bonusTimeLabel.GetComponent<UILabel>().text = "+3";
		}

		bonusTimeLabel.SetActive(true);
		iTween.MoveFrom (bonusTimeLabel, iTween.Hash ("time", 1f, "y", bonusTimeLabelOrigin.y-20, "isLocal", true));
		yield return new WaitForSeconds (2.0f);
		bonusTimeLabel.SetActive(false);
	}

	/// <summary>
	/// Ends the round. Before its first yield it stops play flags and the pending check, so Update,
	/// LateUpdate and DoGimmick stop at once. It then works out taste and gold, stops all invokes
	/// and effects, plays the finish image and opens the result view.
	/// </summary>
	IEnumerator ProcessGameOver() {
		Debug.Log ("IEnumerator ProcessGameOver");

		timerBar.transform.localScale = new Vector2 (0f, 1);
		hasTimerStarted = false;

		hasGameStarted = false;
		isGameOver = true;
		CancelInvoke ("CheckForBonus");
		isDragging = false;
		firstEntry = true;
		trackMouse = false;

		// A score of zero is replaced by base × 10, for example 900 for base 90, and is always
		// rated level 1.
		if(score == 0) {
			score = GameDBController.Instance.GetCharacterBaseScoreByID (PlayerPrefs.GetInt ("CurrentCharacter")) * 10;
			tasteLevel = TasteEvaluationLevel (0);
		} else {
			tasteLevel = TasteEvaluationLevel (score);
		}

		// Gold is 10% of the score, rounded by Convert: 2700 gives 270. It is capped at 5000 per
		// round and at whatever still fits under a total of 999999; for example, 999900 held
		// allows only 99.
		obtainedGold = System.Convert.ToInt32 (score * 0.10f);

		if(obtainedGold > 5000) { // 5,000 cap
			obtainedGold = 5000;
		}

		if(PlayerPrefs.GetInt ("UserGold") + obtainedGold > 999999) {
			obtainedGold = 999999 - PlayerPrefs.GetInt ("UserGold");
		}

		yield return new WaitForSeconds (1.0f);

		draggedDistance = 0;
		rotationAmount = 0;
		rotationAngle = 0;
		discRotationDirectionNeg = 0;
		discRotationDirectionPos = 0;
		numOfRotations = 0;

		// Stop things
		CancelInvoke ();
		fxSmoke.Stop();
		fxSmoke.gameObject.SetActive (false);
		fxSparkles.Stop();
		fxSparkles.gameObject.SetActive (false);

		// Hide things
		scoreText.SetActive (false);
		pauseButton.SetActive(false);
		scoreDisplay.SetActive(false);

		// Show things
		successPanel.SetActive(true);
		successPanelImage.SetActive(false);
		iTween.ScaleFrom (successPanelShine, iTween.Hash("time", 3f, "x", 0, "y", 0));
		Vector3 customRotation = new Vector3(0,0,-1f);
		iTween.RotateBy(successPanelShine, iTween.Hash("time", 5f, "amount", customRotation, "easetype", iTween.EaseType.easeInSine));

		yield return new WaitForSeconds (0.5f);
		successPanelImage.SetActive(true);

		TableItems sauce = GameDBController.Instance.GetItemDataByID(selectedIngredient3);

		// Takes the first run of digits in the sauce's icon name; an icon containing 07 with taste
		// level 5 loads Other/finish_s_07_b.
		string numericPart = Regex.Match(sauce.icon, @"\d+").Value;
		Texture2D finishImageTex = Instantiate(Resources.Load ("Other/finish_s_" + numericPart + "_" + levelIdentifier (tasteLevel))) as Texture2D;
		successPanelImage.GetComponent<UITexture>().mainTexture = finishImageTex;

		iTween.ScaleFrom (successPanelImage, iTween.Hash("time", 1f, "x", 0, "y", 0, "easetype", iTween.EaseType.spring));
		iTween.FadeFrom (successPanelImage, iTween.Hash ("time", 0.5f, "alpha", 0));

		yield return new WaitForSeconds (2.0f);
		// Shrinks the success panel and waits for the frame end before building the result view.
		iTween.ScaleTo(successPanel, iTween.Hash("time", 0.5f, "x", 0, "y", 0));

		// Set the result automatically
		yield return new WaitForEndOfFrame ();
		ShowResult ();
	}

	/// <summary>
	/// Image suffix for a taste level: 1 gives c, 5 gives b, and every other level gives a.
	/// </summary>
	string levelIdentifier (int tasteLevelValue) {
		switch (tasteLevelValue) {
			case 1:
				return "c";
			case 5:
				return "b";

			default:
				return "a";
		}
	}

	/// <summary>
	/// Switches to the result panel, clears the labels and hides both buttons until
	/// CloseRewardDialog, sets the finished dish image and name, then starts the animated results.
	/// </summary>
	void ShowResult() {
		
		gamePanel.SetActive(false);
		ironPlate.SetActive(false);
		resultPanel.SetActive(true);
		takoCharacter.SetActive(false);
		takoyakiBall.SetActive(false);
		timerContainer.SetActive(false);
		resultBackgroundLoop.SetActive(true);
		customerCharacter.GetComponent<UIWidget>().depth = 2;

		ShowResultBackground (tasteLevel);

		// Clear text
		resultScoreText.GetComponent<UILabel>().text = string.Empty;
		resultBonusText.GetComponent<UILabel>().text = string.Empty;
		resultTasteText.GetComponent<UILabel>().text = string.Empty;
		resultTotalScoreText.GetComponent<UILabel>().text = string.Empty;
		resultPanel.transform.FindChild("BtnBack").gameObject.SetActive(false);
		resultPanel.transform.FindChild("BtnRetry").gameObject.SetActive(false);

		TableItems sauce = GameDBController.Instance.GetItemDataByID(selectedIngredient3);

		string numericPart = Regex.Match(sauce.icon, @"\d+").Value;
		Texture2D finishImageTex = Instantiate(Resources.Load ("Other/finish_s_" + numericPart + "_" + levelIdentifier (tasteLevel))) as Texture2D;

		finalTakoyakiImage.mainTexture = finishImageTex;
		// The name sprite uses the same digit run as the finish image.
		finalTakoyakiName.spriteName = "result_tacoyakiname" + numericPart;

		// Customer image
		StartCoroutine(ShowResults());
	}

	/// <summary>
	/// Levels 4 and 5 show the good background and 1 and 2 the bad one; level 3 shows neither,
	/// leaving only the looping background.
	/// </summary>
	void ShowResultBackground (int tasteLevelValue)
	{
		switch(tasteLevelValue) {
			case 5:
				resultBackgroundGood.SetActive (true);
				break;
			case 4:
				resultBackgroundGood.SetActive (true);
				break;
			case 3:
				break;
			case 2:
				resultBackgroundBad.SetActive (true);
				break;
			case 1:
				resultBackgroundBad.SetActive (true);
				break;
		}
	}

	/// <summary>
	/// Opens the reward dialog behind the cover.
	/// </summary>
	void OpenRewardDialog() {
		cover.SetActive (true);
		rewardDialog.SetActive (true);
		M1Game.Instance.PlaySound(9);
	}

	/// <summary>
	/// Closes the reward flow: Back is always shown, and Retry only when there is enough stamina
	/// for another round.
	/// </summary>
	public void CloseRewardDialog() {
		cover.SetActive(false);
		resultPanel.transform.FindChild("BtnBack").gameObject.SetActive(true);

		if (M1Game.Instance.IsThereEnoughStamina()) {
			resultPanel.transform.FindChild("BtnRetry").gameObject.SetActive(true);
		} else {
			resultPanel.transform.FindChild("BtnRetry").gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// True only when ingredient 2 matches the character's first favourite and ingredient 3 the
	/// second; the order matters.
	/// </summary>
	bool IsToppingOK()
	{
		if (selectedIngredient2 == GameDBController.Instance.GetCharacterLoveTop1ByID (PlayerPrefs.GetInt ("CurrentCharacter"))
			&& 
			selectedIngredient3 == GameDBController.Instance.GetCharacterLoveTop2ByID (PlayerPrefs.GetInt ("CurrentCharacter"))) {
			return true;
		} else {
			return false;
		}
	}
	
	/// <summary>
	/// Plays the results: the customer's reaction for the taste level, spinning gold and score
	/// readouts, the stamp, then either reward drops or the buttons directly.
	/// </summary>
	IEnumerator ShowResults() {
		string expression = string.Empty;
		string textFinal = string.Empty;
		
		// Levels 5 and 4 use expression b and text 5, level 3 uses a and text 6, level 2 uses a
		// and text 7, and level 1 uses c and text 7.
		switch(tasteLevel) {
		case 5:
			expression = "b"; // good
			M1Game.Instance.PlayVoice("end", "05", 0.8f);
			textFinal = GameDBController.Instance.GetCharacterTextFileByID(PlayerPrefs.GetInt ("CurrentCharacter"), 5);
			textFinal = textFinal.Replace ("\\n", "\n");
			customerCharacter.GetComponent<CustomerCharacter>().SetText(textFinal);
			break;
		case 4:
			expression = "b"; // normal
			M1Game.Instance.PlayVoice("end", "04", 0.8f);
			textFinal = GameDBController.Instance.GetCharacterTextFileByID(PlayerPrefs.GetInt ("CurrentCharacter"), 5);
			textFinal = textFinal.Replace ("\\n", "\n");
			customerCharacter.GetComponent<CustomerCharacter>().SetText(textFinal);
			break;
			
		case 3:
			expression = "a"; // normal
			M1Game.Instance.PlayVoice("end", "03", 0.8f);
			textFinal = GameDBController.Instance.GetCharacterTextFileByID(PlayerPrefs.GetInt ("CurrentCharacter"), 6);
			textFinal = textFinal.Replace ("\\n", "\n");
			customerCharacter.GetComponent<CustomerCharacter>().SetText(textFinal);
			break;
			
		case 2:
			expression = "a"; // bad
			M1Game.Instance.PlayVoice("end", "02", 0.8f);
			textFinal = GameDBController.Instance.GetCharacterTextFileByID(PlayerPrefs.GetInt ("CurrentCharacter"), 7);
			textFinal = textFinal.Replace ("\\n", "\n");
			customerCharacter.GetComponent<CustomerCharacter>().SetText(textFinal);
			break;
			
		case 1:
			expression = "c"; // awful
			M1Game.Instance.PlayVoice("end", "01", 0.8f);
			textFinal = GameDBController.Instance.GetCharacterTextFileByID(PlayerPrefs.GetInt ("CurrentCharacter"), 7);
			textFinal = textFinal.Replace ("\\n", "\n");
			customerCharacter.GetComponent<CustomerCharacter>().SetText(textFinal);
			break;
			
		default:
			expression = "a"; // normal
			textFinal = GameDBController.Instance.GetCharacterTextFileByID(PlayerPrefs.GetInt ("CurrentCharacter"), 6);
			textFinal = textFinal.Replace ("\\n", "\n");
			customerCharacter.GetComponent<CustomerCharacter>().SetText(textFinal);
			break;
		}
		
		// Set satisfaction level lol
		customerCharacter.GetComponent<CustomerCharacter>().SetExpression (expression, false);
		takoCharacter.GetComponent<TakoCharacter>().SetExpression (expression, false);
		yield return new WaitForSeconds (0.1f);
		
		// Show values
		yield return StartCoroutine(Spinner(obtainedGold, resultGoldText));
		M1Game.Instance.PlaySound(8);
		yield return new WaitForSeconds (0.5f);
		
		yield return new WaitForSeconds (0.3f);
		
		// Show total
		yield return StartCoroutine (Spinner (score, resultTotalScoreText));
		M1Game.Instance.PlaySound(8);
		// GoToMain and Retry read this string to add the round score to the total.
		PlayerPrefs.SetString("UserCurrentScore", score.ToString());
		yield return new WaitForSeconds (0.6f);

		// Another page
		taikoban.SetActive(true);
		taikoban.GetComponent<UISprite>().spriteName = "result_stamp" + tasteLevel.ToString();
		// The stamp for this character and level is saved through DBController at this point,
		// before any reward is chosen.
		DBController.Instance.SaveTaikoban (PlayerPrefs.GetString ("UserID"), PlayerPrefs.GetInt ("CurrentCharacter"), tasteLevel);
		iTween.ScaleFrom(taikoban, iTween.Hash("time", 0.6f, "x", 2.5f, "y", 2.5f, "easetype", iTween.EaseType.spring));

		// Delay
		yield return new WaitForSeconds (0.4f);
		M1Game.Instance.PlaySound(10);

		Debug.Log ("Taste: " + tasteLevel);

		yield return new WaitForSeconds (0.5f);

		List<int> dropItemsGroups = GameDBController.Instance.GetCharacterDropItemGroupsByID(PlayerPrefs.GetInt ("CurrentCharacter"));

		// Level 1 gets no drops. Otherwise a random group from the character's drop groups (at
		// least one is needed) supplies level - 1 distinct items, so level 4 gets 3.
		if(tasteLevel>1){
			System.Random r = new System.Random();
			int randomGroup = dropItemsGroups[r.Next(dropItemsGroups.Count)];
			Debug.Log("randomGroup: "+randomGroup);
			List<DropItem> itemsInGroup = GameDBController.Instance.GetAllDropItemsByGroupID(randomGroup);
			List<int> dropItems = new List<int>();

			int dropItemsQuantity = tasteLevel-1;
			for (int x=0; x<dropItemsQuantity; x++) {
				dropItems =  M1Game.Instance.GetRandomDropItemsFromListByWeight(itemsInGroup, 1);
				// Draws again until the item is new, so the group must hold at least level - 1
				// distinct items for this loop to end.
				while (allItems.Contains(dropItems[0])) {
					dropItems =  M1Game.Instance.GetRandomDropItemsFromListByWeight(itemsInGroup, 1);
				}
				allItems.Add (dropItems[0]);
			}

			allItemsFiltered = new List<int>();
			goldItemsFiltered = new Dictionary<int, int>();
			M1Game.Instance.GetRandomItems(allItems);
			yield return new WaitForSeconds (0.5f);
			OpenRewardDialog();
		} else {
			CloseRewardDialog ();
		}
	}

	/// <summary>
	/// Shows a number digit by digit: each digit flickers through 10 random values 0 to 8, 0.03 s
	/// apart, after the digits already shown, then is fixed. For 270 this takes about 0.9 s plus
	/// frame waits.
	/// </summary>
	IEnumerator Spinner(int intValue, UILabel label) {
		string value = intValue.ToString ();
		string currentText = string.Empty;
		
		for(int i=0; i<value.Length; i++) {
			for(int x=0;x<10;x++) { // redundancy counter
				if(currentText.Length > 0) {
					label.GetComponent<UILabel>().text = currentText + UnityEngine.Random.Range(0, 9).ToString();
				} else {
					label.GetComponent<UILabel>().text = UnityEngine.Random.Range(0, 9).ToString();
				}
				label.GetComponent<UILabel>().text = currentText + UnityEngine.Random.Range(0, 9).ToString();
				M1Game.Instance.PlaySound(7);
				yield return new WaitForSeconds(0.03f);
			}

			label.GetComponent<UILabel>().text = currentText + value[i].ToString();
			currentText = label.GetComponent<UILabel>().text;

			yield return new WaitForEndOfFrame();
		}
	}

	/// <summary>
	/// Makes the round permanent: adds the stored round score to the total, zeroes the stored round
	/// score, adds the gold, recomputes the rank from the new total, saves, then loads Main.
	/// </summary>
	public void GoToMain() {
		long currentScore = System.Convert.ToInt64(PlayerPrefs.GetString("UserCurrentScore"));
		// Both scores are stored as strings and parsed as long before adding.
		long totalScore = System.Convert.ToInt64(PlayerPrefs.GetString("UserTotalScore"));
		string newTotalScore = (totalScore + currentScore).ToString();
		PlayerPrefs.SetString("UserTotalScore", newTotalScore);
		PlayerPrefs.SetString("UserCurrentScore", "0");

		// Update Gold
		PlayerPrefs.SetInt("UserGold", PlayerPrefs.GetInt ("UserGold") + obtainedGold);

		// Update Rank
		int currentRank = GameDBController.Instance.GetRankByScore(System.Convert.ToInt64(PlayerPrefs.GetString("UserTotalScore")));
		PlayerPrefs.SetInt("UserRank", currentRank);

		// Save
		DBController.Instance.SaveToPlayerDB();

		SceneTransition.Instance.LoadLevel ("Main", SceneTransition.Transition.Dissolve, 0.3f, 0.0f);
	}

	/// <summary>
	/// The same persistence as GoToMain, followed by a reload of Game2 that costs the character's
	/// stamina. Without enough stamina, the save still happens and the scene stays.
	/// </summary>
	public void Retry() {

		// Duplicate
		long currentScore = System.Convert.ToInt64(PlayerPrefs.GetString("UserCurrentScore"));
		long totalScore = System.Convert.ToInt64(PlayerPrefs.GetString("UserTotalScore"));
		string newTotalScore = (totalScore + currentScore).ToString();
		PlayerPrefs.SetString("UserTotalScore", newTotalScore);
		PlayerPrefs.SetString("UserCurrentScore", "0");

		// Update Gold
		PlayerPrefs.SetInt("UserGold", PlayerPrefs.GetInt ("UserGold") + obtainedGold);

		// Update Rank
		int currentRank = GameDBController.Instance.GetRankByScore(System.Convert.ToInt64(PlayerPrefs.GetString("UserTotalScore")));
		PlayerPrefs.SetInt("UserRank", currentRank);

		// Save
		DBController.Instance.SaveToPlayerDB();

		if (M1Game.Instance.IsThereEnoughStamina()) {
			M1Game.Instance.DeductStamina (GameDBController.Instance.GetCharacterStaminaByID (PlayerPrefs.GetInt ("CurrentCharacter")));
			M1Game.Instance.PlaySound(1);
			SceneTransition.Instance.LoadLevel ("Game2", SceneTransition.Transition.Dissolve, 0.3f, 0.0f);
		} else {

		}
	}

	/// <summary>
	/// Turns off the colliders on every UI item so none of them take input.
	/// </summary>
	public void DisableUI() {
		foreach (GameObject ui in UIItems) {
			ui.GetComponent<Collider>().enabled = false;
		}
	}

	/// <summary>
	/// Hides the cover and turns the UI item colliders back on.
	/// </summary>
	public void EnableUI() {
		cover.SetActive (false);

		foreach (GameObject ui in UIItems) {
			ui.GetComponent<Collider>().enabled = true;
		}
	}

	/// <summary>
	/// Runs every 0.1 s during a gimmick window: while dragging, a sample in which draggedDistance
	/// did not grow counts as a wrong movement. Both distances are reset together when a drag
	/// starts or ends, so each comparison stays within one drag.
	/// </summary>
	void CheckMovement() {
		if(isDragging) {
			if(draggedDistance>oldDraggedDistance) {
			} else {
				wrongMovements++;
				Debug.Log("wrong: " + wrongMovements);
			}
			oldDraggedDistance = draggedDistance;
		}
	}
}
