/*
 * Holds the outcome of matching one exported material to a Revit material: the member ids sharing
 * it, how the match was made, and the chosen Revit material, name and type. A new result starts
 * Unmapped, with an empty material entry and the concrete type.
 */
using System.Collections;

namespace DALVITIX
{
  internal enum MappedBy
  {
    Unmapped,
    Automatic,
    Custom_Name,
    Custom_Param,
    Manual
  }
}

namespace DALVITIX.G2R
{
  internal class MaterialMappingResult
  { 
    internal ArrayList members;   // list of member ids
    internal MappedBy eMappedBy;
    internal GenExpt.GenMatlEntry GenMaterial;
    internal Autodesk.Revit.DB.Material RvtMaterial;
    internal Gen.MaterialType RvtMatlType = Gen.MaterialType.CONC;
    internal string RvtMatlName = string.Empty;    

    internal MaterialMappingResult()
    {
      members = new ArrayList();
      eMappedBy = MappedBy.Unmapped;
      GenMaterial = new GenExpt.GenMatlEntry();
    }
  }
}
