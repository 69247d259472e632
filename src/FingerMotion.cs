using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

/// <summary>
/// UI animation of finger hint swiping across screen / atom targets.
/// </summary>
public class FingerMotion : MonoBehaviour 
{
	public Vector3 worldPosition;       //UI asset position in 2d world
	private Sequence fingerSequence;    //Finger hint animation sequence
	private Vector3 initialPos;         //Initial position upon rendering
	public Ease ease = Ease.InQuad;     //Easing animation
	private float origDefault;          //Store original default ease overshoot/amplitude

	void OnEnable() 
	{
		UIManager.Out += Exit;
		Atom.HintOut += Exit;

		// DOTween's default is global; it is saved here and restored in Exit so other tweens keep
		// their overshoot.
		origDefault = DOTween.defaultEaseOvershootOrAmplitude;
		DOTween.defaultEaseOvershootOrAmplitude = 1f;

		transform.position = Camera.main.WorldToScreenPoint (worldPosition);

        fingerSequence = DOTween.Sequence().SetEase(ease);
		// From with isRelative starts 30 units below the anchor and rises into place.
		fingerSequence.Append(GetComponent<RectTransform>().DOAnchorPosY(-30f, 1f).From(isRelative: true).SetDelay(2f).SetEase(Ease.OutBack));
		fingerSequence.Join(GetComponent<Image>().DOFade(.75f, 1f));

		fingerSequence.Append(GetComponent<RectTransform>().DOAnchorPosX (200, .8f).SetDelay(1f).SetEase(Ease.InSine));
		fingerSequence.Join(GetComponent<Image>().DOFade(0, .8f).SetEase(Ease.InQuint));

		// Loops forever until Exit kills the sequence.
		fingerSequence.SetLoops(-1);
		fingerSequence.Play();
	}

	void OnDisable()
	{
		UIManager.Out -= Exit;
		Atom.HintOut -= Exit;
		// Exit may run twice, once from an event and once from disable, so the restore and kill
		// must be harmless when repeated.
		Exit ();
	}

	public void Exit()
	{
		DOTween.defaultEaseOvershootOrAmplitude = origDefault;
		fingerSequence.Kill ();
		GetComponent<Image>().DOFade(0, .01f).SetEase(ease);
        GetComponent<RectTransform>().DOAnchorPosX(-93.5f, .01f);
		gameObject.SetActive (false);
	}
}
