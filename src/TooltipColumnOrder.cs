/*
 * Holds an ordered list of tooltip column setups.
 */
using System.Collections.Generic;
using UnityEngine;

public class TooltipColumnOrder : MonoBehaviour
{
    [SerializeField] public List<TooltipColumnSetup> List = new List<TooltipColumnSetup>();
}
