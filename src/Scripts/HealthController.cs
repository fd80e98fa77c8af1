/*
 * Health stays within 0..maximumHealth and is full after Awake; addHealth clamps the sum and fires
 * onDie only on the step from above 0 to 0, e.g. 20 then -30 fires, while a later -10 does not.
 */
using UnityEngine;
using UnityEngine.Events;

public class HealthController : MonoBehaviour
{
    [System.NonSerialized]
    public UnityEvent onDie = new UnityEvent();
    public float maximumHealth = 100;
    [System.NonSerialized]
    public float currentHealth;

    void Awake()
    {
        currentHealth = maximumHealth;
    }

    public void addHealth(float v)
    {
        bool living = currentHealth > 0;
        currentHealth = Mathf.Max(0, Mathf.Min(maximumHealth, currentHealth + v));
        if (living && currentHealth <= 0)
            onDie.Invoke();
    }
}
