/*
 * Entry button for duels. If the server allows entry, it switches the game mode to duel. A player
 * on turn 1 gets a run reset and goes to sceneName; anyone further into a run goes to the
 * alternative scene. An optional click sound plays.
 */
using Audio;
using UnityEngine;

public class DuelMainMenuButton : MonoBehaviour
{
    [SerializeField] private AudioClip audioClip;
    [SerializeField] private string sceneName;
    [SerializeField] private string alternativeSceneName = "Duel Shop";

    public void Activate()
    {
        if (!DuelServerComs.Instance.CanEnterDuels())
            return;

        DuelProgressManager.SetGameMode(true);

        if (DuelProgressManager.CurrentTurn == 1)
        {
            DuelProgressManager.ResetRun();
            LevelLoader.Instance.GoToScene(sceneName);
        }
        else
        {
            LevelLoader.Instance.GoToScene(alternativeSceneName);
        }

        if (audioClip)
            SoundManager.Play(audioClip, AudioVolumes.ShopVolume);
    }
}
