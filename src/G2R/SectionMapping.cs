/*
 * These types carry the data for matching exported sections to Revit family types.
 * SectionMappingKey identifies a section by its key, structural type and a family flag.
 * SectionMappingResult records the chosen family and type names and the member ids using them. It
 * also holds a separate family symbol for the brace, beam and column roles, each with a flag
 * saying whether that role is needed.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;


namespace DALVITIX.G2R
{
    internal class SectionMappingKey
    {
        internal int GenSectionKey;
        internal StructuralType type;
        internal bool bDiffFamily;
        public SectionMappingKey() { }
    }   

    internal class SectionMappingResult
    {
        /// <summary>
        /// These are name/value string pairs. The constructor creates the list empty, so callers
        /// can add entries without a null check.
        /// </summary>
        internal List<Tuple<string, string>> parameters { get; set; }
        internal ArrayList members = new ArrayList(); // list of member ids

        internal MappedBy eMappedBy;
        internal GenExpt.GenSectEntry GenSection;
        internal string RvtFamName = "";
        internal string RvtTypeName = "";

        internal bool bNeedBrace = false;
        internal FamilySymbol RvtSymbolBrace = null;
        internal bool bNeedBeam = false;
        internal FamilySymbol RvtSymbolBeam = null;
        internal bool bNeedColumn = false;
        internal FamilySymbol RvtSymbolColumn = null;


        internal bool bNew;     // flag for newly created sections
        internal bool bNeedLoad = false;

        internal SectionMappingResult()
        {
            parameters = new List<Tuple<string, string>>();
        }
    }
}
