/*
 * Shows up to eight direction arrow images around this UI object. There is one for each of the
 * four axis and four diagonal directions in which a 2D raycast from its world position hits a
 * collider. While enabled, it listens for set and reset requests from GameController, Atom and
 * HintManager, and a reset hides every arrow.
 */
using UnityEngine;
using UnityEngine.UI;

public class DirectionUIManager : MonoBehaviour
{
	public Image up;
	public Image down;
	public Image left;
	public Image right;
	public Image ll;
	public Image lr;
	public Image ul;
	public Image ur;

	/// <summary>
	/// Subscribing on enable and removing on disable keeps a disabled manager from reacting to any
	/// of the three sources.
	/// </summary>
	void OnEnable()
	{
		GameController.SetDirectionUI += SetDirectionUI;
		GameController.ResetDirectionUI += ResetDirectionUI;
		Atom.SetDirectionUI += SetDirectionUI;
		Atom.ResetDirectionUI += ResetDirectionUI;
		HintManager.SetDirectionUI += SetDirectionUI;
		HintManager.ResetDirectionUI += ResetDirectionUI;
	}
	
	void OnDisable()
	{
		GameController.SetDirectionUI -= SetDirectionUI;
		GameController.ResetDirectionUI -= ResetDirectionUI;
		Atom.SetDirectionUI -= SetDirectionUI;
		Atom.ResetDirectionUI -= ResetDirectionUI;
		HintManager.SetDirectionUI -= SetDirectionUI;
		HintManager.ResetDirectionUI -= ResetDirectionUI;
	}

	public void SetDirectionUI()
	{
		// Clearing first keeps arrows from an earlier call from lingering where a ray no longer
		// hits.
		ResetDirectionUI();
		// transform.position is treated as a screen point and converted to world space with the
		// main camera.
		Vector3 position = Camera.main.ScreenToWorldPoint(transform.position);
		RaycastHit2D hit = Physics2D.Raycast(position, Vector2.up);
		if (hit.collider != null)
			up.enabled = true;
		hit = Physics2D.Raycast(position, Vector2.down);
		if (hit.collider != null)
			down.enabled = true;
		hit = Physics2D.Raycast(position, Vector2.left);
		if (hit.collider != null)
			left.enabled = true;
		hit = Physics2D.Raycast(position, Vector2.right);
		if (hit.collider != null)
			right.enabled = true;
		hit = Physics2D.Raycast(position, new Vector2(1,1));
		if (hit.collider != null)
			ur.enabled = true;
		hit = Physics2D.Raycast(position, new Vector2(-1,1));
		if (hit.collider != null)
			ul.enabled = true;
		hit = Physics2D.Raycast(position, new Vector2(1,-1));
		if (hit.collider != null)
			lr.enabled = true;
		hit = Physics2D.Raycast(position, new Vector2(-1,-1));
		if (hit.collider != null)
			ll.enabled = true;
	}
	
	public void ResetDirectionUI()
	{
		up.enabled = false;
		down.enabled = false;
		left.enabled = false;
		right.enabled = false;
		ll.enabled = false;
		lr.enabled = false;
		ul.enabled = false;
		ur.enabled = false;
	}
}
