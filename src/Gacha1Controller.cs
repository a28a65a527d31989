/*
 * Runs one gacha draw scene. Start hides the result objects and loops the play button along a
 * named iTween path. StartAnimation plays a voice clip and runs a timed coroutine. The coroutine
 * inflates and bursts the balloon into rainbows, beams, bangs and particles. It then picks five
 * distinct weighted items from group 100 into allItems, hands them to M1Game and shows the result
 * dialog. Instance lets other scripts reach this component and its item collections.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class Gacha1Controller : MonoBehaviour
{
	[Header("GUI")]
	[SerializeField] private GameObject gachaButton;
	[SerializeField] private GameObject cover;
	[SerializeField] private GameObject getDialog;

	[Header("Animation")]
	[SerializeField] private GameObject clouds;
	[SerializeField] private GameObject gachaBalloon;
	[SerializeField] private GameObject rainbowContainer;
	[SerializeField] private GameObject[] rainbows;
	[SerializeField] private GameObject beams;
	[SerializeField] private GameObject bang1;
	[SerializeField] private GameObject bang2;
	[SerializeField] private ParticleSystem[] stars;
	[SerializeField] private ParticleSystem starYellow;
	[SerializeField] private ParticleSystem sparkles;

	private static Gacha1Controller _instance;

	private TableGacha gacha;
	/// <summary>
	/// Holds the drawn item IDs. Start creates it empty, and each run of the coroutine appends
	/// five.
	/// </summary>
	[HideInInspector] public List<int> allItems;

	public List<int> allItemsFiltered;
	public Dictionary<int, int> goldItemsFiltered;

	public static Gacha1Controller Instance
	{
		get
		{
			// The found component is cached, so FindObjectOfType runs only until one is found;
			// with none in the scene this returns null.
			if (_instance == null) 
			{
				_instance = FindObjectOfType<Gacha1Controller>();
			}
			return _instance;
		}
	}


	private void Start ()
	{
		gacha = GameDBController.Instance.GetGachaByID (1);

		allItems = new List<int> ();

		gachaButton.SetActive (true);
		getDialog.SetActive (false);
		cover.SetActive (false);
		gachaBalloon.SetActive (false);
		rainbowContainer.SetActive (false);
		beams.SetActive (false);
		bang1.SetActive (false);
		bang2.SetActive (false);
	
		// Moves the button along the path named "GachaButton" in 0.4 s passes after a 0.8 s delay,
		// restarting from the beginning each time.
		iTween.MoveTo (gachaButton, iTween.Hash ("time", 0.4f, "delay", 0.8f, "path", iTweenPath.GetPath ("GachaButton"), "looptype", iTween.LoopType.loop));
	}


	#region Animation

	public void StartAnimation ()
	{
		M1Game.Instance.PlayVoice ("gacya", "00", 0f);
		StartCoroutine (StartAnimationCoroutine ());
	}

	private IEnumerator StartAnimationCoroutine ()
	{
		gachaButton.SetActive (false);
		gachaBalloon.SetActive (true);
		yield return new WaitForSeconds (0.5f);

		// The two looping shakes overlap: the larger one starts 2 s later, while the balloon grows
		// to 1.7 over 3 s.
		iTween.ShakePosition (gachaBalloon, iTween.Hash ("time", 15f, "x", 10f, "y", 10f, "isLocal", true, "looptype", iTween.LoopType.loop));
		iTween.ShakePosition (gachaBalloon, iTween.Hash ("time", 15f, "delay", 2f, "x", 25f, "y", 25f, "isLocal", true, "looptype", iTween.LoopType.loop));
		iTween.ScaleTo (gachaBalloon, iTween.Hash ("time", 3f, "delay", 0.2f, "x", 1.7f, "y", 1.7f, "easetype", iTween.EaseType.easeInSine));

		iTween.ScaleTo (clouds, iTween.Hash ("time", 8f, "x", 1.6f, "y", 1.6f, "easetype", iTween.EaseType.easeInSine));
		yield return new WaitForSeconds (3f);

		rainbowContainer.SetActive (true);
		iTween.ScaleTo (rainbowContainer, iTween.Hash ("time", 2f, "x", 10, "y", 10));
		iTween.RotateBy (rainbows [0], iTween.Hash ("z", -1f, "time", 10f, "looptype", iTween.LoopType.loop, "easetype", iTween.EaseType.linear));
		iTween.RotateBy (rainbows [1], iTween.Hash ("z", 2f, "time", 10f, "looptype", iTween.LoopType.loop, "easetype", iTween.EaseType.linear));
		iTween.RotateBy (rainbows [2], iTween.Hash ("z", -3f, "time", 10f, "looptype", iTween.LoopType.loop, "easetype", iTween.EaseType.linear));
		yield return new WaitForSeconds (1.5f);

		// Shrinking to 1 and then swelling to 1.9, 0.2 s each, forms the squeeze before the burst;
		// each wait matches its tween time so every step finishes before the next.
		iTween.ScaleTo (gachaBalloon, iTween.Hash ("time", 0.2f, "x", 1f, "y", 1f, "easetype", iTween.EaseType.linear));
		yield return new WaitForSeconds (0.2f);

		iTween.ScaleTo (gachaBalloon, iTween.Hash ("time", 0.2f, "x", 1.9f, "y", 1.9f, "easetype", iTween.EaseType.linear));
		yield return new WaitForSeconds (0.2f);

		foreach (var star in stars)
		{
			star.Emit (1);
		}
		starYellow.Emit (30);
		sparkles.Play ();

		gachaBalloon.SetActive (false);
		beams.SetActive (true);
		iTween.ScaleTo (beams, iTween.Hash ("time", 1f, "x", 1.3f, "y", 1.3f));
		iTween.RotateBy (beams, iTween.Hash ("z", -1f, "time", 10f, "looptype", iTween.LoopType.loop, "easetype", iTween.EaseType.linear));
		bang2.SetActive (true);
		iTween.ScaleTo (bang2, iTween.Hash ("time", 0.6f, "x", 1.9f, "y", 1.9f));
		bang1.SetActive (true);
		iTween.PunchScale (bang1, iTween.Hash ("time", 0.9f, "x", 1f, "y", 1f));
		yield return new WaitForSeconds (1.3f);

		// Elapsed time at this point is 0.5 + 3 + 1.5 + 0.2 + 0.2 + 1.3 = 6.7 s, and the draw
		// below starts 0.5 s later.
		cover.SetActive (true);
		yield return new WaitForSeconds (0.5f);

		sparkles.Stop ();
		// The integer overload of Random.Range excludes its upper bound, so this plays clip "01"
		// or "02".
		M1Game.Instance.PlayVoice ("gacya", "0" + Random.Range (1, 3).ToString (), 0f);

		List<TableGachaItem> itemsInGroup = GameDBController.Instance.GetGachaItemsByGroupID (100);
		List<int> gachaItems = new List<int> ();

		// Draws one weighted item at a time and redraws while the result is already in allItems.
		// The five IDs added are therefore distinct from each other and from anything already in
		// the list.
		for (int i = 0; i < 5; i++)
		{
			gachaItems = M1Game.Instance.GetRandomGachaItemsFromListByWeight (itemsInGroup, 1);
			while (allItems.Contains (gachaItems [0]))
			{
				gachaItems = M1Game.Instance.GetRandomGachaItemsFromListByWeight (itemsInGroup, 1);
			}
			allItems.Add (gachaItems [0]);
		}

		// Both collections are replaced with empty ones right before allItems goes to M1Game, so
		// entries from an earlier run are not carried over.
		allItemsFiltered = new List<int> ();
		goldItemsFiltered = new Dictionary<int, int> ();

		M1Game.Instance.GetRandomItems (allItems);

		getDialog.SetActive (true);
	}

	#endregion

	public void GoToGacha ()
	{
		// Loads the Gacha scene directly, without a SceneTransition effect.
		Application.LoadLevel ("Gacha");
	}
}
