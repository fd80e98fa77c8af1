/*
 * Small GameObject helpers: an upward search for a component, Instantiate wrappers that place a
 * clone under a parent, and a shortcut to a collision's relative velocity.
 */
using UnityEngine;

public static class UniGOFunc
{
    // the transform or its nearest ancestor holding a component of type, else the topmost
    public static Transform getParent(Transform transform, System.Type type)
    {
        while (transform.GetComponent(type) == null && transform.parent != null)
            transform = transform.parent;
        return transform;
    }

    public static T Instantiate<T>(T original, Transform parent) where T : Object
    {
        // With false, the clone keeps the original's local position relative to parent rather than
        // its world position.
        return Object.Instantiate(original, parent, false);
    }

    public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
    {
        return Object.Instantiate(original, position, rotation, parent);
    }

    public static Vector2 collisionVelocity(Collision2D coll)
    {
        return coll.relativeVelocity;
    }
}
