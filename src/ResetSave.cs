/*
 * Exposes public Reset and UnlockAll methods, both with empty bodies.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class ResetSave : MonoBehaviour
{
    public void Reset()
    {
    }

    public void UnlockAll()
    {
    }

}
