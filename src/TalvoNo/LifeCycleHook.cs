/*
 * Hook points valued 0 to 4; OnEffect aliases OnComplete, so both are 3.
 */
namespace TalvoNo
{
    public enum LifeCycleHook
    {
        OnPublish,
        OnPostPublish,
        OnPreExecute,
        OnComplete,
        OnCancel,
        OnEffect = OnComplete
    }
}
