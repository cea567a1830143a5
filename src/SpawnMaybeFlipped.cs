using UnityEngine;

public class SpawnMaybeFlipped : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        // About half of spawns are turned 180 degrees around Y, which mirrors the object
        // horizontally.
        if (Random.value > .5f)
            transform.eulerAngles += 180f * Vector3.up;
    }
}
