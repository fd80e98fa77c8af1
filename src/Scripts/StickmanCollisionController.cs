/*
 * Spawns a blood effect when this body collides hard enough. Damage is relative collision speed
 * times a mass factor times the other object's sharpness, which is 1 without ColliderShapness.
 * Below minimumDamage, nothing spawns. Otherwise the Resources "Blood" prefab appears at the first
 * contact under the enclosing Canvas, angled halfway between the surface and incoming directions.
 */
using UnityEngine;

public class StickmanCollisionController : MonoBehaviour
{
    private RectTransform blood;
    public float minimumDamage = 200, maximumDamage = 800;
    public float maximumRateOverTime = 2;
    public float duration = 0.5f;

    private void Awake()
    {
        blood = Resources.Load("Blood", typeof(RectTransform)) as RectTransform;
    }

    private void Update()
    {
    }

    private void OnCollisionEnter2D(Collision2D coll)
    {
        ColliderShapness colliderShapness = coll.gameObject.GetComponent<ColliderShapness>();
        float sharpness = (colliderShapness == null ? 1.0f : colliderShapness.sharpness);
        
        float mass = (coll.collider.attachedRigidbody == null ? 1.0f : coll.collider.attachedRigidbody.mass);
        float targetMass = (coll.contacts[0].otherCollider.attachedRigidbody == null ? 1.0f : coll.contacts[0].otherCollider.attachedRigidbody.mass);

        // A missing rigidbody counts as mass 1. With the other at 4 and this at 2, the factor is 2
        // - 0.5 = 1.5; with the other at 2 and this at 4, it is 0.5.
        float logicMass = (targetMass < mass ? 2 - targetMass / mass : mass / targetMass);

        float damage = UniGOFunc.collisionVelocity(coll).magnitude * logicMass * sharpness;
        if (damage < minimumDamage)
        {
            return;
        }

        // With defaults, damage 500 gives 300/600 = 0.5, so the rate scale is Lerp(1, 2, 0.5) =
        // 1.5; any damage from 800 up caps the ratio at 1.
        float damageRatio = Mathf.Min((damage - minimumDamage) / (maximumDamage - minimumDamage), 1);

        Vector2 bloodPosition = coll.contacts[0].point;
        Vector2 bloodNormal = -coll.contacts[0].normal;

        float hitAngle = UniversalFunc.vector2ToAngle(-UniGOFunc.collisionVelocity(coll));
        float surfaceAngle = UniversalFunc.vector2ToAngle(bloodNormal);

        RectTransform newBlood = UniGOFunc.Instantiate(blood, bloodPosition, Quaternion.identity, UniGOFunc.getParent(transform, typeof(Canvas)));

        BloodController newBloodController = newBlood.GetComponent<BloodController>();

        newBloodController.angle = (surfaceAngle + hitAngle) / 2;
        newBloodController.duration = duration;
        newBloodController.rateOverTimeScale = Mathf.Lerp(1, maximumRateOverTime, damageRatio);
    }
}
