// Stand-in of iTween: the scripts only find and destroy its tweens.
using UnityEngine;

public class iTween : MonoBehaviour
{
}
