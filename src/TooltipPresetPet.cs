/*
 * A tooltip preset holding a pet's name and the level at which it unlocks.
 */
using UnityEngine;

public class TooltipPresetPet : TooltipPreset
{
    [SerializeField]
    public string PetName;
	public int UnlocksAtLevel;
}
