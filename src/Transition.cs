/*
 * Animates a UI element in and out in response to static events from UIManager, Click and
 * GameController, holding those subscriptions only while enabled. With pop set it scales between
 * inScale and outScale; otherwise it slides its anchored position between inPosition and
 * outPosition. Scaling in raises HintIn when the tween completes, and scaling out raises HintOut
 * at once. Sliding out resets the game stats when it finishes.
 */
using UnityEngine;
using DG.Tweening;

public class Transition : MonoBehaviour {
    RectTransform rt;
    GameController gc;

    public Vector2 inPosition;
    public float inDuration = 0.35f;
    public Vector2 outPosition;
    public float outDuration = 0.35f;
    public Ease easeType = Ease.OutQuart;
    public Vector2 inScale = Vector2.one;
    public Vector2 outScale = new Vector2(0.001f, 0.001f);
    public bool pop = true;
    public bool disableOnOut;
    public bool notIn = true;

    public delegate void HintManager();
    public static event HintManager HintIn;
    public static event HintManager HintOut;

    void OnEnable() {
        UIManager.In += In;
        UIManager.Out += Out;
        Click.Out += Out;
        GameController.Out += Out;
    }

    void OnDisable() {
        UIManager.In -= In;
        UIManager.Out -= Out;
        Click.Out -= Out;
        GameController.Out -= Out;
    }

    void Start() {
        rt = GetComponent <RectTransform>();
        gc = GameController.instance;
    }

    public void In() {
        // notIn is true by default, which makes In do nothing, so such an element only reacts to
        // Out.
        if (notIn) {
            return;
        }
        if (pop) {
            rt.DOScale(inScale, inDuration).SetEase(easeType).OnComplete(CheckHint);
        }
        else {
            rt.DOAnchorPos(inPosition, inDuration).SetEase(easeType);
        }
    }

    public void Out() {
        if (pop) {
            if (HintOut != null) {
                HintOut();
            }
            rt.DOScale(outScale, outDuration).SetEase(easeType);
        }
        else {
            rt.DOAnchorPos(outPosition, outDuration).SetEase(easeType).OnComplete(ResetStats);
        }
    }

    /// <summary>
    /// Deactivating here also runs OnDisable, which drops this object's event subscriptions.
    /// </summary>
    void ResetStats() {
        gc.ResetStats();
        if (disableOnOut) {
            gameObject.SetActive(false);
        }
    }

    void CheckHint() {
        // Hints are only raised while the UI is in the InGame state.
        if (gc.ui.state != UIManager.State.InGame) {
            return;
        }
        if (HintIn != null) {
            HintIn();
        }
    }
}
