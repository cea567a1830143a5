// Stand-in for Feel's MMF_Player (MoreMountains.Feedbacks): its feedbacks are visual and audio only, so playing them does nothing here.
using UnityEngine;

namespace MoreMountains.Feedbacks
{
    public class MMF_Player : MonoBehaviour
    {
        public void PlayFeedbacks()
        {
        }
    }
}
