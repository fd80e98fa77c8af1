/*
 * A blood effect turned through its write-only angle; it destroys itself duration plus lifeTime
 * after Start, 1.5 s by default.
 */
using UnityEngine;

public class BloodController : MonoBehaviour
{
    public float duration = 0.5f;
    public float rateOverTimeScale = 1;
    public float lifeTime = 1;

    public float angle
    {
        set { transform.rotation = Quaternion.Euler(0, 0, value); }
    }

    void Start()
    {
        Destroy(gameObject, duration + lifeTime);
    }
}
