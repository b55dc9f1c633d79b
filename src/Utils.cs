/*
 * Small shared helpers for the export. They add a Revit-to-Gen id mapping, strip the characters
 * that MGT rows reserve from section, material and combination names, compare doubles within 1e-6,
 * and map a Revit material class to a Gen material type.
 */
using System;
using Autodesk.Revit.DB;

namespace DALVITIX
{
    static class Utils
    {
        public static void AddMappingRvtGen(ElementId revit, int gen, string type)
        {
            Gen.ExptDatabase.IDs.Add(new IDMAP(revit, gen, type));
        }

        // MGT rows are comma separated, ';' starts a comment, '*' a command
        public static string RemoveMgtReservedChars(string s)
        {
            // Removes every comma, semicolon, asterisk and backslash before trimming; for example,
            // "W10x12, A992;" becomes "W10x12 A992".
            foreach (char c in ",;*\\")
                s = s.Replace(c.ToString(), "");
            return s.Trim();
        }

        public static string GetMgtSectionName(string familyName, string typeName)
        {
            // The type name comes first, so type W10x12 of family W-Wide Flange gives
            // "W10x12_W-Wide Flange".
            return RemoveMgtReservedChars(typeName + "_" + familyName);
        }

        public static string GetMgtMaterialName(string name)
        {
            return RemoveMgtReservedChars(name);
        }

        public static string GetMgtLoadCombinationDesc(string desc)
        {
            return RemoveMgtReservedChars(desc);
        }

        public static bool doubleEqual(double a, double b)
        {
            // The tolerance is absolute, so it is very tight for large values and loose for values
            // near zero.
            return Math.Abs(a - b) < 1e-6;
        }

        // Revit Material.MaterialClass -> MGT material type
        public static Gen.MaterialType ConvertMaterialType(string materialClass)
        {
            // A null class is treated as empty, and matching ignores case; "Steel" and "metal"
            // both give STEEL, and any other class gives USER.
            switch ((materialClass ?? "").ToLowerInvariant())
            {
                case "concrete": return Gen.MaterialType.CONC;
                case "metal":
                case "steel": return Gen.MaterialType.STEEL;
                default: return Gen.MaterialType.USER;
            }
        }
    }
}
