using UnityEngine;

public class ResetRect : MonoBehaviour 
{
	// Use this for initialization
	void Start () 
	{
		// Runs once at start, so later moves are not undone.
		GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
		
	}
}
