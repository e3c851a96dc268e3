namespace GartaRel
{
    /// <summary>
    /// The older name of the follower manager: everything is in ScarletSummonManager (SummonManager.Instance is its Instance).
    /// </summary>
    public class SummonManager : ScarletSummonManager
    {
    }
}
