using UnityEngine;
public class ElectronMotion : MonoBehaviour
{
	public int startRotation;
	void Start()
	{
		transform.Rotate(Vector3.up * startRotation, Space.Self);
	}
	// Update is called once per frame
	void Update ()
	{
		// Spins 10 degrees per frame, so the speed depends on the frame rate.
		transform.Rotate(Vector3.up * 10, Space.Self);
	}
}
