/*
 * Adds cost to the shared static coinTaken on Start, then destroys itself.
 */
using UnityEngine;

public class CoinTakeController : MonoBehaviour
{
    public static int coinTaken = 0;
    public int cost;

    void Start()
    {
        coinTaken += cost;
        Destroy(gameObject);
    }
}
