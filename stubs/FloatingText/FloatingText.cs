// Stand-in for the FM floating-text asset (FM.FloatingText): spawned texts rise at their speed until their lifetime ends; nothing is drawn.
using System.Collections.Generic;
using UnityEngine;

namespace FM.FloatingText
{
    public class FloatingTextInfo
    {
        public string Text;
        public Vector3 Position;
        public Color Color = Color.white;
        public float Size = 1f;
        public float Speed = 1f;
        public float Lifetime = 1f;
    }

    public class FMFloatingTextSpawner : MonoBehaviour
    {
        private static FMFloatingTextSpawner instance;
        private readonly List<FloatingTextInfo> active = new List<FloatingTextInfo>();

        // The scene's spawner, or one made on first use.
        public static FMFloatingTextSpawner Instance => instance ? instance : instance = new GameObject("FMFloatingTextSpawner").AddComponent<FMFloatingTextSpawner>();

        // Not part of the asset: the texts on screen now.
        public IReadOnlyList<FloatingTextInfo> ActiveTexts => active;

        private void Awake()
        {
            if (!instance) instance = this;
        }

        public void Spawn(FloatingTextInfo info, bool isDamageNumber = false)
        {
            active.Add(new FloatingTextInfo
            {
                Text = info.Text,
                Position = info.Position,
                Color = info.Color,
                Size = info.Size,
                Speed = info.Speed,
                Lifetime = info.Lifetime
            });
        }

        private void Update()
        {
            for (int i = active.Count - 1; i >= 0; i--)
            {
                FloatingTextInfo text = active[i];
                text.Lifetime -= Time.deltaTime;
                if (text.Lifetime <= 0f) active.RemoveAt(i);
                else text.Position += Vector3.up * (text.Speed * Time.deltaTime);
            }
        }
    }
}
