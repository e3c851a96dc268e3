namespace TalvoNo
{
    public enum LifeCycleHook
    {
        OnPublish,
        OnPostPublish,
        OnPreExecute,
        OnComplete,
        OnCancel
    }
}
