using UnityEngine;
using DG.Tweening;

/// <summary>
/// Controls all Atom gameobject data and behaviors
/// </summary>
public class Atom : Particle
{
	public delegate void DirectionUIManager();				//Muscle for showing and hiding direction UIs
	public delegate void HintManager();						//Muscle for hiding tutorial hints on atom swipes

	public static event DirectionUIManager SetDirectionUI;	//Event for activating direction UI components
	public static event DirectionUIManager ResetDirectionUI;	//Event for hiding direction UI components on swipe
	public static event HintManager HintOut;				//Event for hiding tutorial hints on swipe

	public GameObject[] electrons;							//Electron child elements
	public GameObject[] subFX;								//Popping particle effects
	public float speedDivider;								//How fast/slow the atom moves (slow-motion or hint use)
	public float speed = .15f;								//How fast the atom moves

	private int minSwipe = 15;								//How large a swipe must be to count as intentional (vert or horz)
	private float speedAdjustment = .5f;                    //Adjust speed of animations

	[Space]
	public AudioClip atomHitSound;                          //Particle hitting Atom sound
    public AudioClip atomPopSound;							//Atom reaching capacity and emitting sound
    public AudioClip atomSwipeSound;						//Atom being swiped sound
    public AudioSource audioSource;							//Atom audio source
    private Vector3 mousePosition;

	public int electronQty;									//How many electrons the Atom currently has 
	private CircleCollider2D col;							//Atom collider
	private Element element;								//Element scriptable object data

	public bool isPopping;									//Is the atom popping (to prevent swipes to other Atoms during this animation)
	public bool movable;									//Set only for swipable Atoms
	public int id;											//Atom instance ID

	private int emitDirection;								//What direction particles 'bit' (hit) this Atom came from (used in Cascade mode)

	public Color[] orbitalColors = new[] {					//When the Atom gets this many electrons, it will change to this color
		new Color(.64f,.45f,.96f,1), 
		new Color(.43f,.76f,1,1), 
		new Color(.59f,.96f,.41f,1), 
		new Color(.89f,.94f,.41f,1), 
		new Color(.96f,.41f,.41f,1)};

	private Sequence popSequence;							//The animation sequence for when the atom pops
	private Sequence colorTintSequence;						//The animation sequence for changing the color of the atom

	public GameObject purplePopFX;							//Atom has 0 electrons
	public GameObject bluePopFX;							//Atom has 1 electrons
	public GameObject greenPopFX;							//Atom has 2 electrons
	public GameObject yellowPopFX;							//Atom has 3 electrons
	public GameObject redPopFX;                             //Atom has 4 electrons

    void Awake() 
	{
		//camera that's rendering the atom
		audioSource = Camera.main.GetComponent<AudioSource>();
    }

    protected override void Start () 
	{
		speedDivider = 1;									//This is set to 0.1f when the tutorial hint shows
        base.Start ();

		SetElectrons(false);								//Activate orbital electrons of this Atom
		col = GetComponent<CircleCollider2D>();				//Atom Circle Collider
		id = gameObject.GetInstanceID();					//Atom instance ID
	}

	void FixedUpdate () 
	{
		if (horz != 0) 
		{
			transform.Translate(Vector2.left * horz * speedDivider);
		}

		if (vert != 0) 
		{
			transform.Translate(Vector2.down * vert * speedDivider);
		}
	}

	/// <summary>
	/// Enables the correct electron child components representating the number of electrons the Atom has and changes the Atom color.
	/// </summary>
	public void SetElectrons(bool fade)
	{
		foreach(GameObject electron in electrons)	//Clears orbitals to initial unactivated state
		{
			electron.GetComponent<SpriteRenderer>().enabled = false; 
			if(electron.GetComponent<TrailRenderer>() != null)
			{
				electron.GetComponent<TrailRenderer>().enabled = false;
			}
		}

		// Must run after the clearing loop above, because GetElectronQty only enables renderers
		// and never disables them.
		electronQty = GetElectronQty(bits);					//Get total number of electrons attached

		SpriteRenderer sr = GetComponent<SpriteRenderer>();	//Change base sprite color
		if(fade)
		{
			colorTintSequence = DOTween.Sequence();
			colorTintSequence.Append(sr.GetComponent<SpriteRenderer>().DOBlendableColor(orbitalColors[electronQty], 1));
			colorTintSequence.Play();
		}
		else
		{
			sr.color = orbitalColors[electronQty];
		}

		// Bits that differ between the previous and current state mark electrons lost or gained;
		// e.g. lastBits 13 and bits 5 give changes 8, so only the outer right effect plays.
		int changes = lastBits ^ bits;

		// Checks run from the highest bit down, so subtracting each handled bit leaves changes
		// below the next threshold; reordering them would misread the mask.
		if(changes >= 8)	//outher right electron
		{ 
			// Only a bit that is now clear counts as lost; a newly gained bit is consumed from
			// changes without playing any effect.
			if((bits & 8) == 0)	//On the Atom collision, electrons should eject out in a specific order (pointing direction)...
			{
				if(fade)
				{
					subFX[3].GetComponent<ParticleSystem>().Play(); //Play particle FX attached to each electron when it is lost...
				}
				lastBits = lastBits - 8;
			}
			changes = changes - 8;
		}
		
		if(changes >= 4)	//outher left electron
		{
			if((bits & 4) == 0)
			{
				if(fade)
				{
					subFX[2].GetComponent<ParticleSystem>().Play();
				}
				lastBits = lastBits - 4;
			}
			changes = changes - 4;
		}
		
		if(changes >= 2)	//inner top electron
		{
			if((bits & 2) == 0)
			{
				if(fade)
				{
					subFX[1].GetComponent<ParticleSystem>().Play();
				}
				lastBits = lastBits - 2;
			}
			changes = changes - 2;
		}
		
		if(changes >= 1)	//inner bottom electron
		{
			if((bits & 1) == 0)
			{
				if(fade)
				{
					subFX[0].GetComponent<ParticleSystem>().Play();
				}
				lastBits--;
			}
			changes--;
		}
		// Overwrites the partial subtractions above, so lastBits always matches bits once this
		// method returns.
		lastBits = bits;	//Reset last bit sum
	}

	/// <summary>
	/// Returns the electron total and toggles visibility of the electron pair combinations.
	/// </summary>
	private int GetElectronQty(int bits)
	{
		// Counts set bits in the 0 to 15 mask; each set bit enables a pair of electron sprites,
		// index i and i + 4. For example, bits 10 (8 + 2) returns 2 and shows electrons 3, 7, 1
		// and 5.
		int num = 0;

		if(bits >= 8)
		{
			num++;
			bits = bits - 8;
			electrons[3].GetComponent<SpriteRenderer> ().enabled = true;
			if(electrons[3].GetComponent<TrailRenderer>())
			{
				electrons[3].GetComponent<TrailRenderer> ().enabled = true;
			}
			electrons[7].GetComponent<SpriteRenderer> ().enabled = true;
			if(electrons[7].GetComponent<TrailRenderer>())
			{
				electrons[7].GetComponent<TrailRenderer> ().enabled = true;
			}
		}

		if(bits >= 4)
		{
			num++;
			bits = bits - 4;
			electrons[2].GetComponent<SpriteRenderer> ().enabled = true;
			if(electrons[2].GetComponent<TrailRenderer>())
			{
				electrons[2].GetComponent<TrailRenderer> ().enabled = true;
			}
			electrons[6].GetComponent<SpriteRenderer> ().enabled = true;
			if(electrons[6].GetComponent<TrailRenderer>())
			{
				electrons[6].GetComponent<TrailRenderer> ().enabled = true;
			}
		}
		
		if(bits >= 2)
		{
			num++;
			bits = bits - 2;
			electrons[1].GetComponent<SpriteRenderer> ().enabled = true;
			if(electrons[1].GetComponent<TrailRenderer>())
			{
				electrons[1].GetComponent<TrailRenderer> ().enabled = true;
			}
			electrons[5].GetComponent<SpriteRenderer> ().enabled = true;
			if(electrons[5].GetComponent<TrailRenderer>())
			{
				electrons[5].GetComponent<TrailRenderer> ().enabled = true;
			}
		}
		
		if(bits >= 1)
		{
			num++;
			electrons[0].GetComponent<SpriteRenderer> ().enabled = true;
			if(electrons[0].GetComponent<TrailRenderer>())
			{
				electrons[0].GetComponent<TrailRenderer> ().enabled = true;
			}
			electrons[4].GetComponent<SpriteRenderer> ().enabled = true;
			if(electrons[4].GetComponent<TrailRenderer>())
			{
				electrons[4].GetComponent<TrailRenderer> ().enabled = true;
			}
		}

		return num;
	}

	/// <summary>
	/// Check swipe for validity and change molecular motion to slide the atom in the right direction.
	/// </summary>
	public void ProcessTouch(Vector2 startPosition, Vector2 endPosition)
	{
        // Blocks swipes in every other UI state, so the Editor check further down is never
        // reached.
        if (gc.ui.state != UIManager.State.InGame && gc.ui.state != UIManager.State.Tutorial && gc.ui.state != UIManager.State.Test)
        {
            return;
        }
		float horz = startPosition.x - endPosition.x;
		float vert = startPosition.y - endPosition.y;

		//if Atom is replicate (cannot be changed by user)
		if(!movable)
		{
			return;
		}

		//level editor Atom
		if(gc.ui.state == UIManager.State.Editor)
		{
			return;
		}

		//If another Atom is popping
		Atom[] atoms = FindObjectsOfType<Atom>();
		foreach (Atom atom in atoms)
		{
			if(atom.isPopping) 
			{
				return;
			}
		}

		// A purely vertical swipe gives zero here and a purely horizontal one gives infinity; both
		// fall outside the diagonal band below, so no division guard is needed.
		float aspectRatio = Mathf.Abs(horz) / Mathf.Abs(vert);

		// Swipes under minSwipe on both axes are ignored as accidental taps.
		if(Mathf.Abs(horz) < minSwipe && Mathf.Abs(vert) < minSwipe)
		{
			return;
		}
		// A ratio between 0.55 and 2 counts as diagonal. Diagonal speed is 1.7 times speed on each
		// axis, against 2 times for straight moves.
		if(aspectRatio > .55f && aspectRatio < 2) 			//If the slope is close to 1 on both sides, pick the closer direction
		{
            if (horz < 0)
            {
                if (bits == 0 && gc.ui.state != UIManager.State.Editor && gc.ui.state != UIManager.State.Tutorial)
                {
                    gc.ui.DisplayZeroAtomDialog();
                    return;
                }
				if(vert < 0 && SwipeAllowed(new Vector2(1, 1))) //drag down left
                {
					this.horz = -speed * 1.7f; //Apply force to the left
					this.vert = -speed * 1.7f; //Apply force to the down
					// The collider is shrunk only while the atom travels; ResetAtom restores it to
					// 0.81.
					col.radius = 0.12f;				//Decrease collider radius while traveling to make collisions more precise
				}
				else if(vert > 0 && SwipeAllowed(new Vector2(1, -1))) //drag up left
				{
					this.horz = -speed * 1.7f;
					this.vert = speed * 1.7f;
					col.radius = 0.12f;
				}
				else //all negative space = no swipable electrons
				{
					return;
				}

				AddSwipe(true, true);
			}
			else if(horz > 0)
            {
                if (bits == 0 && gc.ui.state != UIManager.State.Editor && gc.ui.state != UIManager.State.Tutorial)
                {
                    gc.ui.DisplayZeroAtomDialog();
                    return;
                }
				if(vert < 0 && SwipeAllowed(new Vector2(-1, 1))) //drag down right
				{
					this.horz = speed * 1.7f;
					this.vert = -speed * 1.7f;
					col.radius = 0.12f;			
				}
				else if(vert > 0 && SwipeAllowed(new Vector2(-1, -1))) //drag up right
				{
					this.horz = speed * 1.7f;
					this.vert = speed * 1.7f;
					col.radius = 0.12f;
				}
				else //all negative space = no swipable electrons
				{
					return;
				}

				AddSwipe(true, true);
			}
		}
		else if(Mathf.Abs(horz) > Mathf.Abs(vert))		//Horizontal swipe
		{
            if (bits == 0 && gc.ui.state != UIManager.State.Editor && gc.ui.state != UIManager.State.Tutorial)
            {
                gc.ui.DisplayZeroAtomDialog();
                return;
            }
			if(horz > minSwipe && SwipeAllowed(Vector2.left)) //drag right
			{
				this.horz = speed * 2;
				col.radius = 0.12f;
			}
			else if(horz < -minSwipe && SwipeAllowed(Vector2.right)) //drag left
			{
				this.horz = -speed * 2;
				col.radius = 0.12f;
			}
			else //all negative space = no swipable electrons
			{
				return;
			}

			AddSwipe(true, false);
		}
		else //Vertical swipe
		{
            if (bits == 0 && gc.ui.state != UIManager.State.Editor && gc.ui.state != UIManager.State.Tutorial)
            {
                gc.ui.DisplayZeroAtomDialog();
                return;
            }
			if(vert > minSwipe && SwipeAllowed(Vector2.down)) //drag down
			{
				this.vert = speed * 2;
				col.radius = 0.12f;
			}
			else if(vert < -minSwipe && SwipeAllowed(Vector2.up)) //drag up
			{
				this.vert = -speed * 2;
				col.radius = 0.12f;
			}
			else //all negative space = no swipable electrons
			{
				return;
			}
			AddSwipe(false, true);
		}
	}

	private void AddSwipe(bool horz, bool vert)
	{
		if(gc.ui.state == UIManager.State.Tutorial)
		{
			if(FindObjectOfType<Flick>() != null)
			{
				FindObjectOfType<Flick>().DisableFinger();
			}
		}
		else
		{
			GameController.SwipesUsed++;
			gc.SaveGameData();
		}

		// Throws if no hint subscribes to HintOut, because the event is invoked without a null
		// check.
		HintOut(); //Removes tutorial hints after swipe

		TrailRenderer[] trails = GetComponentsInChildren<TrailRenderer>();
		foreach(TrailRenderer trail in trails)
		{
			trail.enabled = false;
		}

		// Set at swipe time so every other atom refuses swipes until this one resets.
		isPopping = true;
		audioSource.volume = 1;
		audioSource.clip = atomSwipeSound;
		audioSource.Play();
	}

	/// <summary>
	/// Ensure that an electron is on the opposite side of the atom from the direction selected (no free electrons to move)
	/// </summary>
	private bool SwipeAllowed(Vector2 direction)
	{
        //If free electrons are still moving
        if(gc.NumberOfFreeElectrons() != 0)
        {
            return false;
        }

        // The ray starts inside this atom's own collider; the swipe is allowed only when that
        // collider is hit.
        RaycastHit2D hit = Physics2D.Raycast(transform.position, direction);

        if(hit.collider != null)
        {
            return true;
        }
        return false;
	}

	/// <summary>
	/// Put the atom back into the pool and reset velcoity.
	/// </summary>
	public void ResetAtom()
	{
		KillSequences();

		speedDivider = 1;
		// Undoes the slow motion that Closest applies for the tutorial hint on early levels.
		Time.timeScale = 1;
		// The atom is deactivated first, and the remaining fields are reset while it is inactive,
		// ready for pool reuse.
		gameObject.SetActive(false);
		horz = 0;
		vert = 0;

		GetComponent<CircleCollider2D>().radius = 0.81f;
		GetComponent<CircleCollider2D>().enabled = true;
		isPopping = false;
		transform.localScale = Vector3.one;
	}

	/// <summary>
	/// Only check for game state after moving atoms are off screen.
	/// </summary>
	void OnBecameInvisible() 
	{
        if (gc.ui.state == UIManager.State.Editor)
        {
            return;
        }
        if(gc.ui.state == UIManager.State.Main)
        {
            return;
        }
        //If another Atom is popping
        Atom[] atoms = FindObjectsOfType<Atom>();
        foreach (Atom atom in atoms)
        {
            if(atom.isPopping && atom != this) 
            {
                return;
            }
        }

		ResetAtom();

		if(GameController.instance != null)
		{
			gc.CheckGame();
		}
	}

	private void Shake()
	{
		Sequence shake = DOTween.Sequence();
		// The collider was disabled in Process; it is re-enabled when the shake begins, so the
		// atom can take further hits.
		shake.Append(gameObject.transform.DOShakeScale(.75f * speedAdjustment, .5f, 15, 0, true).SetEase(Ease.InSine).OnStart(ReEnableCollider));
		shake.Play();
	}

	private void Pop() 
	{
		popSequence = DOTween.Sequence();
		popSequence.Append(gameObject.transform.DOShakeScale(.75f * speedAdjustment, .5f, 15, 0, true).SetEase(Ease.InSine)); 
		// CascadeBlast runs only after the shake and the grow finish, so particles are emitted
		// from the final scale.
		popSequence.Append(gameObject.transform.DOScale(1.35f, .5f * speedAdjustment).SetEase(Ease.InExpo).OnComplete(CascadeBlast)); 
		popSequence.Play();
	}

	public void PuzzlePop()
	{
		float delay;

		if(GameController.Level == 1 || GameController.Level == 2)
		{
			delay = .75f;
		}
		else
		{
			delay = .25f;
		}

		popSequence = DOTween.Sequence();
		// Levels 1 and 2 wait 0.75 s before popping, and later levels wait 0.25 s.
		popSequence.Append(gameObject.transform.DOScale(1.5f, .55f)).SetEase(Ease.InQuad).OnComplete(PuzzleBlast).SetDelay(delay);
		popSequence.Play();
	}


	/// <summary>
	/// Animation for when atom reaches critical mass (8 particles)
	/// </summary>
	private void Blast() 
	{
		Time.timeScale = 1;
        Instantiate(explosionFX, transform.position, Quaternion.identity);

		// Values outside 0 to 4 spawn no coloured effect, only explosionFX.
		switch (electronQty) 
		{
		case 0:
			Instantiate(purplePopFX, transform.position, Quaternion.identity);
			break;
		case 1:
			Instantiate(bluePopFX, transform.position, Quaternion.identity);
			break;
		case 2:
			Instantiate(greenPopFX, transform.position, Quaternion.identity);
			break;
		case 3:
			Instantiate(yellowPopFX, transform.position, Quaternion.identity);
			break;
		case 4:
			Instantiate(redPopFX, transform.position, Quaternion.identity);
			break;
		}


		ResetAtom();
		audioSource.clip = atomPopSound;
		audioSource.volume = 1;
		audioSource.Play();
		// ResetAtom has already deactivated this object, so only the shared camera source and
		// camera still act here.
		cam.DOShakePosition (.35f, .05f, 10, fadeOut: true);
	}

	protected void PuzzleBlast()
	{
		Blast();
	}

	protected void CascadeBlast()
	{
		// Each set bit of emitDirection emits one opposite-facing pair at a fixed angle: 1 gives
		// 90°, 2 gives 45°, 4 gives 0° and 8 gives 135°.
		if((emitDirection & 1) == 1)
		{
			EmitElectronPair(90);
		}
		if((emitDirection & 2) == 2)
		{
			EmitElectronPair(45);
		}
		if((emitDirection & 4) == 4)
		{
			EmitElectronPair(0);
		}
		if((emitDirection & 8) == 8)
		{
			EmitElectronPair(135);
		}

		Blast();
	}

	/// <summary>
	/// When an entering electron collides with the atom, decide what kind of process to do (what "mode" are they in)
	/// </summary>
	public void Process(Particle particle) 
	{
		// Only modes 0 and 1 are handled; any other mode leaves the particle unprocessed and still
		// active.
		switch(GameController.Mode)
		{
		case 0:
			ProcessCascadeMode(particle);
			break;
		case 1:
			ProcessPuzzleMode(particle);
			break;
		}

		if(gc.ui.state == UIManager.State.Tutorial)
		{
			GameObject direction = GameObject.FindGameObjectWithTag("Direction");
			if(direction != null)
			{
				direction.GetComponent<Flow>().Next();
			}
		}
	}

	/// <summary>
	/// When the electron collides with the atom, then add the electron's value to the existing atom's values
	/// </summary>
	private void ProcessPuzzleMode(Particle particle) 
	{
		Atom atom = GetComponent<Atom>();
		// Disabled so a second particle can't hit during the reaction; Shake re-enables it, but
		// Pop does not.
		GetComponent<CircleCollider2D>().enabled = false;

		audioSource.clip = atomHitSound;
		audioSource.volume = 1;
		audioSource.Play();

		CombineAtoms(atom, particle);

		particle.gameObject.SetActive(false);
	}

	/// <summary>
	/// When the electron collides with the atom, then insert pop or combine logic
	/// </summary>
	private void ProcessCascadeMode(Particle particle) 
	{
		Atom atom = GetComponent<Atom>();	
		GetComponent<CircleCollider2D>().enabled = false;

		emitDirection = 0;

		audioSource.clip = atomHitSound;
		audioSource.volume = 1;
		audioSource.Play();

		// Overlapping bits mean electrons collide, and the atom pops instead of merging.
		if((bits & particle.bits) != 0) //collision will cause electron transfers, "pop" the atom
		{ 
			// emitDirection gathers the XOR result bit by bit, so it ends up equal to bits ^
			// particle.bits; e.g. 6 and 3 give 5, which emits pairs at 90° and 0°.
			if(((bits ^ particle.bits) & 1) == 1) //if get positive value then this is the electron that will be transfered into another atom
			{ 
				emitDirection = emitDirection + 1;
			}

			if(((bits ^ particle.bits) & 2) == 2)
			{ 
				emitDirection = emitDirection + 2;
			}

			if(((bits ^ particle.bits) & 4) == 4)
			{ 
				emitDirection = emitDirection + 4;
			}

			if(((bits ^ particle.bits) & 8) == 8)
			{ 
				emitDirection = emitDirection + 8;
			}

			atom.isPopping = true;
			// XOR of two values from 0 to 15 is never negative, so Abs does not change the result.
			bits = Mathf.Abs(bits ^ particle.bits);
			atom.SetElectrons(fade:true);
			Pop();
		}
		else //merge the existing atom with the new one
		{
			CombineAtoms(atom, particle);
		}

		particle.gameObject.SetActive(false);
	}

	private void CombineAtoms(Atom atom, Particle particle)
	{
		// Reached only when no bits overlap in cascade mode, so the XOR is the same as adding the
		// electrons; in puzzle mode, shared bits cancel.
		atom.bits = bits ^ particle.bits;
		atom.SetElectrons(fade:true);

		switch(GameController.Mode)
		{
			case 0:
				// Levels below these thresholds skip Shake, so the collider stays disabled after
				// the hit.
				if(GameController.Level > 1)
				{
					Shake();
				}
				break;
			case 1:
				if(GameController.Level > 2)
				{
					Shake();
				}
				break;
		}
	}

	public void ReEnableCollider()
	{
		GetComponent<CircleCollider2D>().enabled = true;
	}

	public void KillSequences()
	{
		popSequence.Kill();
		colorTintSequence.Kill();
	}
}
