/*
 * Runs the title screen: Start hides both dialogs and the cover, then plays the "title" voice.
 * GoToMain checks the stored FirstTime value: if it is 1, it shows the intro popup with its cover;
 * otherwise it loads Main with a dissolve. GoToMain2 clears that value and loads Main after 0.2
 * seconds.
 */
using System.Collections;
using UnityEngine;

public class TitleController : MonoBehaviour
{
    [SerializeField] GameObject dialogIntro;
    [SerializeField] GameObject dialogHowToPlay;
    [SerializeField] GameObject startButton;
    [SerializeField] GameObject cover;

    void Start()
    {
        dialogIntro.SetActive(false);
        dialogHowToPlay.SetActive(false);
        cover.SetActive(false);

        M1Game.Instance.PlayVoice("title", null, 0f);
    }

    public void GoToMain()
    {
        var firstRun = PlayerPrefs.GetInt("FirstTime") == 1;
        if (firstRun)
        {
            // Turning off the collider keeps the start button from taking more presses while the
            // intro popup is up.
            startButton.GetComponent<Collider>().enabled = false;
            ShowIntroPopup();
        }
        else
        {
            SceneTransition.Instance.LoadLevel("Main", SceneTransition.Transition.Dissolve, 0.3f, 0f);
        }
    }

    void ShowIntroPopup()
    {
        cover.SetActive(true);
        dialogIntro.SetActive(true);
    }

    public void ShowHowToPlayPopup()
    {
        dialogHowToPlay.SetActive(true);
    }

    public void GoToMain2()
    {
        // Storing 0 makes every later GoToMain call skip the intro and load Main directly.
        PlayerPrefs.SetInt("FirstTime", 0);
        StartCoroutine(GoToMain2Coroutine());
    }

    IEnumerator GoToMain2Coroutine()
    {
        yield return new WaitForSeconds(0.2f);
        SceneTransition.Instance.LoadLevel("Main", SceneTransition.Transition.Dissolve, 0.3f, 0f);
    }
}
