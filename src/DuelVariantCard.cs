/*
 * Asset that describes a duel variant: index, icon, color key, text key and a linked GameObject.
 */
using Sirenix.OdinInspector;
using UnityEngine;

[CreateAssetMenu(fileName = "New Variant", menuName = "King/Duel/Variant")]
public class DuelVariantCard : SerializedScriptableObject
{
    public int Index;
    
    public Sprite Icon;

    public string ColorID = "TODO";
    public string TextId = "variantID";
    public GameObject VariantObject;
}
