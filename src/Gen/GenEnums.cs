/*
 * Shared enumerations for the analysis model, each member given an explicit integer value starting
 * at zero. MemberStatus is the flag the MgtCompare classes set on diffed items: Original on deep
 * copies, Edit for changed entries, New for entries absent from the originals, and Delete for
 * copies of originals left unmatched.
 */
namespace Gen
{
    public enum BCFixity
    {
        Fixed = 0,
        Released = 1,
        Spring = 2
    }

    public enum BCState
    {
        Fixed = 0,
        Pinned = 1,
        Roller = 2,
        User = 3
    }

    public enum BCType
    {
        Point = 0,
        Line = 1,
        Area = 2
    }

    public enum CheckElemShapeResult
    {
        Pass = 0,
        Nonpass = 1
    }

    public enum ElementType
    {
        TRUSS = 0,
        BEAM = 1,
        COLUMN = 2,
        BRACE = 3,
        TENSTR = 4,
        COMPTR = 5,
        PLATE = 6,
        PLSTRS = 7,
        PLSTRN = 8,
        AXISYM = 9,
        SOLID = 10,
        WALL = 11
    }

    /// <summary>
    /// The numbers are fixed explicitly, so reordering members does not change the value any one of
    /// them stands for.
    /// </summary>
    public enum LoadCaseType
    {
        USER = 0,
        D = 1,
        L = 2,
        LR = 3,
        W = 4,
        E = 5,
        S = 6,
        R = 7,
        IP = 8,
        EP = 9,
        WP = 10,
        FP = 11,
        SF = 12,
        B = 13,
        CR = 14,
        SH = 15,
        T = 16,
        PS = 17,
        CS = 18,
        ER = 19,
        IL = 20,
        BK = 21,
        WL = 22,
        CF = 23,
        CO = 24,
        TPG = 25
    }

    public enum LoadCombType
    {
        GEN = 0,
        STEEL = 1,
        CONC = 2,
        SRC = 3,
        FDN = 4
    }

    public enum LoadType
    {
        CONLOAD = 0,
        CONMOMENT = 1,
        UNILOAD = 2,
        UNIMOMENT = 3
    }

    /// <summary>
    /// CONC is the default RvtMatlType given to each new MaterialMappingResult.
    /// </summary>
    public enum MaterialType
    {
        STEEL = 0,
        CONC = 1,
        SRC = 2,
        USER = 3
    }

    /// <summary>
    /// FindChanges compares revised items against the originals and sets this flag on each item it
    /// returns.
    /// </summary>
    public enum MemberStatus
    {
        Original = 0,
        Edit = 1,
        Delete = 2,
        New = 3
    }

    public enum SectionType
    {
        DBUSER = 0,
        VALUE = 1,
        SRC = 2,
        COMBINED = 3
    }

    internal enum ThicknessType
    {
        None = 0,
        Slab = 1,
        Wall = 2
    }
}
