/*
 * Tints the Image on this GameObject with the serialized colorLocked whenever SetLocked is called.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChangeColorLocked : MonoBehaviour
{
    [SerializeField] Color colorLocked;
    Image image;

    private void Awake()
    {
        image = GetComponent<Image>();
    }

    public void SetLocked()
    {
        image.color = colorLocked;
    }
}
