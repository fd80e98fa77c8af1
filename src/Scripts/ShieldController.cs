/*
 * A shield destroys itself duration seconds after Start, 5 by default.
 */
using UnityEngine;

public class ShieldController : MonoBehaviour
{
    public float duration = 5;

    void Start()
    {
        Destroy(gameObject, duration);
    }
}
