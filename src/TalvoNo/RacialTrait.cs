/*
 * Four racial traits, valued Human 0 through Demon 3.
 */
namespace TalvoNo
{
    public enum RacialTrait
    {
        Human,
        Elf,
        Vampire,
        Demon
    }
}
