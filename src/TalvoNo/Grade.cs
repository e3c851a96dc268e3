/*
 * Grades with DontApply at 0, so Grade1 to Grade3 map to the numbers 1 to 3.
 */
namespace TalvoNo
{
    public enum Grade
    {
        DontApply,
        Grade1,
        Grade2,
        Grade3
    }
}
