/*
 * Plays a click sound through a shared AudioSource when the attached Button is clicked, skipping
 * clicks within half a second of the last one played.
 */
using UnityEngine;
using UnityEngine.UI;

public class ButtonClickAudio : MonoBehaviour
{
    public AudioClip Clip;
    private float clickTime;
    void Awake()
    {
        GetComponent<Button>().onClick.AddListener(onButtonClick);
        clickTime =  Time.time;
    }

    private void onButtonClick()
    {
		AudioSource audio = GameObject.Find("GameMain/UICommonClick").GetComponent<AudioSource>();
        if (audio != null)
        {
            // Because clickTime starts at Awake, clicks in the first half second are also skipped.
            if (Time.time - clickTime < 0.5f)
            {
                return;
            }
            clickTime =  Time.time;
            if(Clip != null)
            {
                audio.PlayOneShot(Clip);
            }
            else
            {
                audio.Play();
            }
        }
    }
}
