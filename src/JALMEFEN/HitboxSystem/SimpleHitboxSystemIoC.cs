/*
 * Registers a SimpleHitboxDamageCalculator and a SimpleDamageActionHandler by interface type,
 * which is how Hitbox.Awake finds them with GetObject.
 */
using Dravirel.Helpers;

namespace JALMEFEN.HitboxSystem
{
    public class SimpleHitboxSystemIoC : IoC
    {

        void Awake()
        {
            CreateObject<IDamageCalculator>(new SimpleHitboxDamageCalculator());
            CreateObject<JALMEFEN.ActionPipelineSystem.IActionPipelineHandler>(new SimpleDamageActionHandler("hitbox", "simpleHitboxIoC"));
            // Separate instances are also registered under two string keys for lookup by name.
            CreateObject("podeSerAcessado", ((IDamageCalculator)(new SimpleHitboxDamageCalculator())));
            CreateObject("viaStringTambem", ((JALMEFEN.ActionPipelineSystem.IActionPipelineHandler)(new SimpleDamageActionHandler("hitbox", "simpleHitboxIoC"))));
        }
    }
}
