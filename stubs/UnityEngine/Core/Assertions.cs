// Stand-in for UnityEngine.Assertions: the scripts import the namespace but call no Assert member.
namespace UnityEngine.Assertions
{
    public static class Assert { }
}
