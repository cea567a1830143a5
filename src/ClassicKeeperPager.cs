using UnityEngine;
using UnityEngine.EventSystems;

/// Turns the shop one card either way on a left or right navigation move,
/// through `ShopkeeperController.Next/Previous`.
public class ClassicKeeperPager : MonoBehaviour, IMoveHandler
{
    public void OnMove(AxisEventData eventData)
    {
        // Without a shop controller the move does nothing.
        if (!ShopkeeperController.Instance)
        {
            return;
        }

        // Up and down moves are ignored here.
        if (eventData.moveDir == MoveDirection.Right)
        {
            ShopkeeperController.Instance.Next();
        }
        else if (eventData.moveDir == MoveDirection.Left)
        {
            ShopkeeperController.Instance.Previous();
        }
    }
}
