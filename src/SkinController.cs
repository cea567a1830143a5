/*
 * Holds which skin a hero entity uses and resolves it through SkinManager.GetHeroSkin. The first
 * GetSkinData call, made in Awake, finds the EntityController, works out IsShadow from its teams,
 * copies the owner's SkinIndexOverride and subscribes to OnChangeTeam so this repeats on team
 * changes. ChangeSkinOverride and ChangeExtraID raise OnSkinChange, while LoadSkinData sets the
 * index without raising it. GetSprite returns the extra sprite when ExtraID is set and the hero
 * sprite otherwise.
 */
using System;
using UnityEngine;

// This script allows replace skins implemented to Hero BaseController
public class SkinController : MonoBehaviour
{
    public event Action OnSkinChange;

    public bool IsShadow;
    public string HeroSkinID = "";
    public string ExtraID = "";
    public int SkinIndexOverride = -1;
    //We don't really needed after init
    private EntityController entityController;

    private void Awake()
    {
        GetSkinData();
    }

    public void ChangeSkinOverride(int newValue)
    {
        SkinIndexOverride = newValue;
        OnSkinChange?.Invoke();
    }

    public void ChangeExtraID(string extraID)
    {
        ExtraID = extraID;
        OnSkinChange?.Invoke();
    }

    private void OnEntityUpdate()
    {
        OnEntityUpdate(entityController.OriginalTeam, true);
    }

    private void OnEntityUpdate(int newTeam, bool originalOverride)
    {
        if (originalOverride)
        {
            SetIsShadow();
        }

        var ownerEntityController = entityController.GetOwner();

        // An owned entity takes its owner's SkinIndexOverride, but only when the owner also has a
        // SkinController.
        if (ownerEntityController != null && ownerEntityController.TryGetComponent<SkinController>(out var skinController))
        {
            SkinIndexOverride = skinController.SkinIndexOverride;
        }
    }

    public SkinData GetSkinData()
    {
        // For a destroyed Unity object, this == null is true through Unity's overloaded equality,
        // so the IDs are logged and null is returned.
        if (this == null)
        {
            print(HeroSkinID);
            print(ExtraID);
            print(SkinIndexOverride);
            return null;
        }
        // The null check makes the lookup and the OnChangeTeam subscription happen only once.
        if (entityController == null)
        {
            entityController = GetComponent<EntityController>();
            OnEntityUpdate();
            entityController.OnChangeTeam += OnEntityUpdate;
        }
        return SkinManager.GetHeroSkin(this);
    }

    private void SetIsShadow()
    {
        // For example, OriginalTeam -1 with Team 1 is not shadow, and OriginalTeam 2 is shadow.
        IsShadow = entityController.OriginalTeam == -1
            ? entityController.Team != 1  //When player set on Player Idle MiniGame
            : entityController.OriginalTeam != 1; //Normal one
    }

    public Sprite GetSprite()
    {
        var skinData = GetSkinData();
        if (skinData == null)
        {
            return null;
        }

        return skinData.SmartGetSkin(this);
    }

    public Sprite GetSprite(string extraOverride)
    {
        // Unlike GetSprite(), this overload does not check the skin data for null.
        return GetSkinData().GetExtraSkin(extraOverride, IsShadow);
    }

    public void LoadSkinData(int newIndex)
    {
        SkinIndexOverride = newIndex;
    }
}
