// Stand-in for Unity's UnityEngine.KeyCode: the keys the game reads (values as Unity's).
namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0,
        Space = 32,
        C = 99
    }
}
