/*
 * Plays a double punch-scale bounce on this UI element with DOTween whenever UIManager raises
 * AnimateSkip while the component is enabled.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class Bounce : MonoBehaviour
{
	public float scale = 0.25f; 
	public float duration = 0.35f;
	public int vibrato = 5;
	public float elasticity = 1f;
	public Ease easeType = Ease.OutQuart;
	
	void OnEnable() {
		// Subscribing here and unsubscribing in OnDisable means disabled instances do not bounce.
		UIManager.AnimateSkip += Animate;
	}
	
	void OnDisable() {
		UIManager.AnimateSkip -= Animate;
	}
	
	Sequence bounceSequence;
	RectTransform rt;
	
	void Start()
	{
		rt = GetComponent<RectTransform>(); 
	}
	
public void Animate()
{
	// Each call builds a new sequence of two identical punches.
	bounceSequence = DOTween.Sequence();
	bounceSequence.Append(rt.DOPunchScale(Vector3.one * scale, duration, vibrato, elasticity).SetEase(easeType).SetDelay(0.45f)); 
	bounceSequence.Append(rt.DOPunchScale(Vector3.one * scale, duration, vibrato, elasticity).SetEase(easeType).SetDelay(0.45f)); 
	bounceSequence.Play();
}
}
