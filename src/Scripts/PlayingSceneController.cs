/*
 * Raises the static playing flag in Awake and lowers it in OnDestroy.
 */
using UnityEngine;

public class PlayingSceneController : MonoBehaviour
{
    public static bool playing = false;

    void Awake()
    {
        playing = true;
    }

    void OnDestroy()
    {
        playing = false;
    }
}
