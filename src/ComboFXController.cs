/*
 * Animates a floating combo text that pops to full scale, drifts upward, then fades out and
 * destroys itself. Three repeating 0.05 s invokes drive the animation.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class ComboFXController : MonoBehaviour
{
    Text Text;
    public GameObject vfx;
    
    // Use this for initialization
    void Start ()
    {
        Text = GetComponent<Text>();
        InvokeRepeating("PopIn", 0.15f, 0.05f);
        InvokeRepeating("DriftUpward", 0f, 0.05f);
        // From 1.5 s, a new fade starts every 0.05 s. The first fade to finish, about 0.42 s
        // later, destroys the object.
        InvokeRepeating("ShrinkOut", 1.5f, 0.05f);
    }

    void PopIn()
    {
        transform.DOScale(Vector2.one, 0.5f).SetEase(Ease.OutBack, 10f, 5f).OnComplete(StopPopIn);
    }

    void StopPopIn()
    {
        CancelInvoke("PopIn");
    }

    void DriftUpward()
    {
        // Moves 3 units every 0.05 s, about 60 units per second, in local space.
        transform.Translate(Vector2.up * 3f);
    }

    void ShrinkOut()
    {
        Text.DOFade(0, 0.42f).OnComplete(EndFX);
    }

    void EndFX()
    {
        if (gameObject != null)
        {
            Destroy(gameObject);
        }
    }
}
