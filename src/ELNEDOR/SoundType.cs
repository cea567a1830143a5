namespace ELNEDOR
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
        Transition//12
    }
}
