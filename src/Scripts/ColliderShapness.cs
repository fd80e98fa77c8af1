/*
 * Marks a game object with a sharpness number, 1 unless set.
 */
using UnityEngine;

public class ColliderShapness : MonoBehaviour
{
    public float sharpness = 1;
}
