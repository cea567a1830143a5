/*
 * Button handler that loads a scene by build index, 2 by default.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
public class GoToMenuButton : MonoBehaviour
{
    [SerializeField] int sceneToGo = 2;
    public void GoToMenu()
    {
        SceneManager.LoadScene(sceneToGo);
    }
}
