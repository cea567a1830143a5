/*
 * At Start, replaces the body sprite of entities whose original team is not 1 with bodySprite, if
 * one is set; team 1 keeps its own sprite.
 */
using UnityEngine;

public class TeamSpriteChanger : MonoBehaviour
{
    [SerializeField]
    private Sprite bodySprite;

    private void Start()
    {
        EntityController entity = gameObject.GetComponentPlugged<EntityController>();

        if (!bodySprite || entity.OriginalTeam == 1)
        {
            return;
        }

        entity.GetComponent<GraphicsContainer>().BodySpriteRenderer.sprite = bodySprite;
    }
}
