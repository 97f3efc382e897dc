// Stand-in for UnityEngine.LayerMask: Unity's built-in layer names, and new names given the next free user layer.
using System;

namespace UnityEngine
{
    public struct LayerMask
    {
        static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null,
            null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null,
            null, null, null, null, null, null, null, null };

        public int value { get; set; }

        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int mask) => new LayerMask { value = mask };

        // Unity's built-in layers; any other name gets the next free user layer (8..31) on first use.
        public static int NameToLayer(string layerName)
        {
            int index = Array.IndexOf(names, layerName);
            if (index >= 0 || string.IsNullOrEmpty(layerName)) return index;
            for (int i = 8; i < 32; i++)
                if (names[i] == null)
                {
                    names[i] = layerName;
                    return i;
                }
            return -1;
        }

        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (string n in layerNames)
            {
                int layer = NameToLayer(n);
                if (layer >= 0) mask |= 1 << layer;
            }
            return mask;
        }
    }
}
