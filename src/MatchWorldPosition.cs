/*
 * After 0.01 s, this moves the object to the screen point of worldPosition.
 */
using UnityEngine;

public class MatchWorldPosition : MonoBehaviour
{
    public Vector3 worldPosition;

    void Start()
    {
        Invoke("Match",0.01f);
    }

    public void Match()
    {
        transform.position = Camera.main.WorldToScreenPoint(worldPosition);
    }
}
