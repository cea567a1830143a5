/*
 * Opens the serialized url with Application.OpenURL whenever the Button on this object is clicked.
 */
using UnityEngine;
using UnityEngine.UI;

namespace BRAVETOR.Utilities
{
    public class HyperlinkButton : MonoBehaviour
    {
        [SerializeField] private string url = "";

        private void Awake()
        {
            GetComponent<Button>().onClick.AddListener(() => { Application.OpenURL(url); });
        }
    }
}
