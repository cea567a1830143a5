/*
 * Opens a serialized web address in the system's default browser whenever OpenUrl is invoked.
 */
using UnityEngine;

public class URLOpener : MonoBehaviour
{
    [SerializeField] private string url = "https://store.steampowered.com/app/0000000/Just_King/";

    public void OpenUrl()
    {
        Application.OpenURL(url);
    }
}
