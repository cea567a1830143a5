/*
 * Pairs a ThresholdObject threshold with a skill object.
 */
using System;
using UnityEngine;

[Serializable]
public class SkillBonusInfo : ThresholdObject
{
	public GameObject Skill;
}
