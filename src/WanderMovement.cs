using System.Collections;
using BRAVETOR.Utilities;
using UnityEngine;
using DG.Tweening;

public class WanderMovement : MonoBehaviour
{
    [SerializeField] private float maxMoveDistance = 2f; // Maximum wander distance

    [SerializeField] private float waitTimeBase = 2f; // Wait time between moves
    [SerializeField] private float waitTimeDelta = 0.75f; // Wait time between moves

    private void Start()
    {
        StartCoroutine(Wander());
    }

    IEnumerator Wander()
    {
        while (true)
        {
            // Distance runs from 0.5 up to maxMoveDistance times a unit-circle sample, so moves
            // can be shorter than 0.5.
            Vector2 randomDir = Random.insideUnitCircle * Random.Range(0.5f, maxMoveDistance); // Random movement inside screen only
            randomDir += (Vector2) transform.position;

            // Targets outside the camera view are rejected and a new one is tried next frame, with
            // no wait.
            if (((Vector3) randomDir).IsInsideCameraViewport())
            {
                transform.DOMove(randomDir, 0.5f);
                // Waits between base minus and plus delta, 1.25 to 2.75 seconds with the defaults.
                yield return new WaitForSeconds(waitTimeBase + Random.Range(-waitTimeDelta, waitTimeDelta)); // Wait before next movement
            }
            else
            {
                yield return null;
            }
        }
    }
}
