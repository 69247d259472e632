using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// The win panel: level, swipes and, in cascade mode, stars; records the win.
/// </summary>
public class SummaryManager : MonoBehaviour
{
    public static SummaryManager instance;

    public Text levelText;
    public Text swipesText;
    public Image star1;
    public Image star2;
    public Image star3;
    public Color starOffColor;
    public Color starOnColor;

    void Awake()
    {
        instance = this;
    }

    public void DisplaySummary(bool show)
    {
        GameController gc = GameController.instance;
        if (!show)
        {
            transform.DOScale(Vector2.zero, gc.ui.popupDuration);
            return;
        }
        // The win is recorded once the panel is in, after UIManager has lowered gc.nextAd.
        transform.DOScale(Vector2.one, gc.ui.popupDuration).OnComplete(RecordWin);
        levelText.text = "Level " + GameController.Level;
        swipesText.text = "Swipes " + GameController.SwipesUsed + " / " + GameController.MinSwipes;

        // The rule Click and GetPackStarQty use: three at minSwipes, one fewer per extra swipe.
        int extra = GameController.SwipesUsed - GameController.MinSwipes;
        bool cascade = GameController.Mode == 0;
        SetStar(star1, cascade, extra <= 2);
        SetStar(star2, cascade, extra <= 1);
        SetStar(star3, cascade, extra <= 0);
    }

    void RecordWin()
    {
        GameController.instance.SaveLevelEnabled();
        GameController.instance.GetComponent<AnalyticsManager>().OnLevelComplete();
    }

    void SetStar(Image star, bool shown, bool on)
    {
        star.enabled = shown;
        star.color = on ? starOnColor : starOffColor;
    }

    public void ResetSummary()
    {
        star1.color = starOffColor;
        star2.color = starOffColor;
        star3.color = starOffColor;
        levelText.text = string.Empty;
        swipesText.text = string.Empty;
        GameController.instance.ui.IngameButtons(true);
    }
}
