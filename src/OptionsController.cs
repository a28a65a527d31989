/*
 * Shows one of two sound buttons based on the saved SFX preference; the handlers store a new
 * value, start or stop background music, and swap the buttons to match.
 */
using UnityEngine;

public class OptionsController : MonoBehaviour {

    [SerializeField]
    private GameObject btnSoundON;

    [SerializeField]
    private GameObject btnSoundOFF;

    [SerializeField]
    private GameObject btnHowToPlay;

	/// <summary>
	/// Runs each time the object is enabled, so the buttons always reflect the stored value. A
	/// missing SFX key reads as 0 and shows the off button.
	/// </summary>
	void OnEnable () {
	    if(PlayerPrefs.GetInt("SFX") == 1)
        {
            btnSoundON.SetActive(true);
            btnSoundOFF.SetActive(false);
        }
        else
        {
            btnSoundON.SetActive(false);
            btnSoundOFF.SetActive(true);
        }
    }

    public void SoundOn()
    {
        PlayerPrefs.SetInt("SFX", 1);
        // The music is restarted only when BGM[5] is not already playing, so pressing on twice
        // does not restart the track.
        if (!M1Game.Instance.BGM[5].isPlaying)
        {
            M1Game.Instance.StopAllBGM();
            M1Game.Instance.BGM[5].Play();
        }


        btnSoundON.SetActive(true);
        btnSoundOFF.SetActive(false);
    }

    public void SoundOff()
    {
        PlayerPrefs.SetInt("SFX", 0);
        M1Game.Instance.StopAllBGM();
        btnSoundON.SetActive(false);
        btnSoundOFF.SetActive(true);
    }

    public void GoToHowToPlay()
    {

    }

}
