// Stand-in for UnityEngine.LayerMask: a 32-bit layer bit mask over a fixed layer table (Unity's built-in layers plus the game's).
namespace UnityEngine
{
    public struct LayerMask
    {
        // Unity's built-in layers (0,1,2,4,5) and the user layers the game's scripts name.
        static readonly string[] Layers = new string[32];
        static LayerMask()
        {
            Layers[0] = "Default"; Layers[1] = "TransparentFX"; Layers[2] = "Ignore Raycast"; Layers[4] = "Water"; Layers[5] = "UI";
            Layers[6] = "Ground"; Layers[7] = "Enemy"; Layers[8] = "Ally";
        }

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
