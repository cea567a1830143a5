/*
 * Holds a hero's identity, art, level progress and three item slots. AddXP adds tokens until
 * tokensToLevel is reached, raising Level up to maxLevel and then LoopLevel, whose cap grows by
 * two per map loop outside duel mode. Level and item changes raise local events and notify the
 * achievement manager; level changes also notify the shop and quest systems. Item methods pass
 * items to BagData after calling EquipItem(entityController, true) on them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Sirenix.OdinInspector;

public class HeroDataRework : MonoBehaviour, ItemOwner
{
    public string ID;
    public string Name;
    public Texture Icon;
    public string SpriteOverrideID;
    public string PetSpriteID;
    public bool Petable;

    public Health HeroPrefab;
    public Health ShadowHeroPrefab;
    public EntityController DuelPrefab;

    public ZoneId Zone;

    public List<SynergyData> HeroSynergies;

    public Dictionary<string, float> EndLevelStats;
    [SerializeField]
    private int level;
    public int LoopLevel;

    public System.Action<int> OnLevelChange;
    public System.Action<int> OnLoopLevelChange;

    public System.Action OnPet;

    public int Tokens;
    /// <summary>
    /// This is the number of tokens needed per level. The constructor fixes it at 5, and it is used
    /// for both normal and loop levels.
    /// </summary>
    private int tokensToLevel;

    [SerializeField]
    private List<ItemData> Items;
    public System.Action<ItemData, ItemData> OnItemChange;

    public CyclopsItemUpgrade cyclopsItemUpgrade;

    [TextArea(1,20)]
    public string TooltipText;
    [TextArea(1, 20)]
    public string TooltipTextExtended;
    [TextArea(1, 5)]
    public string FlavorText;

    private int maxLevel;

    private EntityController entityController;
    private SkinController skinController;

    private void Awake()
    {
        entityController = GetComponent<EntityController>();
    }

    /// <summary>
    /// Field defaults are set here: level 1, three empty item slots and a normal level cap of 3.
    /// </summary>
    public HeroDataRework()
    {
        level = 1;
        tokensToLevel = 5;
        // GetSwapSlot and RoutineSwapItem rely on there being three slots, using index 2 as the
        // last one.
        Items = new List<ItemData> { null, null, null };
        maxLevel = 3;
    }

    public int Level
    {
        get => level;

        // Setting Level fires every event even when the value is unchanged; SetLevelLoad writes
        // the field directly, so loading raises none of them.
        set
        {
            int oldLevel = level;
            level = value;

            OnLevelChange?.Invoke(level);
            ShopHero.OnSameEnergyRefres?.Invoke();

			AchievementManager.OnHeroUpdate?.Invoke(this);
			QuestManager.OnUpgrade?.Invoke(new QuestUpgradePayload { LevelOld = oldLevel, LevelNew = value });
        }
    }
    
    public int TokensForNextLevel => tokensToLevel;

    /// <summary>
    /// AvanceNextLevel uses this as the number of AddXP calls needed to gain one level.
    /// </summary>
    public int TokensMissingForNextLevel => tokensToLevel - Tokens;

    public Sprite Sprite
    {
        get
        {
            // An override sprite is skipped while SkinData.IsAprilFools is set, and the default
            // skin sprite is returned instead.
            if(SpriteOverrideID != "" && !SkinData.IsAprilFools)
                return SkinController.GetSprite(SpriteOverrideID);

            return SkinController.GetSprite();
        }
    }

    public Sprite PetSprite
    {
        get
        {
            // Without a PetSpriteID there is no pet sprite at all, even when IsAprilFools is set.
            if (PetSpriteID != "")
            {
                if (!SkinData.IsAprilFools)
                    return SkinController.GetSprite(PetSpriteID);

                return SkinController.GetSprite();
            }
                
            return null;
        }
    }

    public SkinController SkinController
    {
        get
        {
            // The controller is looked up on first use and cached.
            if(skinController == null)
                skinController = GetComponent<SkinController>();

            return skinController;
        }
    }

    public bool AddXP()
    {
        // At the normal cap, tokens feed loop levels instead.
        if (Level == maxLevel)
            return AddLoopXP();

        // Example: with Tokens at 4, one call makes it 5, which reaches tokensToLevel, so Tokens
        // drops to 0 and Level rises by one through the setter.
        Tokens++;
        if(Tokens >= tokensToLevel)
        {
            Tokens -= tokensToLevel;
            Level++;
        }
        return true;
    }

    private bool AddLoopXP()
    {
        // Tokens are refused once the total level reaches the total cap, except in creative mode;
        // returning false tells the caller nothing was added.
        if (IsMaxLevel() && !IsCreativeModeAux.IsCreativeMode) return false;

        Tokens++;
        if (Tokens >= tokensToLevel)
        {
            Tokens -= tokensToLevel;
            LoopLevel++;
            OnLoopLevelChange?.Invoke(LoopLevel);
        }
        return true;
    }

    public void SetMaxLoopLevel()
    {
        if (DuelProgressManager.IsGameModeDuel) return;
        // Raises LoopLevel to twice currentLoop, firing OnLoopLevelChange at each step. For
        // example, LoopLevel 1 with currentLoop 2 fires for 2, 3 and 4; if LoopLevel is already at
        // or above the target, nothing happens.
        for(int i = LoopLevel; i < MapGlobalInfo.currentLoop * 2; i++)
        {
            LoopLevel++;
            OnLoopLevelChange?.Invoke(LoopLevel);
        }
    }

    public int GetTotalLevel() => Level + (DuelProgressManager.IsGameModeDuel ? 0 : LoopLevel);

    /// <summary>
    /// Outside duels, each map loop adds two allowed levels: maxLevel 3 with currentLoop 2 gives 7.
    /// </summary>
    public int GetTotalMaxLevel() => maxLevel + (DuelProgressManager.IsGameModeDuel ? 0 : MapGlobalInfo.currentLoop * 2);

    public bool IsMaxLevel() => GetTotalLevel() >= GetTotalMaxLevel();

    #region Item

    public List<ItemData> GetItems()
    {
        return Items;
    }

    public ItemData GetItemInIndex(int _index)
    {
        return Items[_index];
    }

    public void SetItemInIndex(ItemData itemData, int _index)
    {
        ItemData oldItem = Items[_index];
        Items[_index] = itemData;

        OnItemChange?.Invoke(itemData, oldItem);

        AchievementManager.OnHeroUpdate?.Invoke(this);

    }

    public bool AddItem(ItemData itemData)
    {
        int firstEmptySlot = Items.FindIndex(x => x == null);
        // Slot 0 can be filled at any level, but later slots need level 2 or more. A full list, or
        // a level-1 hero whose slot 0 is taken, returns false.
        if (firstEmptySlot < 0 || (firstEmptySlot > 0 && level < 2)) return false;

        Items[firstEmptySlot] = itemData;
        OnItemChange?.Invoke(itemData, null);
        AchievementManager.OnHeroUpdate?.Invoke(this);
        return true;
    }

    public int GetSwapSlot()
    {
        // Level-1 heroes always swap slot 0; otherwise the first empty slot is used, or slot 2
        // when all slots are full.
        if (level < 2) return 0;
        int firstEmptySlot = Items.FindIndex(x => x == null);
        return firstEmptySlot != -1 ? firstEmptySlot : 2;
    }

    public void SendLastItemToBag(int index)
    {
        List<ItemData> itemToBag = new List<ItemData>();

        // The slot must hold an item, since EquipItem is called on it.
        Items[index].EquipItem(entityController, true);
        itemToBag.Add(Items[index]);
        BagData.Instance.SendItemsToBag(itemToBag);

        AchievementManager.OnHeroUpdate?.Invoke(this);
    }
    /// <summary>
    /// Waits for the end of the frame, sends the item in slot 0 (level 1 or lower) or slot 2 to the
    /// bag, waits again, then puts itemData into that slot.
    /// </summary>
    IEnumerator RoutineSwapItem( ItemData itemData )
    {
        int indexItem = 0;
        yield return new WaitForEndOfFrame();

        Debug.Log("FULL ITENS");
        indexItem = level <= 1 ? 0 : 2;

        List<ItemData> itemToBag = new List<ItemData>();
        itemToBag.Add(Items[indexItem]);
        BagData.Instance.SendItemsToBag(itemToBag);

        yield return new WaitForEndOfFrame();


        Items[indexItem] = itemData;
        OnItemChange?.Invoke(itemData, null);

        AchievementManager.OnHeroUpdate?.Invoke(this);
    }

    public void RemoveItem(ItemData itemData)
    {
        // Only the first slot equal to itemData is cleared; an item that is not held is ignored.
        int indexValue = Items.FindIndex(x => x == itemData);
        if (indexValue < 0) return;
        itemData.EquipItem(entityController, true);
        Items[indexValue] = null;
        OnItemChange?.Invoke(null, itemData);

        AchievementManager.OnHeroUpdate?.Invoke(this);
    }

    /// <summary>
    /// The slots are not cleared here and the whole list, including null slots, is passed to
    /// BagData; ClearItems separately replaces it with three empty slots.
    /// </summary>
    public void SendItemsToBag()
    {
        foreach (ItemData itemData in Items)
        {
            if (itemData == null) continue;
            itemData.EquipItem(entityController, true);
            OnItemChange?.Invoke(null, itemData);
        }

        BagData.Instance.SendItemsToBag(Items);
    }

    public void ClearItems() => Items = new List<ItemData>() { null, null, null };
    #endregion

    /// <summary>
    /// Sets the fields without going through the Level setter, so no level, quest or achievement
    /// notifications fire.
    /// </summary>
    public void SetLevelLoad(SaveHeroData savedData)
    {
        level = savedData.Level;
        LoopLevel = savedData.LoopLevel;
        Tokens = savedData.Tokens;
    }

    public Sprite GetSprite(int pos, int level)
    {
        string spriteOverride = "";

        // HeroSpriteOverride is optional. Without it, with an empty result, or while IsAprilFools
        // is set, this falls back to Sprite, which can still apply SpriteOverrideID.
        if (TryGetComponent(out HeroSpriteOverride heroSprite))
            spriteOverride = heroSprite.GetSprite(pos, level);

        if (spriteOverride != "" && !SkinData.IsAprilFools)
            return SkinController.GetSprite(spriteOverride);

        return Sprite;
    }

    public void AvanceNextLevel()
    {
        if (IsMaxLevel() && !IsCreativeModeAux.IsCreativeMode) 
            return;

        // AddXP is called once per missing token, giving exactly one level-up. For example, from
        // Tokens 2 of 5, three calls leave Tokens at 0 and Level one higher; at the normal cap the
        // same count goes into loop levels.
        int tokendsMissingForNexLevel = TokensMissingForNextLevel;
        for(int i =0; i < tokendsMissingForNexLevel; i++)
        {
            AddXP();
        }
    }
}
