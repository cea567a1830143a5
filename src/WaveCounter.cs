/*
 * Rebuilds a row of wave nodes. It clears nodeParent's children, then chooses a sprite from
 * nodeImages and a localized label from difficultyKey by difficulty. It then creates current nodes
 * with that sprite and fills the rest up to max with nodeImages[0].
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Lean.Localization;



public class WaveCounter : MonoBehaviour
{
    [SerializeField] private Image nodePrefab;
    [SerializeField] private Sprite[] nodeImages;
    [SerializeField] private Transform nodeParent;
    [SerializeField] private TMP_Text nodeTypeText;
    [SerializeField] private string[] difficultyKey;

    public void SetWave(int current, int max, CombatDifficulties difficulty)
    {
        Sprite nodeType;
        foreach (Transform child in nodeParent)
        {
            // Unity's Destroy takes effect at the end of the frame, so the old children are still
            // present while the new ones are added.
            Destroy(child.gameObject);
        }

        // Sprite indices 1 to 4 go with normal, elite, boss and event, and label indices 0 to 3
        // follow the same order.
        switch (difficulty)
        {
            case CombatDifficulties.Boss:
                nodeType = nodeImages[3];
                nodeTypeText.text = LeanLocalization.GetTranslationText(difficultyKey[2]);
                break;

            case CombatDifficulties.Event:
            case CombatDifficulties.Event2:
                nodeType = nodeImages[4];
                nodeTypeText.text = LeanLocalization.GetTranslationText(difficultyKey[3]);
                break;

            case CombatDifficulties.Elite:
            case CombatDifficulties.Elite2:
            case CombatDifficulties.Elite3:
                nodeType = nodeImages[2];
                nodeTypeText.text = LeanLocalization.GetTranslationText(difficultyKey[1]);
                break;

            default:
                nodeType = nodeImages[1];
                // Only this branch checks nodeTypeText for null before setting its text.
                if (nodeTypeText)
                    nodeTypeText.text = LeanLocalization.GetTranslationText(difficultyKey[0]);
                break;
        }

        // i carries over into the second loop; for example, current 2 and max 5 give 2 typed nodes
        // and 3 nodeImages[0] nodes, and current at or above max creates only current nodes.
        int i = 0;
        for (; i < current; i++)
        {
            var node = Instantiate(nodePrefab, nodeParent);
            node.sprite = nodeType;
            node.gameObject.SetActive(true);
        }

        for (; i < max; i++)
        {
            var node = Instantiate(nodePrefab, nodeParent);
            node.sprite = nodeImages[0];
            node.gameObject.SetActive(true);
        }
    }
}
