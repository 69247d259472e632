using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// In-game goal display: the recipe's colours in puzzle mode, the swipe target in cascade mode.
/// </summary>
public class ObjectiveManager : MonoBehaviour
{
    public Image[] slots;
    public Text objectiveText;
    public float punch = 0.35f;
    public float duration = 0.5f;

    float animationDelay;
    Sequence animation;

    /// <summary>
    /// One slot per recipe entry, coloured by its electron count with the atom prefab's colours;
    /// the remaining slots are hidden.
    /// </summary>
    public void SetObjective()
    {
        GameController gc = GameController.instance;
        Color[] colors = gc.atomic.GetComponent<Atom>().orbitalColors;
        bool puzzle = GameController.Mode == 1;
        for (int i = 0; i < slots.Length; i++)
        {
            bool shown = puzzle && i < gc.recipe.Count;
            slots[i].gameObject.SetActive(shown);
            if (shown)
                slots[i].color = colors[ElectronCount(gc.recipe[i])];
        }
        objectiveText.gameObject.SetActive(!puzzle);
        objectiveText.text = puzzle ? string.Empty : "Pop every atom in " + GameController.MinSwipes + " swipes";
    }

    int ElectronCount(int bits)
    {
        int count = 0;
        for (; bits != 0; bits >>= 1)
            count += bits & 1;
        return count;
    }

    public void SetAnimationDelay(float delay)
    {
        animationDelay = delay;
    }

    /// <summary>
    /// After the delay, punches the scale of every shown slot once.
    /// </summary>
    public void Animate()
    {
        animation.Kill();
        animation = DOTween.Sequence();
        foreach (Image slot in slots)
        {
            if (slot.gameObject.activeSelf)
                animation.Join(slot.transform.DOPunchScale(Vector3.one * punch, duration, 10, 1));
        }
        animation.SetDelay(animationDelay);
    }

    /// <summary>
    /// Ends the animation and clears the display when the level is removed.
    /// </summary>
    public void Stop()
    {
        animation.Kill();
        foreach (Image slot in slots)
        {
            slot.transform.localScale = Vector3.one;
            slot.gameObject.SetActive(false);
        }
        objectiveText.gameObject.SetActive(false);
    }
}
