/*
 * Moves its local position by speed units per second in each Update.
 */
using UnityEngine;

public class MovableObject : MonoBehaviour
{
    public Vector2 speed;

    void Update()
    {
        transform.localPosition += (Vector3)speed * Time.deltaTime;
    }
}
