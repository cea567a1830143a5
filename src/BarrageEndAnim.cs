/*
 * Waits timeForEndAnim seconds after Start, detaches from its parent while keeping its world
 * position, then fires "EndAnim" if an animator is set.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BarrageEndAnim : MonoBehaviour
{
    [SerializeField] private float timeForEndAnim = 4;
    [SerializeField] private Animator animator;

    private IEnumerator Start()
    {
        yield return new WaitForSeconds(timeForEndAnim);
        transform.SetParent(null, true);
        if (animator) animator.SetTrigger("EndAnim");
    }
}
