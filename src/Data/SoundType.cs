namespace Data
{
    /// <summary>
    /// All sound types that the sounds in the game fill
    /// </summary>
    public enum SoundType
    {
        /// <summary>
        /// Unknown type, useful for special cases
        /// </summary>
        Null,//0

        /// <summary>
        /// Spawn sounds
        /// </summary>
        Spawn,//1

        /// <summary>
        /// Sounds to show where a unit will spawn
        /// in the battle
        /// </summary>
        SpawnMark,//2

        /// <summary>
        /// Buff sounds, positive effects, dmg up!
        /// </summary>
        Boost,//3

        /// <summary>
        /// Break sounds, T.T
        /// </summary>
        Break,//4

        /// <summary>
        /// Death sounds, F
        /// </summary>
        Death,//5

        /// <summary>
        /// Hit sounds, uh ha ha
        /// </summary>
        Hit,//6

        /// <summary>
        /// Launch sounds, umm basicaly
        /// a skill hit without a code...
        /// typically knock backs etc
        /// </summary>
        Launch,//7

        /// <summary>
        /// Shoot sounds, pou pou pou pou
        /// </summary>
        Shoot,//8

        /// <summary>
        /// Wall hit sounds, bum boom!
        /// </summary>
        WallHit,//9

        /// <summary>
        /// Pop sounds, basic skill shoot sound
        /// </summary>
        Pop,//10

        /// <summary>
        /// Victory sounds, yeeey!!! you win!
        /// </summary>
        Victory,//11

        /// <summary>
        /// Sounds for transitions... umm... i guess...
        /// </summary>
        Transition,//12

        // Menu and shop sounds, played through AudioMenuOpener.Play
        BUTTON_02,
        BUTTON_04,
        BUTTON_05,
        BUY_1,
        ButtonHover,
        ButtonPress,
        Button_Click,
        CLICK_LOCK,
        CLICK_SELECT,
        CLICK_SWAP,
        Closed,
        Denied,
        Deny,
        Devour,
        DragItemToInventoryFromParty,
        ERROR_03,
        Error,
        GRAB,
        Grab,
        HOVER,
        HamburgerOpen,
        HeroSlotGiven,
        HexEnter,
        Hover,
        HoverOption,
        HoverSound,
        Lock,
        MENU,
        MENU_BACK,
        MENU_HOVER,
        MENU_SELECT,
        MOUSE_HOVER,
        MOVEMENT_SELECTOR,
        NAVIGATE_MENU,
        NOTPROCEED,
        NegativeClick,
        Open,
        PAIN,
        SELECT,
        SFX_MenuError,
        SWAP_ALTERNATIVE,
        Select,
        Selected,
        SfxHover,
        ShopTransactionSuccess,
        TOOLTIP_OPEN,
        TooltipShow,
        Toss,
        UI_ClickBlocked,
        UI_HEAVY_BUTTON,
        UI_Hover,
        UI_HoverObject,
        UI_NAV,
        UI_Tick,
        UiConfirm,
        Unlock,
        WOODEN_DISABLED,
        WOODEN_PRESS,
        Wax,
        WrongAction,
        buttonUI,
        equip_etched,
        error,
        sellCreature,
        toggle_etched
    }
}
