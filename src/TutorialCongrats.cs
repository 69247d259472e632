/*
 * Scales a UI element in, then scales it back out after a fixed delay.
 */
using UnityEngine;
using DG.Tweening;

public class TutorialCongrats : MonoBehaviour {
    RectTransform rt;

    public float inDuration = 0.35f;
    public float outDuration = 0.35f;
    public Ease easeType = Ease.OutQuart;
    public Vector2 inScale = Vector2.one;
    public Vector2 outScale = new Vector2(0.001f, 0.001f);

    void Start() {
        rt = GetComponent <RectTransform>();
    }

    public void In() {
        rt.DOScale(inScale, inDuration).SetEase(easeType);
        // Tweening to the current position moves nothing and acts as a 2.5-second timer before Out
        // runs.
        transform.DOMove(transform.position, 2.5f).OnComplete(Out);
    }

    void Out() {
        rt.DOScale(outScale, outDuration).SetEase(easeType);
    }
}
