using UnityEngine;

public class TutorialSetActive : MonoBehaviour
{
    [SerializeField]
    bool set = false;

    private void Awake()
    {
        // In tutorial mode, forces the object's active state to the serialized value on Awake.
        if(WickedSaveManager.CurrentGameMode == "Tutorial")
            this.gameObject.SetActive(set);
    }
}
