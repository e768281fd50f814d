using System;
using UnityEngine;
using System.Diagnostics; 

namespace ALNOMEX
{
    public static class AqDebug {
        [Conditional("UNITY_EDITOR")]
        public static void SetDirtyEd(UnityEngine.Object obj)
        {
            #if UNITY_EDITOR
            UnityEditor.EditorUtility.SetDirty(obj);
            #endif
        }

    }
}
