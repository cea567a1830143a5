using UnityEngine;

public class RotateAnimBehaviour : MonoBehaviour
{
    [SerializeField]
    private float speed;

    // Update is called once per frame
    void Update()
    {
        // speed is in full turns per second around Z.
        transform.Rotate(new Vector3(0, 0, 360 * Time.deltaTime * speed));
    }
}
