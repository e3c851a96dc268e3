/*
 * Health check selector; adds Max (2) to the Lost and Current pair that the RPG CheckType has.
 */
namespace AlmeTro.RPG
{
    public enum HealthCheckType
    {
        Lost, Current, Max
    }
}
