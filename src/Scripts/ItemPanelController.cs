/*
 * Counts picked-up items by kind: each take method increments its own counter and destroys the
 * given item after duration seconds, so the item stays visible that long; in this class the four
 * counters are only incremented.
 */
using UnityEngine;

public class ItemPanelController : MonoBehaviour
{
    public int shieldItem, healthItem, freezeItem, superArrowItem;

    public void takeShieldItem(Transform item, float duration)
    {
        shieldItem++;
        Destroy(item.gameObject, duration);
    }

    public void takeHealthItem(Transform item, float duration)
    {
        healthItem++;
        Destroy(item.gameObject, duration);
    }

    public void takeFreezeItem(Transform item, float duration)
    {
        freezeItem++;
        Destroy(item.gameObject, duration);
    }

    public void takeSuperArrowItem(Transform item, float duration)
    {
        superArrowItem++;
        Destroy(item.gameObject, duration);
    }
}
