/*
 * Mutes and unmutes the whole mix by tweening the master mixer's "volume" parameter over 0.15 s,
 * to 0 dB when on and -80 dB when off, and swaps the icon sprite to match.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Audio;

using DG.Tweening;

public class SoundController : MonoBehaviour
{
    public AudioMixer masterMixer;

    bool soundEnabled;

    public Sprite soundOn;
    public Sprite soundOff;

    public Image soundIcon;


    // Start is called before the first frame update
    void Start()
    {
        // Every start begins unmuted, whatever the state was before.
        soundEnabled = true;
        masterMixer.DOSetFloat("volume", 0, 0.15f).SetEase(Ease.Linear);
    }

    public void ToggleSound()
    {
        if (soundEnabled == true)
        {
            soundEnabled = false;
            // -80 dB is the AudioMixer floor, which makes the mix effectively silent.
            masterMixer.DOSetFloat("volume", -80, 0.15f).SetEase(Ease.Linear);
            soundIcon.sprite = soundOff;
        }
        else
        {
            soundEnabled = true;
            masterMixer.DOSetFloat("volume", 0, 0.15f).SetEase(Ease.Linear);
            soundIcon.sprite = soundOn;
        }
    }
}
