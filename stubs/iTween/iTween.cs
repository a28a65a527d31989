// Stand-in for iTween (tween plug-in). Animation applies nothing: each tween call is a no-op, so
// objects keep their layout. Hash builds the argument table the calls take.
using System.Collections;
using UnityEngine;

public class iTween {
	public enum EaseType {
		easeInSine,
		easeOutSine,
		easeOutCubic,
		easeOutQuart,
		easeOutElastic,
		easeOutBounce,
		linear,
		spring
	}

	public enum LoopType {
		loop
	}

	// Pairs name, value, name, value, ... into a table; a trailing name without a value is dropped.
	public static Hashtable Hash(params object[] args) {
		Hashtable table = new Hashtable();
		for (int i = 0; i + 1 < args.Length; i += 2) {
			table[args[i]] = args[i + 1];
		}
		return table;
	}

	public static void MoveFrom(GameObject target, Hashtable args) {
	}

	public static void MoveTo(GameObject target, Hashtable args) {
	}

	public static void ScaleFrom(GameObject target, Hashtable args) {
	}

	public static void ScaleTo(GameObject target, Hashtable args) {
	}

	public static void PunchPosition(GameObject target, Hashtable args) {
	}

	public static void PunchScale(GameObject target, Hashtable args) {
	}

	public static void ShakePosition(GameObject target, Hashtable args) {
	}

	public static void RotateBy(GameObject target, Hashtable args) {
	}

	public static void RotateTo(GameObject target, Hashtable args) {
	}

	public static void FadeFrom(GameObject target, Hashtable args) {
	}
}
