// Stand-in for Unity's UnityEngine.LayerMask: not Unity's code; only the members the game calls, over a plain built-in table of layer names.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct LayerMask
    {
        // Built-in layers, then the game's: 10 Player, 11 Obstacle, 12 Enemy (the game also spells it "Enermy"), 22 UnWalkableArea.
        static readonly Dictionary<string, int> s_Layers = new Dictionary<string, int>
        {
            ["Default"] = 0, ["TransparentFX"] = 1, ["Ignore Raycast"] = 2, ["Water"] = 4, ["UI"] = 5,
            ["Player"] = 10, ["Obstacle"] = 11, ["Enemy"] = 12, ["Enermy"] = 12, ["UnWalkableArea"] = 22,
        };

        public int value;

        public static implicit operator int(LayerMask m) => m.value;
        public static implicit operator LayerMask(int v) => new LayerMask { value = v };

        public static int NameToLayer(string name) => name != null && s_Layers.TryGetValue(name, out int l) ? l : -1;

        public static string LayerToName(int layer)
        {
            foreach (var kv in s_Layers)
                if (kv.Value == layer) return kv.Key;
            return "";
        }

        public static int GetMask(params string[] names)
        {
            int mask = 0;
            foreach (string n in names)
            {
                int l = NameToLayer(n);
                if (l >= 0) mask |= 1 << l;
            }
            return mask;
        }
    }
}
