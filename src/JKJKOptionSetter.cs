/*
 * Overrides both option methods only to call the DifficultyToggler base versions.
 */
using UnityEngine;

public class JKJKOptionSetter : DifficultyToggler
{
    public override void SaveOption()
    {
        base.SaveOption();
    }

    public override void LoadOption()
    {
        base.LoadOption();
    }
}
