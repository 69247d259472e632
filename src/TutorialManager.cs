/*
 * Starts a tutorial page by taking down the in-game UI, removing the current level and loading
 * that page's level. Pages 0, 4 and 5 also set a temporary mode and enable and advance a tutorial
 * canvas. Pages 4 and 5 show the finger. Page 4 also slides the objective panel and animates it.
 * The mode saved by SetTempMode is put back by RestoreOriginalMode.
 */
using UnityEngine;
using DG.Tweening;

public class TutorialManager : MonoBehaviour {
    GameController gc;
    public Canvas tutorialBasicsCanvas;
    public Canvas tutorialPuzzleCanvas;
    public Canvas tutorialCascadeCanvas;
    public ObjectiveManager om;
    public GameObject finger;
    public int origMode = 1;

    void Start() {
        gc = GameController.instance;
    }

    public void RunTutorial(int page) {
        gc.IngameUIOut();
        gc.RemoveLevel();
        // A page outside 0 to 5 loads nothing, which leaves no level after RemoveLevel.
        switch (page) {
            case 0:     // Basic
                SetTempMode(1);
                tutorialBasicsCanvas.enabled = true;
                tutorialBasicsCanvas.GetComponent <Flow>().Next();
                gc.LoadLevel("T0", true);
                break;
            case 1:
                gc.LoadLevel("T1", true);
                break;
            case 2:
                gc.LoadLevel("T2", true);
                break;
            case 3:
                gc.LoadLevel("T3", true);
                break;
            case 4:     // Goal
                SetTempMode(1);
                finger.SetActive(true);
                om.gameObject.GetComponent <RectTransform>().DOAnchorPos(new Vector2(14f, 8f), 0.3f).SetEase(Ease.OutBack);
                tutorialPuzzleCanvas.enabled = true;
                tutorialPuzzleCanvas.GetComponent <Flow>().Next();
                gc.LoadLevel("T4", true);
                om.SetAnimationDelay(0.4f);
                om.Animate();
                break;
            case 5:     // Cascade
                SetTempMode(0);
                finger.SetActive(true);
                tutorialCascadeCanvas.enabled = true;
                tutorialCascadeCanvas.GetComponent <Flow>().Next();
                gc.LoadLevel("T5", true);
                break;
        }
    }

    public void SetTempMode(int tempMode) {
        // Each call overwrites origMode. For example, mode 2, then SetTempMode(1), then
        // SetTempMode(0) leaves origMode at 1, and the mode 2 is lost.
        origMode = GameController.Mode;
        GameController.Mode = tempMode;
    }

    public void RestoreOriginalMode() {
        GameController.Mode = origMode;
    }
}
