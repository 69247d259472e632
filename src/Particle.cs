using System.Collections;
using UnityEngine;

/// <summary>
/// Particle parent class
/// </summary>
public class Particle : MonoBehaviour 
{
    protected GameController gc;                    //Scene game controller
	protected Camera cam;                           //Scene camera

	public GameObject explosionFX;                  //Particle explosion particle FX

	/// <summary>
	/// A 4-bit mask, one bit per electron pair, so a value of 4 or more is a pair index and not a
	/// count.
	/// </summary>
	[Range(0, 15)]
	public int bits;                                //Bit value representing atom electrons
	public int lastBits;                            //Last sum of bits combined (electrons committed)

	public float horz;                              //Velocity on horizontal plane
	public float vert;                              //Velocity on vertical plane

	protected virtual void Start ()
	{
		cam = Camera.main;
		gc = GameController.instance;
	}

	/// <summary>
	/// Hand collisions with an atom over to that atom. A moving atom first waits until it is closest to the other atom.
	/// </summary>
	private void OnTriggerEnter2D(Collider2D other) 
	{
		if (other.tag != "Atom")
		{
			return;
		}
		
		if (tag == "Atom") 
		{
			// A resting atom entered by a moving one ignores the trigger; only the mover hands
			// itself over.
			if(horz != 0 || vert !=0) //Only checks if the atom is being currently being swipe (actively moving)
			{
				StartCoroutine(Closest(other));
			}
		} 
		else 
		{		
			other.GetComponent<Atom>().Process(this);
		}
	}

	/// <summary>
	/// Waits until this atom stops getting closer to the other atom, slowing down for the tutorial hint on early levels.
	/// </summary>
	private IEnumerator Closest(Collider2D other)
	{
		float distance = Vector2.Distance(other.transform.position, transform.position);

		// These are the same early levels where Atom's tutorial-hint logic applies; time and atom
		// speed are slowed so the hint can be seen.
		if((GameController.Mode == 0 && GameController.Level < 2) || (GameController.Mode == 1 && GameController.Level < 3))
		{
			FindObjectOfType<HintManager>().AtomOrderOut();
			Time.timeScale = .5f;
			gameObject.GetComponent<Atom>().speedDivider = .1f;
		}

		// Polls until the distance starts to grow, so Process runs at closest approach instead of
		// at first overlap.
		while(Vector2.Distance(other.transform.position, transform.position) <= distance)
		{
			distance = Vector2.Distance(other.transform.position, transform.position);
			yield return new WaitForSeconds(.001f);
		}

		gameObject.GetComponent<Atom>().speedDivider = 1;
		other.GetComponent<Atom>().Process(this);
	}

	/// <summary>
	/// Emit two electrons from clockwise directional angle of atom (only used in cascade mode).
	/// </summary>
	protected void EmitElectronPair(int angle) 
	{
		GameObject particle;
		int combo = 0; //local bit electron value

		//Compass directions have hardcoded bit values representing pairs down to single electron electron positions
		switch(angle)
		{
		case 90: //el1
			combo = 1;
			break;
		case 45: //2
			combo = 2;
			break;
		case 0: //4
			combo = 4;
			break;
		case 135: //8
			combo = 8;
			break;
		}

		particle = gc.GetPooledElectron();

        // If the pool runs empty, one or both electrons of the pair are skipped silently.
        if (particle == null)
        {
            return;
        }
		particle.transform.position = transform.position;
		particle.transform.rotation = Quaternion.Euler (new Vector3 (0, 0, angle));
		particle.SetActive (true);
		// Clearing the trail stops a reused pooled electron from drawing a line from its old
		// position.
		particle.GetComponent<TrailRenderer> ().Clear();
		particle.GetComponent<Electron> ().bits = combo;
		particle.GetComponent<ElectronAudioController> ().Play ();

		particle = gc.GetPooledElectron();

        if (particle == null)
        {
            return;
        }
        particle.transform.position = transform.position;
		// The second electron heads the opposite way, so each pair leaves along one line in both
		// directions.
		particle.transform.rotation = Quaternion.Euler (new Vector3 (0, 0, angle + 180));
		particle.SetActive (true);
		particle.GetComponent<TrailRenderer> ().Clear();
		particle.GetComponent<Electron> ().bits = combo;
		particle.GetComponent<ElectronAudioController> ().Play ();
	}
}
