/*
 * Reads the *UNIT rows of the original and revised MGT files into the shared unit fields and
 * decides whether the units differ. ReadMGTFiles sends rows to AddToOriginals while Reviseds is
 * empty, which sets RmgUnit. AddToReviseds then sets MgtUnit and compares it with RmgUnit, so the
 * original unit has to be read first. The resulting UnitChanged flag is what MgtCompareNode checks
 * before scaling revised coordinates by the length ratio.
 */
using System;
using System.Collections;

using Gen;

namespace DALVITIX.G2R
{
	/// <summary>
    /// Used when updateing model from MGT file. Comparing unit table is necessary.
	/// </summary>
	struct MgtUnit
	{
		public string ForceUnit;
		public string LengthUnit;
		public MgtUnit(string force, string length)
		{
			ForceUnit = force;
			LengthUnit = length;
		} 
	}

    class MgtCompareUnit : MgtCompareBase
    {
        public MgtCompareUnit()
        {
            m_cmdName = "*UNIT";
        }

        protected override bool AddToOriginals(string row, ref Hashtable origiHashtable)
        {
            string delimeter = ",";
            string[] words = row.Split(delimeter.ToCharArray());
            // Column 0 is the force unit and column 1 the length unit, so a row "kN, m" gives
            // ForceUnit "kN" and LengthUnit "m".
            MgtUnit u;
            u.ForceUnit = words[0].ToString().Trim();
            u.LengthUnit = words[1].ToString().Trim();

            RmgUnit = u;

            // Hashtable.Add throws on a duplicate key, so a second original row with the same
            // force unit raises an exception instead of returning false.
            origiHashtable.Add(u.ForceUnit, u);
            return true;
        }

        protected override bool AddToReviseds(string row, ref ArrayList origiArraylist)
        {
            string delimeter = ",";
            string[] words = row.Split(delimeter.ToCharArray());
            MgtUnit u;
            u.ForceUnit = words[0].ToString().Trim();
            u.LengthUnit = words[1].ToString().Trim();

            MgtUnit = u;

            origiArraylist.Add(u);

            // This is recomputed for each revised row, so the last row read decides UnitChanged.
            UnitChanged = getDisplayUnitConversion();

            return true;
        }

	    /// <summary>
	    /// UnitFactor is always rebuilt from the original unit. The result is true when either unit
	    /// string differs, and the comparison is case-sensitive, so "kN" against "KN" counts as a
	    /// change.
	    /// </summary>
	    protected bool getDisplayUnitConversion()
		{
				UnitFactor = new UnitConvFactors(RmgUnit.LengthUnit, RmgUnit.ForceUnit);

				if(MgtUnit.ForceUnit != RmgUnit.ForceUnit
					|| RmgUnit.LengthUnit != MgtUnit.LengthUnit)
					return true;
			
			return false;
		}
    }
}
