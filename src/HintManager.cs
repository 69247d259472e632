/*
 * Shows and hides the tutorial hint and direction panels for the current mode and level, and
 * slides an atom-order panel up and down. In() runs when Transition.HintIn fires: it activates the
 * panels for GameController.Mode and Level, sets the atom-order states and horizontal offset, then
 * scales the directions root in at once and the hints root in after a per-level delay. Out() runs
 * on Atom.HintOut or Transition.HintOut: it flattens both roots, and TurnOff deactivates the
 * listed panels and retracts the atom-order panel only when the hints tween finishes. hintXOffset
 * is shared by In, AtomOrderIn and AtomOrderOut, so the panel drops back down at the x where it
 * rose. On puzzle level 4 a coroutine highlights each active atom in turn, and Out stops it and
 * restores the atoms.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class HintManager : MonoBehaviour
{
    /// <summary>
    /// Raised by ShowAllowedDirections after gc.directionsUI is moved over an atom;
    /// ResetDirectionUI is raised when that atom's turn ends and again from Out.
    /// </summary>
    public static event DirectionUIManager SetDirectionUI;
    public static event DirectionUIManager ResetDirectionUI;

    public RectTransform directions;
    public RectTransform hints;

    /// <summary>
    /// In sets all three to State.Two for puzzle levels above 13 and to State.One otherwise.
    /// </summary>
    public AtomOrderState two;
    public AtomOrderState four;
    public AtomOrderState six;

    public GameObject puzzleHint1;
    public GameObject puzzleHint2;
    public GameObject puzzleHint3;
    public GameObject puzzleDirections1;
    public GameObject puzzleDirections2;
    public GameObject puzzleDirections3;
    public GameObject puzzleDirections4;
    public GameObject puzzleDirections5;
    public GameObject puzzleDirections6;
    public GameObject puzzleDirections7;
    public GameObject puzzleDirections8;
    public GameObject puzzleUnlockedCascadeMode;
    public GameObject puzzleRemindAboutCascadeMode;

    public GameObject cascadeHint1;
    public GameObject cascadeHint2;
    public GameObject cascadeDirections1;
    public GameObject cascadeDirections2;

    public RectTransform atomOrderRT;
    public GameObject atomOrderButton;

    public float inDuration = .35f;
    public float outDuration = .15f;
    public Ease easeInType = Ease.OutBack;
    public Ease easeOutType = Ease.OutQuart;

    public Vector3 inScale = Vector3.one;
    /// <summary>
    /// Scaling y to zero folds a panel flat vertically instead of shrinking it evenly.
    /// </summary>
    public Vector3 outScale = new Vector3(1,0,1);
    
    /// <summary>
    /// Seconds the hints root waits before scaling in; a level outside the switch cases keeps the
    /// previous value.
    /// </summary>
    float delay;
    bool atomOrderIsIn;
    /// <summary>
    /// Anchored x of atomOrderRT, taken from SetOffset: 135 for three atoms, 75 for four, 12
    /// otherwise.
    /// </summary>
    int hintXOffset = 135;
    GameController gc;

    public delegate void DirectionUIManager();

    void Start()
    {
        gc = GameController.instance;
    }

    void OnEnable()
    {
        Atom.HintOut += Out;
        Transition.HintIn += In;
        Transition.HintOut += Out;
    }

    void OnDisable()
    {
        Atom.HintOut -= Out;
        Transition.HintIn -= In;
        Transition.HintOut -= Out;
    }

    public void In()
    {  
        if (GameController.Mode == 0) // Cascade
        {
            // SetOffset(5) falls to the default case, so cascade always uses x = 12.
            hintXOffset = SetOffset(5);

            switch (GameController.Level)
            {
                case 1:
                    delay = .25f;
                    cascadeHint1.SetActive(true);
                    cascadeDirections1.SetActive(true);
                    AtomOrderIn(5);
                    break;
                case 2:
                    delay = 1f;
                    cascadeHint1.SetActive(true);
                    cascadeDirections2.SetActive(true);
                    break;
                case 3:
                    delay = 1f;
                    cascadeHint1.SetActive(true);
                    break;
                case 9:
                    delay = .5f;
                    cascadeHint2.SetActive(true);
                    break;
            }
        }

        else if (GameController.Mode == 1) // Puzzle
        {
            // Puzzle levels below 21 use 135; for example level 14 gives 135 and level 22 gives
            // 12.
            hintXOffset = (GameController.Level < 21)? SetOffset(3) : hintXOffset = SetOffset(5);
            // Level 14 and above gets State.Two; level 13 and below gets State.One.
            two.state = (GameController.Level > 13)? two.state = AtomOrderState.State.Two : two.state = AtomOrderState.State.One;
            four.state = (GameController.Level > 13)? four.state = AtomOrderState.State.Two : four.state = AtomOrderState.State.One;
            six.state = (GameController.Level > 13)? six.state = AtomOrderState.State.Two : six.state = AtomOrderState.State.One;
            
            switch (GameController.Level)
            {
                case 1:
                    delay = 1.25f;
                    puzzleHint1.SetActive(true);
                    puzzleDirections1.SetActive(true);
                    AtomOrderIn(3);
                    break;
                case 2:
                    delay = 1.25f;
                    puzzleHint2.SetActive(true);
                    puzzleDirections2.SetActive(true);
                    AtomOrderIn(3);
                    break;
                case 3:
                    delay = 1.5f;
                    puzzleHint3.SetActive(true);
                    puzzleDirections3.SetActive(true);
                    AtomOrderIn(3);
                    break;
                case 4:
                    delay = 0f;
                    puzzleDirections4.SetActive(true);
                    // show must be set before the coroutine starts, because each atom pauses 1.5 s
                    // only while it is true, and Out relies on it to stop the coroutine and undo
                    // the scaling.
                    show = true;
                    StartCoroutine(directionsRoutine = ShowAllowedDirections());
                    break;
                case 5:
                    delay = 0f;
                    puzzleDirections5.SetActive(true);
                    break;
                case 14:
                    delay = 0f;
                    puzzleDirections6.SetActive(true);
                    AtomOrderIn(3);
                    break;
                case 21:
                    delay = 0f;
                    puzzleDirections7.SetActive(true);
                    AtomOrderIn(4);
                    break;
                case 22:
                    delay = 0f;
                    puzzleDirections8.SetActive(true);
                    AtomOrderIn(5);
                    break;
            }
        }
        // The directions start scaling in immediately, while the hints wait; for example, on
        // puzzle level 3 they start 1.5 s later.
        directions.DOScale(inScale, inDuration).SetEase(easeInType);
        hints.DOScale(inScale,inDuration).SetEase(easeInType).SetDelay(delay);
    }

    public void Out()
    {
        // TurnOff is chained to the hints tween, so panels stay active until the 0.15 s collapse
        // finishes.
        hints.DOScale(outScale,outDuration).SetEase(easeOutType).OnComplete(TurnOff);
        directions.DOScale(outScale, outDuration).SetEase(easeOutType);

        if (show)
        {
            StopCoroutine(directionsRoutine);
            show = false;
            ResetDirectionUI();
            foreach(Atom atom in gc.atoms.Values)
            {
                // Stops at the first inactive atom, matching the coroutine, so this resets the
                // same atoms it could have enlarged.
                if (!atom.gameObject.activeSelf) break;
                atom.transform.localScale = Vector2.one;
            } 
        }
    }

    bool show;
    IEnumerator directionsRoutine;
    /// <summary>
    /// Walks gc.atoms up to the first inactive atom: moves the directions UI to that atom's screen
    /// point, raises SetDirectionUI, scales the atom to 1.25, waits 1.5 s, then resets both before
    /// moving on.
    /// </summary>
    IEnumerator ShowAllowedDirections()
    {
        foreach(Atom atom in gc.atoms.Values)
        {
            if (!atom.gameObject.activeSelf) break;
            gc.directionsUI.position = Camera.main.WorldToScreenPoint(atom.transform.position);
            SetDirectionUI();
            atom.transform.localScale = Vector2.one * 1.25f;
            // When show has been cleared, the wait is skipped and the atom is reset without a
            // pause.
            if (show) yield return new WaitForSeconds(1.5f);
            ResetDirectionUI();
            atom.transform.localScale = Vector2.one;
        }
    }

    void TurnOff()
    {
        puzzleHint1.SetActive(false);
        puzzleHint2.SetActive(false);
        puzzleHint3.SetActive(false);
        puzzleDirections1.SetActive(false);
        puzzleDirections2.SetActive(false);
        puzzleDirections3.SetActive(false);
        puzzleDirections4.SetActive(false);
        puzzleDirections5.SetActive(false);
        puzzleDirections6.SetActive(false);
        puzzleDirections7.SetActive(false);
        puzzleDirections8.SetActive(false);
        puzzleUnlockedCascadeMode.SetActive(false);
        puzzleRemindAboutCascadeMode.SetActive(false);
        cascadeHint1.SetActive(false);
        cascadeHint2.SetActive(false);
        cascadeDirections1.SetActive(false);
        cascadeDirections2.SetActive(false);
        AtomOrderOut();
    }
    
    public void AtomOrderTransition()
    {
        // Toggles on atomOrderIsIn, which AtomOrderIn sets and AtomOrderOut clears.
        if(!atomOrderIsIn) AtomOrderIn();
        else AtomOrderOut();
    }

    public void AtomOrderIn()
    {
        // A 0.01 s tween first places the panel at the hidden y of -80 at the current x, then a
        // second tween slides it up to -12 over inDuration.
        atomOrderRT.DOAnchorPos(new Vector2(hintXOffset,-80),.01f);
        atomOrderRT.DOAnchorPos(new Vector2(hintXOffset,-12),inDuration).SetEase(Ease.OutQuart);
        atomOrderIsIn = true;
    }

    /// <summary>
    /// For example, AtomOrderIn(4) sets the offset to 75, so the panel rises to (75, -12).
    /// </summary>
    public void AtomOrderIn(int showQty)
    {
        hintXOffset = SetOffset(showQty);
        AtomOrderIn();
    }

    public void AtomOrderOut()
    {
        // Uses the stored hintXOffset, so the panel drops straight down from where it rose.
        atomOrderRT.DOAnchorPos(new Vector2(hintXOffset,-80),inDuration).SetEase(Ease.OutQuart);
        atomOrderIsIn = false;
    }

    int SetOffset(int qty)
    {
        // Any count other than 3 or 4 gives 12, including the 5 passed for cascade and late puzzle
        // levels.
        switch(qty)
        {
            case 3:
                return 135;
            case 4:
                return 75;
            default:
                return 12;
        }
    }
}
