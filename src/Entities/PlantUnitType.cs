/*
 * Kinds of plant unit; numbering starts at 1, so 0 matches no member.
 */
namespace Fenrario.Trinity.Common.Entities
{
    public enum PlantUnitType
    {
        Turbine = 1,
        MetStation = 2,
        PowerPlantController = 3
    }
}
