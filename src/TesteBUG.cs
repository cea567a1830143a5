/*
 * Prints the serialized test value once at start.
 */
using UnityEngine;

public class TesteBUG : MonoBehaviour {
    [SerializeField] float test = 2;
    void Start() {
        print(test);
    }
}
