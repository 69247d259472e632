using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Flick : MonoBehaviour
{
    private SpriteRenderer sprite;
    private Tweener tween1;
    private Tweener tween2;
    public bool isEnabled = false;
    float duration = .5f;
    Color startColor = new Color(0.4f, .4f, .4f, 1f);
    Color endColor = new Color(0.4f, .4f, .4f, 0);

    // Start is called before the first frame update
    void Start()
    {
        sprite = GetComponent<SpriteRenderer>();
    }

    public void ShowFinger()
    {
        sprite.enabled = true;
        sprite.DOColor(startColor, 0.3f).SetEase(Ease.InQuart);
        transform.DOMoveX(3f, duration, false).SetEase(Ease.Linear).SetDelay(0.5f);
        sprite.DOColor(endColor, duration).SetEase(Ease.InQuart).SetDelay(0.5f).OnComplete(Delay);
    }

    void Delay()
    {
        transform.DOMoveX(-3.65f, 0f, false);
        // duration * 3 gives a 1.5 s pause.
        StartCoroutine(Timer(duration * 3));
    }

    IEnumerator Timer(float delay)
    {
        yield return new WaitForSeconds(delay);
        if (isEnabled)
            ShowFinger();
    }

    public void DisableFinger()
    {
        // Cleared before the finger's tweens are completed, whose forced OnComplete runs Delay; the
        // Timer it starts then sees false and stops.
        isEnabled = false;
        sprite.enabled = false;
        sprite.DOKill(true);
        transform.DOKill(true);
        transform.DOMoveX(-3.65f, 0f, false);
    }

    public void EnableFinger()
    {
        // Drops any waiting Timer so an earlier cycle cannot call ShowFinger; the caller must
        // start the first cycle.
        StopAllCoroutines();
        isEnabled = true;
    }
}
