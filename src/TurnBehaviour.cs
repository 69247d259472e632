using UnityEngine;

public class TurnBehaviour : MonoBehaviour
{
	private int flip;

	void OnTriggerEnter2D(Collider2D other)
	{
		// A Y rotation of exactly 180 reverses every turn.
		if (transform.rotation.eulerAngles.y == 180) {
			flip = -1;
		} else {
			flip = 1;
		}

		// Snaps any collider, not just atoms.
		other.transform.position = gameObject.transform.position;
		if (other.tag == "Atom") {

			Atom atom = other.gameObject.GetComponent<Atom> ();

			// With flip 1, right and down swap, as do left and up.
			if (atom.horz != 0) {
				if (atom.horz > 0) {
					atom.horz = 0;
					atom.vert = -atom.speed * flip;
				} else {
					atom.horz = 0;
					atom.vert = atom.speed * flip;
				}
			} else {
				if (atom.vert > 0) {
					atom.vert = 0;
					atom.horz = -atom.speed * flip;
				} else {
					atom.vert = 0;
					atom.horz = atom.speed * flip;
				}
			}
		}
		if (other.tag == "Electron") {
			// Rounded, so an angle a little under a multiple of 90 still turns the electron.
			int direction = Mathf.RoundToInt(other.transform.rotation.eulerAngles.z) % 360;
			
			Debug.Log ("Turning Electron: " + direction);
			//if horz, turn the direction of travel by 90deg
			if (direction == 0 || direction == 180) {
				other.transform.rotation = Quaternion.Euler(new Vector3(0,0,direction + (-90*flip)));
			}
			//if vert, turn the direction of travel by 90deg
			if (direction == 90 || direction == 270) {
				other.transform.rotation = Quaternion.Euler(new Vector3(0,0,direction + (90*flip)));
			}

		}
	}
}
