// Stand-in for UnityEngine.LayerMask: a 32-bit layer bit mask over the layer table: Unity's built-in layers, and the user
// layers of the project's settings, which the host registers (RegisterLayer) as Unity loads them.
namespace UnityEngine
{
    public struct LayerMask
    {
        // Unity's built-in layers (0,1,2,4,5); the user layers (3, 6-31) are the project's.
        static readonly string[] Layers = new string[32];
        static LayerMask()
        {
            Layers[0] = "Default"; Layers[1] = "TransparentFX"; Layers[2] = "Ignore Raycast"; Layers[4] = "Water"; Layers[5] = "UI";
        }

        /// <summary>Host: names a user layer, as the project's tag and layer settings do.</summary>
        public static void RegisterLayer(int layer, string layerName) => Layers[layer] = layerName;

        int m_Mask;
        public int value { get => m_Mask; set => m_Mask = value; }

        public static implicit operator int(LayerMask mask) => mask.m_Mask;
        public static implicit operator LayerMask(int intVal) => new LayerMask { m_Mask = intVal };

        public static string LayerToName(int layer) => layer >= 0 && layer < 32 ? Layers[layer] ?? "" : "";
        public static int NameToLayer(string layerName)
        {
            for (int i = 0; i < 32; i++) if (Layers[i] == layerName) return i;
            return -1;
        }
        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (var n in layerNames) { int l = NameToLayer(n); if (l != -1) mask |= 1 << l; }
            return mask;
        }
    }
}
