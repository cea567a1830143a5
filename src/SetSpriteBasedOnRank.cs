/*
 * On each enable, sets the banner to the rank sprite that SafeIndex picks for the player's rank
 * bracket number.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SetSpriteBasedOnRank : MonoBehaviour
{
    [SerializeField] private Image                      banner;
    [SerializeField] private List<Sprite>      rankBannersRef = new List<Sprite>();
    private void OnEnable()
    {
        banner.sprite = rankBannersRef.SafeIndex(DuelRankManager.GetRankBracketNumber());
    }
}
