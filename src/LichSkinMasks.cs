/*
 * Gives each new instance the next of six mask skins, in turn. The turn counter is static and
 * shared by all instances, and it starts at a random value once.
 */
using UnityEngine;

public class LichSkinMasks : MonoBehaviour
{
    private static string MasksBaseID = "mask_";
    private static int MaskCount = 6;

    private static int NextMask = 0;
    private static bool Init = false;
    
    [SerializeField] private SkinSimpleReplacer skinSimpleReplacer;

    private void Start()
    {
        if (!Init)
        {
            NextMask = Random.Range(0, MaskCount);
            Init = true;
        }

        // Example: if the random start is 5, the first instance gets mask_0, the next mask_1, and
        // after mask_5 the counter wraps back to 0.
        NextMask = (NextMask + 1) % MaskCount;
        skinSimpleReplacer.ReplaceSkin($"{MasksBaseID}{NextMask}");
    }
}
