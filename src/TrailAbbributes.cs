/*
 * Sets one sorting order on both the trail and sprite renderers.
 */
using UnityEngine;

public class TrailAbbributes : MonoBehaviour
{	
	void SortOrder (int value)
	{
		GetComponent<TrailRenderer> ().sortingOrder = value;
		GetComponent<SpriteRenderer> ().sortingOrder = value;
	}
}
