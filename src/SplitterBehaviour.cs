/*
 * Turns an entering Atom a quarter turn at this object's position: moving right becomes up, left
 * becomes down, up becomes right, and anything else becomes left.
 */
using UnityEngine;

public class SplitterBehaviour : MonoBehaviour {

	void OnTriggerEnter2D(Collider2D other)
	{
		if (other.tag != "Atom")
			return;
		Atom atom = other.gameObject.GetComponent<Atom> ();
		atom.transform.position = gameObject.transform.position;
		if (atom.horz != 0) {
			if (atom.horz > 0) {
				atom.horz = 0;
				atom.vert = atom.speed;
			} else {
				atom.horz = 0;
				atom.vert = -atom.speed;
			}
		} else {
			if (atom.vert > 0) {
				atom.vert = 0;
				atom.horz = atom.speed;
			} else {
				atom.vert = 0;
				atom.horz = -atom.speed;
			}
		}
	}
}
