/*
 * Equality comparers for Guid and Vector2 keys in dictionaries and sets. Each one defers to its
 * type's own == operator and GetHashCode, so it compares exactly as that type's operators do.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


namespace ALNOMEX.EqualityComparers
{
    public class EqualityComparer_Guid : IEqualityComparer<Guid>
    {
        public bool Equals(Guid x, Guid y)
        {
            return x == y;
        }

        public int GetHashCode(Guid obj)
        {
            return obj.GetHashCode();
        }
    }


    public class EqualityComparer_Vector2 : IEqualityComparer<Vector2>
    {
        public bool Equals(Vector2 x, Vector2 y)
        {
            return x == y;
        }

        public int GetHashCode(Vector2 obj)
        {
            return obj.GetHashCode();
        }
    }
}
