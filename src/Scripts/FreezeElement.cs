/*
 * Freezes the StickmanArcherCharacter found above it: Start finds it through UniGOFunc.getParent,
 * sets freezeBool and schedules its own destruction after duration seconds, 3 by default, and
 * OnDestroy may clear the flag again.
 */
using UnityEngine;

public class FreezeElement : MonoBehaviour
{
    public float duration = 3;
    StickmanArcherCharacter character;

    void Start()
    {
        character = UniGOFunc.getParent(transform, typeof(StickmanArcherCharacter)).GetComponent<StickmanArcherCharacter>();
        character.freezeBool = true;
        Destroy(gameObject, duration);
    }

    void OnDestroy()
    {
        // a freeze that replaces this one keeps the character frozen
        if (character != null && character.GetComponentsInChildren<FreezeElement>().Length == 1)
            character.freezeBool = false;
    }
}
