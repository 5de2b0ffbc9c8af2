using System;
using System.Collections.Generic;

namespace iSMP3Configurator.Model
{
    /// <summary>
    /// Compares with the given comparison
    /// </summary>
    public class Comparer<T> : IComparer<T>
    {
        private readonly Comparison<T> comparison;

        public Comparer(Comparison<T> comparison)
        {
            this.comparison = comparison;
        }

        public int Compare(T x, T y)
        {
            return comparison(x, y);
        }
    }

    /// <summary>
    /// Compares in the reverse order of the given comparison
    /// </summary>
    public class ReverseComparer<T> : Comparer<T>
    {
        public ReverseComparer(Comparison<T> comparison)
            : base((x, y) => comparison(y, x))
        {
        }
    }
}
