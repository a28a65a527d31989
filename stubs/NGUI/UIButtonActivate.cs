// Stand-in for NGUI's button that shows or hides a target object when tapped: the scenes (Scenes.txt)
// wire it where no script opens a dialog.
using UnityEngine;

public class UIButtonActivate : MonoBehaviour
{
	public GameObject target;
	public bool state = true;

	void Awake()
	{
		UIEventListener.Get(gameObject).onClick += go => target.SetActive(state);
	}
}
