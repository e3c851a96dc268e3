/*
 * Comparison choices: strict GreaterThan and LessThan, then their inclusive forms.
 */
namespace TalvoNo
{
    public enum Signal
    {
        GreaterThan,
        LessThan,
        GreaterOrEqualTo,
        LessOrEqualTo
    }
}
