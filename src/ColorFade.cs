/*
 * On enable, sets a sprite to startColor and hides a text. It can also start a Transition. After
 * delay seconds it tweens them to endColor and full opacity over duration.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class ColorFade : MonoBehaviour 
{
	public Color startColor, endColor;
	public float delay, duration;
	public GameObject button;
	public bool enableTransition;
	private float time;
	private Text txt;
	private SpriteRenderer sr;
	private Image image;
		
	void OnEnable()
	{
		sr = GetComponent<SpriteRenderer> ();
		txt = GetComponent<Text> ();
		time = Time.time;
		if (sr != null) {
			sr.color = startColor;
		}
		if (txt != null) {
			txt.DOFade(0, 0);
		}
		if (enableTransition)
			GetComponent<Transition> ().In ();
		InvokeRepeating("DoFade", 0f, 0.01f);
	}
	
	void DoFade()
	{
		if (Time.time > time + delay) {
			CancelInvoke();
			if (sr != null) {
				// Only the sprite tween activates button, so a text-only object never shows it.
				sr.DOColor (endColor, duration).OnComplete(EnableButton);
			}
			if (txt != null) {
				txt.DOFade (1, duration);
			}

		}
	}
	
	void EnableButton()
	{
		if (button != null)
			button.SetActive (true);
	}
	
}
