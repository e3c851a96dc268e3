/*
 * Hero filter values: All is 0, Vylat 1, None and Unspecified share 8, and Maeve, declared after
 * None, is 9.
 */
namespace TalvoNo
{
    public enum PossibleHeroes
    {
        All,
        Vylat,
        Ninn,
        Lance,
        Rhys,
        Allure,
        Veromus,
        Lyah,
        None
        ,
        Maeve,
        Unspecified = None
    }
}
