/*
 * Switches between cascade (0) and puzzle (1) modes. It saves the choice, loads that mode's stored
 * level into GameController.Level, and slides the outline right for cascade or left for puzzle.
 */
using UnityEngine;
using DG.Tweening;

public class SelectMode : MonoBehaviour
{
    public RectTransform outline;
    public float duration = 0.3f;

    public AudioSource click;

    public Ease easeType;

    public Vector2 positionLeft;
    public Vector2 positionRight;

    GameController gc;

    public void Start()
    {
        gc = GameController.instance;
        // Passing a duration of 0 snaps the outline into place, and because the mode is unchanged
        // no click plays.
        SetMode(GameController.Mode,0);
    }

    public void SetMode(int mode)
    {
        SetMode(mode, duration);
    }

    public void SetMode(int mode,float duration)
    {
        // The click sounds only when the mode actually changes.
        if(GameController.Mode != mode) click.Play();

        GameController.Mode = mode;
        gc.SaveGameData();

        switch(mode)
        {
            case 0:

                GameController.Level = GameController.cascadeLevel;
                outline.DOAnchorPos(positionRight,duration).SetEase(easeType);
                break;

            case 1:
                GameController.Level = GameController.puzzleLevel;
                outline.DOAnchorPos(positionLeft,duration).SetEase(easeType);
                break;
        }          
    }

    public void HighlightModes()
    {
        GetComponent<RectTransform>().DOPunchScale(Vector3.one * .25f, 1.25f, 4, .2f).SetDelay(.5f);
    }
}
