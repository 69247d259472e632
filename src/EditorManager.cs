/*
 * Runs the level editor through GameController. Entering clears the board, loads the level named
 * test, and shows the tally panel only in mode 1. Leaving saves test, clears the board and returns
 * to the main menu. The toggle switches UIManager between Editor and Test states. It saves before
 * testing and reloads test when going back to editing, so the latest edits are what get played.
 */
using UnityEngine;
using UnityEngine.UI;

public class EditorManager : MonoBehaviour
{
	public GameObject editorUI;
	public Text modeText;
	public GameObject atomLevelData;
	public GameObject atomButtonsPanel;
	public GameObject atomPopupPanel;
	public GameObject wallLevelData;
	public GameObject wallButtonsPanel;
	public GameObject wallPopupPanel;
	public GameObject editorButtons;
	public GameObject tallyPanel;
	public UnityEngine.UI.Button[] buttons;
	private GameController gc;

	// Use this for initialization
	void Start ()
	{
		gc = GameController.instance;
		atomButtonsPanel.SetActive(false);
	}
	
	public void RunEditor()
	{
		gc.RemoveLevel();
		atomButtonsPanel.SetActive(true);
		gc.LoadLevel("test");
		switch (GameController.Mode) {
			case 0:
				tallyPanel.SetActive(false);
				modeText.text = "Cascade Mode";
				break;
			case 1:
				tallyPanel.SetActive(true);
				modeText.text = "Puzzle Mode";
				break;
		}
	}
	
	public void LeaveEditor()
	{		
		gc.SaveLevel("test");
		atomButtonsPanel.SetActive(false);
		gc.RemoveLevel();
		gc.ui.DisplayMainMenu();
	}

	public void ReEnableColliders()
	{
		Atom[] ar = FindObjectsOfType<Atom> ();
		foreach (Atom atom in ar) {
			atom.ReEnableCollider();
		}
	}
	/// <summary>
	/// Any state other than Editor counts as testing, so the toggle returns to editing.
	/// </summary>
	public void TestLevelToggle(Text text)
	{
		if (gc.ui.state == UIManager.State.Editor) {
			gc.SaveLevel("test");
			SetTest(text);
		} else {
			SetEditor(text);
		}
	}
	
	public void SetTest(Text text)
	{
		gc.ui.ChangeState (UIManager.State.Test);
		text.text = "Editor";
		if (editorButtons != null)
			editorButtons.SetActive (false);
		// Hides every listed button while testing; SetEditor shows them again.
		foreach (Button button in buttons) {
			button.gameObject.SetActive (false);
		}
	} 
	
	public void SetEditor(Text text)
	{ 
		gc.ui.ChangeState (UIManager.State.Editor);
		text.text = "Test";
		if (editorButtons != null)
			editorButtons.SetActive (true);
		gc.RemoveLevel ();
		gc.LoadLevel ("test");
		foreach (Button button in buttons) {
			button.gameObject.SetActive (true);
		}
	}
}
