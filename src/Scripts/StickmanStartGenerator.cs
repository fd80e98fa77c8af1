/*
 * Switches a stickman's parts between jointed and loose, kinematic and physical, inactive children
 * included; resetHingeJoint2D re-anchors each joint on its connectedBody at the joint's current
 * world anchor point, so every joint needs a connectedBody.
 */
using UnityEngine;

public class StickmanStartGenerator : MonoBehaviour
{
    public void enableJoints(bool b)
    {
        foreach (var joint in GetComponentsInChildren<HingeJoint2D>(true))
            joint.enabled = b;
    }

    public void beStatic(bool b)
    {
        foreach (var body in GetComponentsInChildren<Rigidbody2D>(true))
            body.isKinematic = b;
    }

    // the ragdoll starts from the pose it is in
    public void resetHingeJoint2D()
    {
        foreach (var joint in GetComponentsInChildren<HingeJoint2D>(true))
            joint.connectedAnchor = joint.connectedBody.transform.InverseTransformPoint(joint.transform.TransformPoint(joint.anchor));
    }
}
