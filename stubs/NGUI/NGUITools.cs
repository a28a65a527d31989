// Stand-in for NGUI's NGUITools (UI plug-in): only AddChild, which clones a prefab under a parent.
using UnityEngine;

public static class NGUITools {
	// Instantiates the prefab and puts the copy under the parent, keeping the prefab's local
	// position, rotation and scale.
	public static GameObject AddChild(GameObject parent, GameObject prefab) {
		GameObject go = UnityEngine.Object.Instantiate(prefab) as GameObject;
		if (go != null && parent != null) {
			Transform t = go.transform;
			t.parent = parent.transform;
			t.localPosition = prefab.transform.localPosition;
			t.localRotation = prefab.transform.localRotation;
			t.localScale = prefab.transform.localScale;
		}
		return go;
	}
}
