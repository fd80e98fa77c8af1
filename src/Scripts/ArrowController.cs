/*
 * Flies an arrow as a physics body: shot launches it along its own right axis at a share of
 * maximumSpeed and schedules selfDestroy after lifeTime, and the first collision stops it, makes
 * it kinematic, parents it to the collider it hit and raises onHit with damage.
 */
using UnityEngine;
using UnityEngine.Events;

public class ArrowController : MonoBehaviour
{
    [System.Serializable]
    public class ArrowEvent : UnityEvent<float, ArrowController, Collision2D> { }
    public ArrowEvent onHit = new ArrowEvent();
    public float damage = 30;
    public float maximumSpeed = 1000;
    public float lifeTime = 5;

    Rigidbody2D body;
    bool stuck = false;

    void Awake()
    {
        body = GetComponent<Rigidbody2D>();
    }

    // part of maximumSpeed that takes the arrow from its position through point, leaving at angle
    public float angleToSpeedToDestination(float angle, Vector2 point)
    {
        Vector2 d = point - (Vector2)transform.position;
        float cos = Mathf.Cos(angle * Mathf.Deg2Rad);
        float sin = Mathf.Sin(angle * Mathf.Deg2Rad);
        // A target behind the launch direction gives NaN; otherwise, e.g. at 45 degrees toward d =
        // (100, 0) with g = 1000, the speed is sqrt(100000), about 316, a ratio of 0.316.
        if (d.x * cos <= 0)
            return float.NaN;
        float g = -Physics2D.gravity.y * body.gravityScale;
        // x = v cos t, y = v sin t - g t^2 / 2
        return Mathf.Sqrt(g * d.x * d.x / (2 * cos * (d.x * sin - d.y * cos))) / maximumSpeed;
    }

    public void shot(float speedRatio, float angularVelocity)
    {
        body.velocity = transform.TransformVector(Vector3.right).normalized * (speedRatio * maximumSpeed);
        body.angularVelocity = angularVelocity;
        Invoke("selfDestroy", lifeTime);
    }

    public void stopDestroy()
    {
        CancelInvoke();
    }

    void selfDestroy()
    {
        Destroy(gameObject);
    }

    void OnCollisionEnter2D(Collision2D coll)
    {
        // Only the first collision counts.
        if (stuck)
            return;
        stuck = true;
        body.velocity = Vector2.zero;
        body.angularVelocity = 0;
        body.isKinematic = true;
        transform.SetParent(coll.collider.transform);
        onHit.Invoke(damage, this, coll);
    }
}
