using UnityEngine;

/// <summary>
/// Electron, Neutron or Proton. Moving particolor with only humdrum traits
/// </summary>
public class Electron : Particle 
{
    public float speed = .2f;                       //Move velocity

	protected override void Start () 
	{
		base.Start ();
	}

	/// <summary>
	/// Move particles based on their angle
	/// </summary>
	void FixedUpdate ()
	{
		// Moves along the local x axis, so the rotation set in EmitElectronPair decides the
		// heading.
		transform.Translate (Vector2.right * speed);
		// Acts as a fallback: beyond 20 world units the particle retires, in case
		// OnBecameInvisible never fires.
		if (Mathf.Abs (transform.position.x) > 20 || Mathf.Abs (transform.position.y) > 20)
			OnBecameInvisible ();
	}

	/// <summary>
	/// Only check for game state after moving atoms are off screen.
	/// </summary>
	void OnBecameInvisible() 
	{
		Atom[] atoms = FindObjectsOfType<Atom>();
		foreach (Atom atom in atoms)
		{
			if(atom.isPopping)
			{
				// Retiring waits while any atom is popping; the check repeats every physics step
				// until the pop ends.
				return;
			}
		}

		gameObject.SetActive (false);
		if(gc != null) {
			gc.CheckGame();
		}
	}
}
