// Stand-in for Unity's UnityEngine.Cursor (with CursorLockMode, CursorMode): kept state; not Unity API: the texture and hotspot getters.
namespace UnityEngine
{
    public enum CursorLockMode
    {
        None,
        Locked,
        Confined
    }

    public enum CursorMode
    {
        Auto,
        ForceSoftware
    }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
        public static CursorLockMode lockState { get; set; }
        public static Texture2D texture { get; private set; }
        public static Vector2 hotspot { get; private set; }

        internal static void Reset()
        {
            visible = true;
            lockState = CursorLockMode.None;
            SetCursor(null, Vector2.zero, CursorMode.Auto);
        }

        /// <summary>
        /// cursorMode is ignored here; Unity uses it to choose hardware or software cursor drawing.
        /// </summary>
        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode)
        {
            Cursor.texture = texture;
            Cursor.hotspot = hotspot;
        }
    }
}
