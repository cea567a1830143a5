/*
 * Keeps one persistent root of manager objects across scenes and turns on all its direct children
 * once it is kept.
 */
using UnityEngine;

public class CoreManagers : MonoBehaviour
{
    static CoreManagers Instance;
    public void Awake()
    {
        if(Instance && Instance != this)
        {
            // A duplicate root is destroyed along with its whole hierarchy, so its children never
            // activate.
            Destroy(gameObject);
        } else
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
            foreach(Transform child in transform)
            {
                child.gameObject.SetActive(true);
            }
        }
        
    }
}
