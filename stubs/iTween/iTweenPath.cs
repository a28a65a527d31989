// Stand-in for iTweenPath (tween plug-in's path editor): named paths of points for iTween.MoveTo.
// No paths are drawn in any scene here and MoveTo applies nothing, so every path is empty.
using UnityEngine;

public class iTweenPath {
	public static Vector3[] GetPath(string name) {
		return new Vector3[0];
	}
}
