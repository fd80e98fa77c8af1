using UnityEngine;

// disabled until its body dies
public class ObjectBreakout : MonoBehaviour
{
    void Start()
    {
        transform.SetParent(UniGOFunc.getParent(transform, typeof(Canvas)));
    }
}
