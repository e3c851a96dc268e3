namespace JALMEFEN.Stats
{
    /// <summary>
    /// The base object used to determine how stats can affect each other.
    /// </summary>
    public class AttributeModifier
    {
        public float value;
        public string source;
        /// <summary>
        /// Holds the layer argument. Together with source it forms the key used by the two-argument
        /// HasModifier and RemoveModifier.
        /// </summary>
        public int sk;
        public AttributeType type;

        public AttributeModifier(float value, string source, int layer = 0, AttributeType type = AttributeType.Simple)
        {
            this.value = value;
            this.source = source;
            this.sk = layer;
            this.type = type;
        }
    }
}
