// Stand-in for UnityEngine.LayerMask (Unity engine): layer names to layer numbers. The engine's
// built-in layers keep their numbers; the project's own layer list (its settings asset) is not
// here, so each other name takes the next free user layer (8..31) the first time it is asked for
// and keeps it for the run; -1 once all 32 are taken.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct LayerMask
    {
        private static readonly Dictionary<string, int> s_layers = new Dictionary<string, int>
        {
            { "Default", 0 },
            { "TransparentFX", 1 },
            { "Ignore Raycast", 2 },
            { "Water", 4 },
            { "UI", 5 },
        };

        private static int s_nextUserLayer = 8;

        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName))
            {
                return -1;
            }
            int layer;
            if (s_layers.TryGetValue(layerName, out layer))
            {
                return layer;
            }
            if (s_nextUserLayer > 31)
            {
                return -1;
            }
            layer = s_nextUserLayer++;
            s_layers.Add(layerName, layer);
            return layer;
        }
    }
}
