/// <summary>
/// Members take implicit values in declaration order (WinNode01 is 0, Inception is 6, Cleric1 is 8,
/// Item155 is 96). Inserting or removing a member shifts every later value, so stored or mapped
/// numbers stop matching. Add new codes only at the end.
/// </summary>
public enum AchievementCodes
{
    WinNode01, //0
    OnlyClericRun, //1
    LoseNode01, //2
    Imp1, //Pet Ramming Speed //3
    WinEliteNode, //4

    Level3Hero, //5
    Inception, //Complete Loop 1
    NoDamage, //7
    Cleric1, //Win Node with just one cleric
    Captain1, //9

    Captain2, //10
    Item27, //Betilla's Pill
    Item28, //Burnt Scarf
    Item29, //Bad Encore
    Item30, //Slippery Shoes //14

    Item31, //Work Meeting
    Item38, //Rain Stick
    Item40, //Gargoyle Head
    Item41, //Repairing Kit
    Item42, //Neon Sign //19

    Item43, //Veil of Sorrow
    Item44, //The Seed
    PetTheDoggo, //22
    KillsWithKing, //23 - 100 Kills with the king
    Item47, //Justice //24

    Item48, //Gold Mask
    Item49, //Magic Wand
    Item50, //Golden Harpy Brooch
    Item51, //Dark Locket
    Item52, //Melting Popsicle //29

    Item53, //Unicorn Horn
    Item54, //Untiured cookie
    Hammer, //32 Complete lp3
    Necronomicrown, //33 Complete lp3
    FrostWitch, //34 Complete lp3

    Viking, //35 Complete lp3
    DeepCultist, //36 Complete lp3
    Sharkmancer, //37 Complete lp3
    AllFrenzy,
    AllHeavenly,
    AllShadybusiness, //40

    AllStrategist,
    AllHothands,
    AllProtagonist,
    AllCold,
    AllDeep, //45

    Boss1,
    Boss2,
    Boss3,
    FeedTheMaw,
    Item68, //50

    Item69,
    Item70,
    Item71,
    Item72,
    Item73, //55

    Item74,
    Item75,
    Item76,
    Huntress,
    Druid, //60

    AllWoodlander, //61
    Oni,
    Ronin,
    AllYokai,
    Boss4, //65

    Item88,
    Item89,
    Item90,
    NoDamageDelt,
    RetromationItem, //70

    Item97,
    PlagueDocPotions,
    Item107,
    Item108,
    Item109, //75

    KillTheShadowKingWithKing,
    Item110,
    Item111,
    Item112,
    Item113, //80

    Sharknado,
    Item114,
    FatherOfKaiju,
    Medusa,
    Cyclops, //85

    AllMythic,//86
    Boss5,//87

    MaxAres, //88
    MaxZeus,

    Item137, //90
    Item138,
    Item139,
    Item140,
    MaxNoone, //94

    ForgottenPrayers, //95
    Item155, //Fish Sticks
}
