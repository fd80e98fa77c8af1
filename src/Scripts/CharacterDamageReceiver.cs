/*
 * Relays a hit: beHit passes damage and collision on to whatever listens on onBeHit.
 */
using UnityEngine;
using UnityEngine.Events;

public class CharacterDamageReceiver : MonoBehaviour
{
    [System.NonSerialized]
    public UnityEvent<float, Collision2D> onBeHit = new UnityEvent<float, Collision2D>();

    public void beHit(float damage, Collision2D coll)
    {
        onBeHit.Invoke(damage, coll);
    }
}
