/*
 * Carries a mode id and, when selectable, snaps the scroll to itself and hands the id to the menu
 * controller.
 */
using UnityEngine;

public class GameModeButton : MonoBehaviour
{
    public string gameModeID;

    public void Select()
    {
        if (!selectable)
        {
            return;
        }
        MagneticScroll.Instance.SnapToItem((RectTransform)transform);
        ChangeGameMode.instance.SelectGameMode(gameModeID);
    }

    public bool selectable = true;
}
