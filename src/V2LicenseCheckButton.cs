/*
 * The component only stores an inspector flag, paywallActive, which defaults to true.
 */
using UI;
using UnityEngine;
using UnityEngine.UI;

public class v2LicenseCheckButton : MonoBehaviour
{
    [SerializeField] bool paywallActive = true;
}
