/*
 * Every half second, this moves the object to Camera.main.ScreenToViewportPoint of rectTransform's
 * anchored position negated and scaled by Screen.height / 6.5.
 */
using UnityEngine;

public class MatchUIPosition : MonoBehaviour
{
    public RectTransform rectTransform;

    void Start()
    {
        InvokeRepeating("Check",0,0.5f);
    }

    void Check()
    {
        transform.position = Camera.main.ScreenToViewportPoint(rectTransform.anchoredPosition * -Screen.height / 6.5f);
    }
}
