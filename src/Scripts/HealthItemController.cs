/*
 * setOwner ignores its owner argument and destroys this item.
 */
using UnityEngine;

public class HealthItemController : MonoBehaviour
{
    public void setOwner(GameObject owner)
    {
        Destroy(gameObject);
    }
}
