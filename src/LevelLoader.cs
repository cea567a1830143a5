using System.Collections;
using Chronos;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Persistent singleton that plays the curtain animation around scene loads; the duplicate copy
/// removes only its component, not its GameObject.
/// </summary>
public class LevelLoader : MonoBehaviour
{
    public float transitionTime = 0.1f;

    public Animator transition;

    public bool isTransitioning = false;

    public static LevelLoader Instance;

    #region Awake
    void Awake()
    {
        //garantir singleton
        if (Instance && Instance != this)
        {
            Destroy(this);
        }
        else
        {
            Instance = this;
            DontDestroyOnLoad(Instance);
        }
    }
    #endregion
    #region Start
    private void Start()
    {
        SceneManager.activeSceneChanged += ChangedActiveScene; //se inscrever no gerenciador de sceneloading, para poder chamar o método ChangedActiveScene()
    }
    #endregion

    #region GoToScene and LoadLevel
    public void GoToScene(string _scene)
    {
        TooltipManager.Instance?.End();
        StartCoroutine(LoadLevel(ClassicTooltips.RouteScene(_scene)));
    }


    /// <summary>
    /// Sets isTransitioning before the wait so callers can see a load is pending; it is cleared
    /// only when the active scene actually changes.
    /// </summary>
    IEnumerator LoadLevel(string _scene) //load de uma cena durante o jogo
    {
        isTransitioning = true;

        // Clears a leftover ContinueTransition trigger so the curtain does not reopen at once from
        // a previous transition.
        transition.ResetTrigger("ContinueTransition");
        transition.SetTrigger("Start"); //avisar o animator para tocar o efeito de transição

        // Realtime wait, so the delay still passes when the time scale is zero, for example while
        // paused.
        yield return new WaitForSecondsRealtime(transitionTime);
        SceneManager.LoadScene(_scene);

    }
    #endregion
    #region Active Scene Change

    /// <summary>
    /// Troca da Cena ativa
    /// </summary>
    private void ChangedActiveScene(Scene a, Scene b)
    {
        //começar a transição para a nova cena
        TimeManager.ResetTimeScale();

        // Runs after every active scene change, including loads not started here, and reopens the
        // curtain.
        transition.SetTrigger("ContinueTransition");

        isTransitioning = false;

    }
    #endregion

    public void BlinkCurtains(float blinkTime)
    {
        StartCoroutine(BlinkCurtainsAux(blinkTime));
    }

    IEnumerator BlinkCurtainsAux(float blinkTime)
    {

        // Closes and reopens the curtain without loading a scene; the wait uses realtime, so it is
        // not affected by the time scale.
        transition.ResetTrigger("ContinueTransition");
        transition.SetTrigger("Start"); //avisar o animator para tocar o efeito de transição
        yield return new WaitForSecondsRealtime(blinkTime);
        transition.SetTrigger("ContinueTransition");

    }
}
