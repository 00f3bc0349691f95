using System;
using System.Collections.Generic;

namespace Quest.PowerGUI.Engine.Shared
{
    /// <summary>
    /// Compares with a function.
    /// </summary>
    public class LambdaEqualityComparer<T> : IEqualityComparer<T>
    {
        private readonly Func<T, T, bool> _equals;

        public LambdaEqualityComparer(Func<T, T, bool> equals)
        {
            _equals = equals;
        }

        public bool Equals(T x, T y)
        {
            return _equals(x, y);
        }

        /// <summary>Gets the same hash code for every object, as the function tells nothing of hashes.</summary>
        public int GetHashCode(T obj)
        {
            return 0;
        }
    }
}
