/*
 * Marks a party hero with the mutation selector currently attached to it.
 */
using UnityEngine;

public class MutationSelectionControllerRef : MonoBehaviour
{
    public MutationSelectionController MutationController;
}
