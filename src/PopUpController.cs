/*
 * Places the atom picked in a popup at the last world position sent by WorldToScreen.SetPosition.
 * SetPopup switches the UI to the editor state and resets any active atom already at that spot.
 * Unless the value is -1, it then activates a pooled atom there with the chosen bits, makes it
 * movable and calls SetElectrons(false).
 */
using UnityEngine;

public class PopUpController : MonoBehaviour
{
    GameController gc;
    
    int id;
    Vector2 position = Vector2.zero;

    void OnEnable()
    {
        WorldToScreen.SetPosition += SetPosition;
    }

    void OnDisable()
    {
        WorldToScreen.SetPosition -= SetPosition;
    }

    // Start is called before the first frame update
    public void Start()
    {
        gc = GameController.instance;        
    }

    public void SetPopup(int value)
    {
        FindObjectOfType<UIManager>().ChangeState(UIManager.State.Editor);
        RemoveAtom();
        // -1 only clears the slot, leaving no new atom.
        if(value == -1) return;

        GameObject g = gc.GetPooledAtom();
        g.GetComponent<Atom>().ResetAtom();
        g.transform.position = position;
        g.transform.rotation = Quaternion.identity;
        g.SetActive(true);
        g.GetComponent<Atom>().bits = value;
        g.GetComponent<Atom>().movable = true;
        g.GetComponent<Atom>().SetElectrons(false);
    }

    void RemoveAtom()
    {
        foreach(Atom a in gc.atoms.Values)
        {
            // Positions are compared exactly, so only an atom sitting precisely on the stored
            // point is reset.
            if(a.isActiveAndEnabled && (Vector3)position == a.transform.position)
            {
                a.ResetAtom();
            }
        }   
    }

    void SetPosition(Vector2 worldposition)
    {
        position = worldposition;
    }
}
