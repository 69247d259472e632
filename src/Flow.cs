using UnityEngine;

// Made to switch canvases using gameobject actives and deactives. Used mostly for tutorials and win/loss panels

public class Flow : MonoBehaviour {

	public GameObject[] activateItems;
	public GameObject[] deactivateItems;
	public Canvas[] activateCanvases;
	public Canvas[] deactivateCanvases;

	public void Next () {

		// Restores normal time so a panel shown while the game was paused with a zero time scale
		// does not leave the next screen frozen.
		Time.timeScale = 1;

		foreach(GameObject go in activateItems) {
			go.SetActive(true);
		}

		// Deactivation runs after activation, so an object listed in both arrays ends up inactive;
		// canvases below follow the same rule.
		foreach(GameObject go in deactivateItems) {
			go.SetActive(false);
		}

		foreach(Canvas can in activateCanvases) {
			can.enabled = true;
		}

		foreach(Canvas can in deactivateCanvases) {
			can.enabled = false;
		}

	}

}
