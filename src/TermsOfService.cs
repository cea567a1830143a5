/*
 * Holds the terms form for the current scene: Instance is set on Awake and cleared on destroy.
 * OpenSignForm returns false when no instance exists; otherwise it shows the form and returns
 * true. SetSigned stores the answer on DuelServerComs.
 */
using UnityEngine;

public class TermsOfService : MonoBehaviour
{
    [SerializeField] private GameObject signForm;

    public static TermsOfService Instance;

    private void Awake()
    {
        Instance = this;
    }

    private void OnDestroy()
    {
        Instance = null;
    }

    public void SetSigned(bool signed)
    {
        DuelServerComs.TermSigned = signed;
        print("Signed Terms");
    }

    public static bool OpenSignForm()
    {
        if (Instance == null)
            return false;

        Instance.signForm.SetActive(true);

        return true;
    }
}
