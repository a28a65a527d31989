/*
 * Spins the assigned loading indicator about its z axis at 500 degrees per second, scaled by frame
 * time, and exposes a lazily found scene instance.
 */
using UnityEngine;
using SimpleSQL;
using Prime31;

public class InitController2 : MonoBehaviour {

	private static InitController2 _instance;
	public static InitController2 Instance
	{
		get
		{
			if (!_instance) {
				_instance = FindObjectOfType(typeof(InitController2)) as InitController2;
			}
						
			return _instance;
		}
	}
	
	[SerializeField] public GameObject loadingBall;

	void Update() {
		 loadingBall.transform.Rotate(0,0,-500*Time.deltaTime);
	}

}
