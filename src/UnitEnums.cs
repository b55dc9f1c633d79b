/*
 * Unit choices for force and length, and the mapping kinds NONE, NAME and PARAMETER, each numbered
 * explicitly from zero.
 */
namespace DALVITIX
{
    public enum ForceUnitItems
    {
        kips = 0,
        lbf = 1,
        tonf = 2,
        kN = 3,
        N = 4,
        kgf = 5
    }

    public enum LengthUnitItems
    {
        ft = 0,
        IN = 1,
        m = 2,
        cm = 3,
        mm = 4
    }

    internal enum MappingType
    {
        NONE = 0,
        NAME = 1,
        PARAMETER = 2
    }
}
