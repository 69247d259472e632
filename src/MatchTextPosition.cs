/*
 * Each frame, moves this object to the text's anchored position run through the camera's
 * screen-to-viewport conversion and scaled by ten.
 */
using UnityEngine;
using UnityEngine.UI;

public class MatchTextPosition : MonoBehaviour
{
	public Text matchText;
	[SerializeField]
	public Vector2 offset;
	
	private Vector3 worldPoint;
	
	void Update()
	{
		Vector3 worldPoint = Camera.main.ScreenToViewportPoint (matchText.GetComponent<RectTransform> ().anchoredPosition)*10;
		
		Debug.Log (worldPoint);
		
		transform.position = worldPoint;
		
	}
}
