using System;

namespace Attributes
{
    /// <summary>
    /// An integer kept between a minimum and a maximum.
    /// </summary>
    public class IntStats
    {
        private readonly int min;
        private readonly int max;
        private int value;

        public IntStats(int value, int min, int max)
        {
            this.min = min;
            this.max = max;
            Value = value;
        }

        public int Value
        {
            get => value;
            set => this.value = Math.Clamp(value, min, max);
        }
    }
}
