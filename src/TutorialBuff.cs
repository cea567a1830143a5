/*
 * Only active in the "Tutorial" game mode; in any other mode, Awake destroys the GameObject. In
 * Start, it adds 50 as the second AttributeValue argument of haste, and 50 and 10 as the first
 * argument of hp and ad.
 */
using UnityEngine;

public class TutorialBuff : MonoBehaviour
{
    private AttributeController attributeController;

    private void Awake()
    {
        if (WickedSaveManager.CurrentGameMode != "Tutorial")
        {
            Destroy(gameObject);
            return;
        }

        attributeController = gameObject.GetComponentPlugged<AttributeController>();
    }

    // Start is called before the first frame update
    void Start()
    {
        attributeController.AddAttributeValue(new AttKeyValue("haste", new AttributeValue(0f, 50f)));
        attributeController.AddAttributeValue(new AttKeyValue("hp", new AttributeValue(50f, 0f)));
        attributeController.AddAttributeValue(new AttKeyValue("ad", new AttributeValue(10f, 0f)));
    }
}
