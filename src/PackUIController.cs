/*
 * Drives a level-pack button. Lock switches interactivity, the lock icon, the star count and the
 * icon tint, and the text setters fill in the star tally and the level range. Animate punches the
 * star or puzzle icon for the current mode after 0.5 s. When the punch starts, SoundFX plays the
 * AudioSource and spawns vfx; when it ends, the unlock is reported to AnalyticsManager and the
 * pack UI is refreshed.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

[RequireComponent(typeof(AudioSource))]
public class PackUIController : MonoBehaviour
{
    public Image starImage;
    public Image puzzleImage;
    public Text levelDescription;
    public Image lockImage;
    public Text starQuantity;

    GameController gc;
    public GameObject vfx;

    void Start()
    {
        gc = GameController.instance;
    }

    public void Lock(bool value)
    {
        GetComponent<Button>().interactable = !value;
        lockImage.enabled = value;
        Star(!value);
        starQuantity.enabled = !value;
    }

    void Star(bool on)
    {
        if(on)
        {
            // An unlocked pack shows fully opaque yellow icons.
            starImage.color = new Color(1,0.89f,0,1);
            puzzleImage.color = new Color(1,0.89f,0,1);
        }
        else
        {
            // A locked pack shows white icons at half opacity.
            starImage.color = new Color(1,1,1,0.5f);
            puzzleImage.color = new Color(1,1,1,0.5f);
        }
    }

    public void StarQuantity(int stars, int levelQty)
    {
        // The maximum is three stars per level; for example, 7 stars over 3 levels reads "7/9".
        starQuantity.text = stars.ToString() + "/" + (levelQty * 3).ToString();
    }

    /// <summary>
    /// For example, start 1 and end 10 shows "1-10".
    /// </summary>
    public void LevelDescription(int start, int end)
    {
        levelDescription.text = start + "-" + end;
    }

    public void Animate()
    {  
        switch(GameController.Mode)
        {    
            // Mode 0 animates the star icon and mode 1 the puzzle icon; for any other mode nothing
            // animates, so AfterAnimation never runs.
            case 0: starImage.transform.DOPunchScale(Vector2.one * 0.95f, .5f, 10, 1).OnStart(SoundFX).SetDelay(0.5f).SetEase(Ease.Linear).OnComplete(AfterAnimation);
            break;
            case 1: puzzleImage.transform.DOPunchScale(Vector2.one * 0.95f, .5f, 10, 1).OnStart(SoundFX).SetDelay(0.5f).SetEase(Ease.Linear).OnComplete(AfterAnimation);
            break;
        }
    }

    void AfterAnimation()
    {
        FindObjectOfType<AnalyticsManager>().OnPackUnlocked();
        gc.ui.UpdatePackUI();
    }    

    public void SoundFX()
    {
        GetComponent<AudioSource>().Play();
        Vector3 star;

        switch(GameController.Mode)
        {
            case 0:
                // The icon's anchoredPosition is passed as a screen point, and z is forced to 0 so
                // the effect spawns on the z = 0 plane.
                star = Camera.main.ScreenToWorldPoint(starImage.GetComponent<RectTransform>().anchoredPosition);
                Instantiate(vfx,new Vector3(star.x, star.y, 0), Quaternion.identity);
                break;
            case 1:
                star = Camera.main.ScreenToWorldPoint(puzzleImage.GetComponent<RectTransform>().anchoredPosition);
                Instantiate(vfx,new Vector3(star.x, star.y, 0), Quaternion.identity);
                break;
        }
    }
}
