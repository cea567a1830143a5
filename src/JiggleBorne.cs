/*
 * Offsets the object once at start by a random point inside a circle of radius jiggleFactor.
 */
using UnityEngine;

public class JiggleBorne : MonoBehaviour {
    [SerializeField]
    private float jiggleFactor = 0.05f;

    private void Start() {
        transform.position += (Vector3)Random.insideUnitCircle * jiggleFactor;
    }
}
