/*
 * Copies cameraPosition's position onto this object each frame, leaving rotation alone.
 */
using UnityEngine;

public class MoveCamera : MonoBehaviour
{
    public Transform cameraPosition;

    void Update()
    {
        transform.position = cameraPosition.position;
    }
}
