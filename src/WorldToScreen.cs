using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class WorldToScreen : MonoBehaviour {

    // console prefab passes vector2 value to variable WorldPosition, so end position can be tracked
    public Vector2 worldPosition;

    private Button button;

    public delegate void WorldToScreenEventHandler(Vector2 position);
    public static event WorldToScreenEventHandler SetPosition;

    /// <summary>
    /// Start runs after Awake, so the listener is added once the button has been placed.
    /// </summary>
    void Start()
    {
        button = GetComponent<Button>();
        button.onClick.AddListener(TaskOnClick);
    }

    void Awake()
    {
        // World position of console piece is converted to screen and ui button space
        transform.position = Camera.main.WorldToScreenPoint(worldPosition);
        // Making ui button visible
        GetComponent<Image>().enabled = true;
    }

    void TaskOnClick()
    {
        // Invoked without a null check; needs a subscriber to SetPosition or a click throws.
        SetPosition(worldPosition);
    }
}
