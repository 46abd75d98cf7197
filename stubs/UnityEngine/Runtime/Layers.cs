// Stand-in for the Unity engine: LayerMask and SortingLayer. The project's own layer table is not here:
// the engine's built-in names keep their numbers and any other name gets the next free number when first asked.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct LayerMask
    {
        private static readonly Dictionary<string, int> s_Layers = new Dictionary<string, int>
        {
            { "Default", 0 },
            { "TransparentFX", 1 },
            { "Ignore Raycast", 2 },
            { "Water", 4 },
            { "UI", 5 }
        };
        private static int s_NextLayer = 8;

        /// <summary>Layer number of a name; -1 for an empty name or when all 32 layers are taken.</summary>
        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName))
            {
                return -1;
            }
            int layer;
            if (!s_Layers.TryGetValue(layerName, out layer))
            {
                if (s_NextLayer > 31)
                {
                    return -1;
                }
                layer = s_NextLayer++;
                s_Layers[layerName] = layer;
            }
            return layer;
        }
    }

    public struct SortingLayer
    {
        private static readonly Dictionary<string, int> s_Ids = new Dictionary<string, int> { { "Default", 0 } };
        private static int s_NextId = 1;

        /// <summary>Id of a sorting layer name (the name is taken as written).</summary>
        public static int NameToID(string name)
        {
            if (name == null)
            {
                return 0;
            }
            int id;
            if (!s_Ids.TryGetValue(name, out id))
            {
                id = s_NextId++;
                s_Ids[name] = id;
            }
            return id;
        }
    }
}
