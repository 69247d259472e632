using UnityEngine;

public class Rotation : MonoBehaviour 
{
	public float speed; 

	// Use this for initialization
	void Start () 
	{
		InvokeRepeating("Rotate", 0, 0.025f);
	}
	
	private void Rotate()
	{
		// The angle per call is speed times the 0.025 s interval between calls.
		transform.Rotate(Vector3.forward * 0.025f * speed);
	}
}
