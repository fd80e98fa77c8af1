/*
 * Holds an arrow prefab and an angle offset, and caches its own RectTransform in Awake.
 */
using UnityEngine;

public class WeaponGenerator : MonoBehaviour
{
    public RectTransform arrowPrefab;
    public float angleOffset;
    [System.NonSerialized]
    public RectTransform rectTransform;

    void Awake()
    {
        rectTransform = GetComponent<RectTransform>();
    }
}
