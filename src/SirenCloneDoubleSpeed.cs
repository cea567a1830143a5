using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Caches the AttributeController on Awake. Start only waits one frame and changes nothing.
/// </summary>
public class SirenCloneDoubleSpeed : MonoBehaviour
{
    AttributeController attController;
    private void Awake()
    {
        attController = GetComponent<AttributeController>();
    }

    // Start is called before the first frame update
    IEnumerator Start()
    {
        yield return null;
    }

}
