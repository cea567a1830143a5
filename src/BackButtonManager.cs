/*
 * Keeps a static stack of close buttons that a back action works through from the newest end.
 * BackButtonHandler components add and remove their buttons. The stack is cleared two seconds
 * after Start, on each scene load and when WickedSaveManager finishes loading.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class BackButtonManager : MonoBehaviour
{
    public static List<Button> backStack = new();
    public static bool Locked = false;
    public static BackButtonManager Instance;

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }
    }
    IEnumerator Start()
    {
        yield return new WaitForSeconds(2);
        backStack.Clear();
    }
    void OnEnable()
    {
        SceneManager.sceneLoaded += OnSceneLoaded;
        WickedSaveManager.OnLoadEnd += OnLoaded;
    }

    void OnDisable()
    {
        SceneManager.sceneLoaded -= OnSceneLoaded;
        WickedSaveManager.OnLoadEnd -= OnLoaded;
    }

    private void OnLoaded()
    {
        backStack.Clear();
    }

    private void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        backStack.Clear();
    }

    public void Register(Button closeButton)
    {
        // Duplicates are ignored, so a button that is enabled again before it was removed keeps
        // its original place in the stack.
        if (backStack.Contains(closeButton))
        {
            return;
        }
        backStack.Add(closeButton);
    }

    public void Unregister(Button closeButton)
    {
        backStack.Remove(closeButton);
    }

    public bool InvokeLast()
    {
        // In the Tutorial game mode, the Locked flag blocks all back actions.
        if (WickedSaveManager.CurrentGameMode == "Tutorial" && Locked) return false;
        while (backStack.Count > 0)
        {
            // Entries taken here are not put back, whether they are clicked or skipped as null,
            // inactive or non-interactable.
            Button last = WickedExtensions.Pop(backStack);
            if (last != null && last.gameObject.activeInHierarchy && last.interactable)
            {
                last.onClick.Invoke();
                Debug.Log("CALL BACK BUTTON" + last.gameObject.name);
                return true;
            }
        }
        return false;
    }

    public void InvokeAll()
    {
        // Keeps clicking until InvokeLast finds no usable button or is blocked.
        while (InvokeLast()) { }
    }

    public bool HasMembers()
    {
        return backStack.Any(btn => btn != null && btn.gameObject.activeInHierarchy && btn.interactable);
    }
}
