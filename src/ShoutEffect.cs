/*
 * Debug effect that prints to the console. In time mode it prints the seconds since the previous
 * activation, or since Awake for the first; otherwise it prints the owner's name or a
 * missing-owner notice.
 */
using UnityEngine;

public class ShoutEffect : EffectBase
{
    [SerializeField]
    private bool printLoading = false;
    [SerializeField]
    private bool timeMode = false;

    private float timestampSave;

    private void Awake ()
    {
        timestampSave = Time.time;
    }

    public override void Activate (EntityController target, EntityController owner, GameObject activator = null)
    {
        if (timeMode)
        {
            // E.g. activations at 1.0 s and 3.5 s print 2.5.
            print(Time.time - timestampSave);
            timestampSave = Time.time;
        }
        else
        {
            if (!owner)
            {
                print("OWNER IS KILL!");
            }
            else
            {
                print("OWNER IS " + owner.gameObject.name);
            }

            print("AAAAAAAAAAAAAAAAAAAAA");
        }

        return;
    }

    public override void LoadAttributes (AttributeController attributeController)
    {
        if (printLoading) print("LOADING");
        return;
    }
}
