/*
 * In the "JKJK" game mode, sets its GameObject active or inactive to match set; otherwise it
 * leaves the object unchanged.
 */
using UnityEngine;

public class JKJKSetActive : MonoBehaviour
{
    [SerializeField]
    private bool set;

    private void Awake()
    {
        if (WickedSaveManager.CurrentGameMode == "JKJK")
            gameObject.SetActive(set);
    }
}
