/*
 * Only holds a serialized TextMeshPro text reference for debug output.
 */
using TMPro;
using UnityEngine;

public class LoginDebug : MonoBehaviour
{
    [SerializeField]
    private TMP_Text debugText;
}
