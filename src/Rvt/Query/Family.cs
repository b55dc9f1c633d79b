/*
 * Finds and loads Revit families and types for beam and column sections. Section families are .rfa
 * files in the Families/Frame and Families/Column folders under ExCmdDllPath.Location, and their
 * file and family names are built from a fixed prefix plus a shape name. GetBeamFamilySymbol and
 * GetColumnFamilySymbol either load a matching file or reuse a family already present, then return
 * one of its types, working on whichever document GetCurDoc picks. The Find methods group
 * structural framing and column families or types for lookup, and they read
 * ExCmdRvt2DALVITIX.RvtDoc directly rather than through GetCurDoc.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

using Autodesk.Revit.DB;

namespace Rvt.Query
{
    /// <summary>
    /// 패밀리 관련 처리
    /// </summary>
    internal static class Family
    {
        /// <summary>
        /// Loads every file in both folders into the current document, with no filter on extension;
        /// Directory.GetFiles throws if either folder is missing.
        /// </summary>
        internal static void LoadGenSectionFamilies()
        {
            string beamPath = Path.Combine(DALVITIX.ExCmdDllPath.Location, "Families", "Frame");
            string columnPath = Path.Combine(DALVITIX.ExCmdDllPath.Location, "Families", "Column");

            string[] beamFiles = Directory.GetFiles(beamPath);
            string[] columnFiles = Directory.GetFiles(columnPath);
            List<Autodesk.Revit.DB.Family> beamFamilyList = new List<Autodesk.Revit.DB.Family>();
            List<Autodesk.Revit.DB.Family> columnFamilyList = new List<Autodesk.Revit.DB.Family>();
            Autodesk.Revit.DB.Family family = null;
            foreach (string beamFile in beamFiles)
            {
                GetCurDoc().LoadFamily(beamFile, out family);
                beamFamilyList.Add(family);
            }
            foreach (string columnFile in columnFiles)
            {
                GetCurDoc().LoadFamily(columnFile, out family);
                columnFamilyList.Add(family); 
            }
        }

        /// <summary>
        /// Returns a type of the beam family for shape. Every file whose path contains the built
        /// file name is loaded, the last one setting family; if family is still null, a family with
        /// the base name already in the document is used, and null comes back if neither exists.
        /// </summary>
        internal static FamilySymbol GetBeamFamilySymbol (string shape)
        {
            string[] beamFiles = Directory.GetFiles(Path.Combine(DALVITIX.ExCmdDllPath.Location, "Families", "Frame")); 
            string familyBaseName = "NORBEVIA Civil USER " + shape + " Frame";
            string familyName = familyBaseName + ".rfa";

            Autodesk.Revit.DB.Family family = null;
            foreach (string beamFile in beamFiles)
            {
                // Contains is tested against the whole path, not just the file name.
                if (beamFile.Contains(familyName))
                {
                    GetCurDoc().LoadFamily(beamFile, out family);                    
                }
            }
            if (family == null)
            {
                family = GetFamily(familyBaseName);
                if (family == null)
                {
                    return null;
                }
            }
            // GetFamilySymbolIds is a set, so First takes whichever type id it yields first, not a
            // type chosen by name.
            ElementId familysymbolid = family.GetFamilySymbolIds().First();
            FamilySymbol familysymbol = GetCurDoc().GetElement(familysymbolid) as FamilySymbol;
            return familysymbol;
        }

        /// <summary>
        /// Checks the document before the disk: a loaded column type whose family name equals the
        /// base name is returned at once, and only otherwise are matching files loaded. Unlike the
        /// beam version, there is no name search after loading, so a null family gives null.
        /// </summary>
        internal static FamilySymbol GetColumnFamilySymbol(string shape)
        {
            string[] columnFiles = Directory.GetFiles(Path.Combine(DALVITIX.ExCmdDllPath.Location, "Families", "Column"));
            string familyName1 = "NORBEVIA Civil USER " + shape + " Column.rfa";
            string familyName2 = "NORBEVIA Civil USER " + shape + " Column";
            Autodesk.Revit.DB.Family family = null;

            FilteredElementCollector collector = new FilteredElementCollector(GetCurDoc())
                .OfCategory(BuiltInCategory.OST_StructuralColumns)
                .OfClass(typeof(FamilySymbol));

            // The collector yields only FamilySymbol elements in the structural column category,
            // so typing the loop variable as FamilySymbol holds.
            foreach(FamilySymbol  element in collector)
            {                
                if(element.Family.Name == familyName2)
                {
                    return element;
                }
            }

            foreach (string columnFile in columnFiles)
            {
                if (columnFile.Contains(familyName1))
                {
                    GetCurDoc().LoadFamily(columnFile, out family);
                }
            }
            if (family == null)
            {
                return null;
            }
            ElementId familysymbolid = family.GetFamilySymbolIds().First();
            FamilySymbol familysymbol = GetCurDoc().GetElement(familysymbolid) as FamilySymbol;
            return familysymbol;
        }

        /// <summary>
        /// Prefers ExCmdRvt2DALVITIX.RvtDoc and falls back to ExCmdDALVITIX2Rvt.RvtDoc only when
        /// the first is null.
        /// </summary>
        internal static Document GetCurDoc()
        {
            if (DALVITIX.ExCmdRvt2DALVITIX.RvtDoc == null)
            {
                return DALVITIX.ExCmdDALVITIX2Rvt.RvtDoc;
            }
            return DALVITIX.ExCmdRvt2DALVITIX.RvtDoc;
        }

        /// <summary>
        /// Family 전체를 순회하며, 일치하는 이름을 리턴
        /// </summary>
        internal static Autodesk.Revit.DB.Family GetFamily(string familyname)
        {
            // Scans all families for an exact, case-sensitive name match; the first match wins and
            // null means none.
            FilteredElementIterator itor = new FilteredElementCollector(GetCurDoc())
                .OfClass(typeof(Autodesk.Revit.DB.Family)).GetElementIterator();
            while (itor.MoveNext())
            {
                Autodesk.Revit.DB.Family family = itor.Current as Autodesk.Revit.DB.Family;
                if (null != family && familyname == family.Name)
                    return family;
            }
            return null;
        }

        /// <summary>
        /// Both family name and type name must match exactly; types with a null Category are
        /// skipped, and null is returned when either name has no match.
        /// </summary>
        internal static Autodesk.Revit.DB.FamilySymbol GetFamilySymbol(string familyname, string typename)
        {
            FilteredElementIterator itor = new FilteredElementCollector(GetCurDoc())
                .OfClass(typeof(Autodesk.Revit.DB.Family)).GetElementIterator();
            while (itor.MoveNext())
            {
                Autodesk.Revit.DB.Family family = itor.Current as Autodesk.Revit.DB.Family;
                if (null != family && familyname == family.Name)
                {//family symbol : The FamilySymbol for the given family with the given 
                    //name, or null if either the name or the family are not found.
                    foreach (ElementId symbolId in family.GetFamilySymbolIds())
                    {
                        FamilySymbol fsymbol = GetCurDoc().GetElement(symbolId) as FamilySymbol;
                        if (null != fsymbol && null != fsymbol.Category && typename == fsymbol.Name)
                            return fsymbol;
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// 지정한 카테고리(콘크리트기둥, 철골기둥, ..)의 Family와 해당하는 Type 리스트
        /// </summary>
        internal static Dictionary<string, List<FamilySymbol>> FindFamilyTypes(BuiltInCategory cat)
        {
            // Groups the family types of category cat by family name, e.g. two types of one
            // framing family give one key with a two-item list.
            return new FilteredElementCollector(DALVITIX.ExCmdRvt2DALVITIX.RvtDoc)
                .WherePasses(new ElementClassFilter(typeof(FamilySymbol)))
                .WherePasses(new ElementCategoryFilter(cat))
                .Cast<FamilySymbol>()
                .GroupBy(e => e.Family.Name)
                .ToDictionary(e => e.Key, e => e.ToList());
        }

        /// <summary>
        /// Merges the framing and column groupings into one dictionary keyed by family name.
        /// </summary>
        internal static Dictionary<string, List<FamilySymbol>> GetAllFamilySymbols()
        {
            Dictionary<string, List<FamilySymbol>> allSymbols = new Dictionary<string, List<FamilySymbol>>();

            return FindFamilyTypes(BuiltInCategory.OST_StructuralFraming)
                .Union(FindFamilyTypes(BuiltInCategory.OST_StructuralColumns))
                .ToDictionary(pair => pair.Key, pair => pair.Value);
        }

        /// <summary>
        /// 구조 기둥에 해당하는 Family 
        /// </summary>
        internal static Dictionary<Autodesk.Revit.DB.Family, ISet<ElementId>> FindColumnFamilies()
        {
            // Keeps families whose FamilyCategory id equals the structural column category and
            // maps each to its set of type ids.
            return new FilteredElementCollector(DALVITIX.ExCmdRvt2DALVITIX.RvtDoc)
                .OfClass(typeof(Autodesk.Revit.DB.Family))
                .Cast<Autodesk.Revit.DB.Family>()
                .Where(e => e.FamilyCategory.Id.Value == (int)BuiltInCategory.OST_StructuralColumns)
                .ToDictionary(e => e, e => e.GetFamilySymbolIds());
        }

        /// <summary>
        /// 빔에 해당하는 Family 리스트
        /// </summary>
        internal static Dictionary<Autodesk.Revit.DB.Family, ISet<ElementId>> FindFrameFamilies()
        {
            // Same as FindColumnFamilies, but for the structural framing category.
            return new FilteredElementCollector(DALVITIX.ExCmdRvt2DALVITIX.RvtDoc)
                .OfClass(typeof(Autodesk.Revit.DB.Family))
                .Cast<Autodesk.Revit.DB.Family>()
                .Where(e => e.FamilyCategory.Id.Value == (int)BuiltInCategory.OST_StructuralFraming)
                .ToDictionary(e => e, e => e.GetFamilySymbolIds());
        }
    }
}
