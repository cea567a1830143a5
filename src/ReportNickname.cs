/*
 * Sends the enemy-name report through DuelServerComs at most once per component; later presses are
 * ignored.
 */
using UnityEngine;

public class ReportNickname : MonoBehaviour
{
    private bool pressed;
    public void ReportNick()
    {
        if (pressed)
            return;
        
        pressed = true;
        DuelServerComs.Instance.ReportEnemyName();
    }
}
