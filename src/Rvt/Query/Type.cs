/*
 * Small lookups on the Revit document: IsFoundation tests a category id against two fixed
 * categories, and getDefaultUnit reports the project's force and length units as short lowercase
 * names. getDefaultUnit returns a two-element array with force first and length second, leaving an
 * entry empty when the unit is not one it maps.
 */
using System;

using Autodesk.Revit.DB;

namespace Rvt.Query
{
    /// <summary>
    /// Type 쿼리
    /// </summary>
    internal static class Type
    {
        /// <summary>
        /// 푸팅 여부 리턴
        /// </summary>
        public static bool IsFoundation(int CategoryIntValue)
        {
            // The int is cast straight to BuiltInCategory, so any value is accepted and just
            // compared; only these two values return true.
            BuiltInCategory curCategoryValue = (BuiltInCategory)CategoryIntValue;
            return curCategoryValue == (BuiltInCategory)(-2009642) || curCategoryValue == (BuiltInCategory)(-2009641);
        }
    }

    internal static class Unit
    {
        /// <summary>
        /// Reads the project's Force and Length format units and maps each to an abbreviation.
        /// Example: a project in kilonewtons and millimeters gives {"kn", "mm"}, and pounds force
        /// with feet and fractional inches gives {"lbf", "in"}.
        /// </summary>
        public static string[] getDefaultUnit(Autodesk.Revit.UI.UIDocument doc)
        {
            string[] s = {"", ""};
            ForgeTypeId FId = new ForgeTypeId();
            ForgeTypeId LId = new ForgeTypeId();

            try
            {                
                FId = doc.Document.GetUnits().GetFormatOptions(Autodesk.Revit.DB.SpecTypeId.Force).GetUnitTypeId();
                LId = doc.Document.GetUnits().GetFormatOptions(Autodesk.Revit.DB.SpecTypeId.Length).GetUnitTypeId();

                s[0] = s[0].ToLower();

                // Kips and inverse kips both map to "kips", as kilonewtons and their inverse both
                // map to "kn"; any other force unit leaves s[0] empty.
                if (FId == UnitTypeId.Kips || FId == UnitTypeId.InverseKips)
                {
                    s[0] = "kips";
                }
                else if (FId == UnitTypeId.Newtons)
                {
                    s[0] = "n";
                }
                else if (FId == UnitTypeId.InverseKilonewtons || FId == UnitTypeId.Kilonewtons)
                {
                    s[0] = "kn";
                }
                else if (FId == UnitTypeId.KilogramsForce)
                {
                    s[0] = "kgf";
                }
                else if (FId == UnitTypeId.TonnesForce)
                {
                    s[0] = "tonf";
                }
                else if (FId == UnitTypeId.PoundsForce)
                {
                    s[0] = "lbf";
                }

                if (LId == UnitTypeId.Feet)
                {
                    s[1] = "ft";
                }
                else if (LId == UnitTypeId.Inches || LId == UnitTypeId.FeetFractionalInches || LId == UnitTypeId.FractionalInches)
                {
                    s[1] = "in";
                }
                else if (LId == UnitTypeId.Centimeters)
                {
                    s[1] = "cm";
                }
                else if (LId == UnitTypeId.Millimeters)
                {
                    s[1] = "mm";
                }
                else if (LId == UnitTypeId.Meters)
                {
                    s[1] = "m";
                }
                else
                {
                    s[1] = "";
                }
            }
            catch (Exception e)
            {
                // A failure while reading units is shown in a message box, and the method still
                // returns s with whatever entries were set before the error.
                System.Windows.Forms.MessageBox.Show(e.Message);
            }

            return s;
        }
    }
}
