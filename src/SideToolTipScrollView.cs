/*
 * Enabling an instance deactivates the game object of the one previously registered in the static
 * slot, then registers itself, so enabled instances displace each other.
 */
using UnityEngine;
using UnityEngine.UI;

public class SideToolTipScrollView : MonoBehaviour
{
    public static SideToolTipScrollView active;
    public ScrollRect myScroll;

    private void Awake()
    {
        myScroll = GetComponent<ScrollRect>();
    }

    private void OnEnable()
    {
        if (active == null)
        {
            active = this;
        }
        else if (active != this)
        {
            active.gameObject.SetActive(false);
            active = this;
        }

    }

}
