/*
 * Shared, ready-made comparer instances for Guid and Vector2 keys.
 */
using UnityEngine;

namespace ALNOMEX
{
    public static class DefaultComparers
    {
        public static EqualityComparers.EqualityComparer_Guid ComparerGuid     = new EqualityComparers.EqualityComparer_Guid();
        public static EqualityComparers.EqualityComparer_Vector2 ComparerVector2 = new EqualityComparers.EqualityComparer_Vector2();
    }
}
