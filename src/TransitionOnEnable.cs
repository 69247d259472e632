/*
 * On each enable, polls every 0.01 s and starts this object's Transition once startDelay seconds
 * have passed.
 */
using UnityEngine;

public class TransitionOnEnable : MonoBehaviour{
	
	public float startDelay;
	private float time;
	
	void OnEnable()
	{
		InvokeRepeating("CheckTime", 0, 0.01f);
		time = Time.time;
	}
	
	void CheckTime()
	{
		if (Time.time > time + startDelay) {
			CancelInvoke ();
			GetComponent<Transition> ().In ();
		}
	}
}
