/*
 * Sets this UI element's z rotation to 0 or -45 degrees from a two-value public state, reapplying
 * it only when the state changes.
 */
using UnityEngine.UI;
using UnityEngine;

public class AtomOrderState : MonoBehaviour {
	
	public State state;
	public enum State{One, Two};
	private State oldState;
	RectTransform rect;
	
	// Use this for initialization
	void Start () {
		state = State.One;
		oldState = State.One;
		rect = GetComponent<RectTransform>();
	}
	
	// Update is called once per frame
	void Update ()
	{
		// Comparing with oldState makes a change made from outside apply once.
		if (state == oldState)
			return;
		oldState = state;
		switch (state) {
			case State.One:
				rect.rotation = Quaternion.Euler (0, 0, 0);
				break;
			case State.Two:
				rect.rotation = Quaternion.Euler (0, 0, -45);
				break;
		}
	}
}
