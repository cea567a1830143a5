/*
 * Picks which scene to load through LevelLoader when GoToScene is called, unless the static
 * BlockSceneChange flag is set. Tutorial runs are sent to the Menu at their end points. Otherwise
 * the currently selected map node decides between the InteractionNode scene and sceneTarget.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using BRAVETOR.Levels;
using System;


public class LoadSceneOnTrigger : MonoBehaviour
{
    /// <summary>
    /// usado para impedir múltiplas aplicações da cena target quando vários assets têm o objeto LSOT
    /// </summary>
    public static bool BlockSceneChange = false;

    [SerializeField] public string sceneTarget;
    void Start()
    {

    }

    public void GoToScene()
    {
        if (BlockSceneChange) return;

        #region Tutorial
        if (WickedSaveManager.CurrentGameMode == "Tutorial")
        {
            // Tutorial runs go to the Menu when the target is Zones Web, or when the call comes
            // from the InteractionNode scene during a Treasure interaction.
            if (sceneTarget == "Zones Web" || (SceneManager.GetActiveScene().name == "InteractionNode" && InteractionManager.currentInteraction == Interaction.Treasure))
            {
                LevelLoader.Instance.GoToScene("Menu");
                return;
            }
        }
        #endregion

        #region Levels
        if (MapNode.CurrentSelected == null)
        {
            LevelLoader.Instance.GoToScene(sceneTarget);
            return;
        }
        // Mystery and Treasure nodes share the InteractionNode scene; the interaction stored in
        // MapGlobalInfo.nodeInteraction tells them apart.
        switch (MapNode.CurrentSelected.Type)
        {
            case NodeTypes.Mystery:
                MapGlobalInfo.nodeInteraction = Interaction.Default;
                LevelLoader.Instance.GoToScene("InteractionNode");
                break;
            case NodeTypes.Treasure:
                MapGlobalInfo.nodeInteraction = Interaction.Treasure;
                LevelLoader.Instance.GoToScene("InteractionNode");
                break;
            default:
                LevelLoader.Instance.GoToScene(sceneTarget);
                break;
        }

        #endregion
    }
}
