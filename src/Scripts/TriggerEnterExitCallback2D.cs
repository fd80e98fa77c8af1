/*
 * Relays each trigger entry to onTriggerEnter with this object and the other collider.
 */
using UnityEngine;

public class TriggerEnterExitCallback2D : ColliderCallbackInterface
{
    [System.NonSerialized]
    public StickmanArcherController.TriggerEvent2D onTriggerEnter = new StickmanArcherController.TriggerEvent2D();

    void OnTriggerEnter2D(Collider2D other)
    {
        onTriggerEnter.Invoke(gameObject, other);
    }
}
