namespace JALMEFEN.Stats
{
    /// <summary>
    /// The base object used to determine how stats can affect each other.
    /// </summary>
    public class AttributeModifier
    {
        public float value;
        public string source;
        public int sk;
        public AttributeType type;

        public AttributeModifier(float value, string source, int sk, AttributeType type)
        {
            this.value = value;
            this.source = source;
            this.sk = sk;
            this.type = type;
        }
    }
}
