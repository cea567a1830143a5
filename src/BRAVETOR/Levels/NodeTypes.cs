namespace BRAVETOR.Levels
{
    /// <summary>
    /// Main node type, used for setting sprites and ways to load the scene
    /// </summary>
    public enum NodeTypes
    {
        /// <summary>
        /// None is last (7), not the default. default(NodeTypes) is Combat.
        /// </summary>
        Combat,
        Elite,
        Shop,
        Boss,
        Mystery,
        Treasure,
        EventNode,
        None
    }
}
