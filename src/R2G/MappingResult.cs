using System;
using System.Collections;
using System.Collections.Generic;
using GenExpt;

namespace DALVITIX.R2G
{
    /// <summary>
    /// Revit코드에 대응되는 GEN 코드를 찾는 리턴메세지
    /// list : members mapped to given codes
    /// eMappedBy : 참조방법
    /// GenMaterial : 매핑된 GEN CODE (material)
    /// </summary>
    internal class MaterialMappingResult
    {
        /// <summary>
        /// Every field starts non-null: an empty member list, Unmapped, and a default GenMatlEntry.
        /// </summary>
        internal MaterialMappingResult()
        {
            members = new ArrayList();
            eMappedBy = MappedBy.Unmapped;
            GenMaterial = new GenExpt.GenMatlEntry();
        }
        internal ArrayList     members;
        /// <summary>
        /// GenMaterial holds a default entry even while this stays Unmapped, so check this first.
        /// </summary>
        internal MappedBy   eMappedBy;
        internal GenMatlEntry GenMaterial;
    }

    /// <summary>
    /// Revit코드에 대응되는 GEN 코드를 찾는 리턴메세지
    /// list : members mapped to given codes
    /// eMappedBy : 참조방법
    /// GenSection : 매핑된 GEN CODE (section)
    /// </summary>
    internal class SectionMappingResult
    {
        /// <summary>
        /// Same defaults as the material result, plus an empty parameter list; bNew starts false.
        /// </summary>
        internal SectionMappingResult()
        {
            members = new ArrayList();
            eMappedBy = MappedBy.Unmapped;
            GenSection = new GenSectEntry();
            parameters = new List<Tuple<string, string>>();
        }
        /// <summary>
        /// ArrayList is untyped, so readers must cast each member.
        /// </summary>
        internal  ArrayList     members;
        internal  MappedBy      eMappedBy;
        internal  GenSectEntry  GenSection;
        internal bool bNew;

        /// <summary>
        /// A list, not a dictionary: duplicate names are kept and insertion order is preserved.
        /// </summary>
        internal List<Tuple<string, string>> parameters { get; set; }
    }
}
