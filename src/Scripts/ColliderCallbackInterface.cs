/*
 * Empty abstract base that collider callback components such as TriggerEnterExitCallback2D derive
 * from.
 */
using UnityEngine;

public abstract class ColliderCallbackInterface : MonoBehaviour
{
}
