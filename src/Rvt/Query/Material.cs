/*
 * Finds a Revit material in the active document by exact, case-sensitive name, scanning every
 * Material element and returning the first match, or null when no material has that name.
 */
namespace Rvt.Query
{
  using Autodesk.Revit.DB;
  using Autodesk.Revit.DB.Structure;
  using DALVITIX;

  internal static class Material
  {
    internal static Autodesk.Revit.DB.Material Get(string name)
    {
      FilteredElementIterator it = new FilteredElementCollector(ExCmdRvt2DALVITIX.RvtDoc).OfClass(typeof(Autodesk.Revit.DB.Material)).GetElementIterator();
      while (it.MoveNext())
      {
        if (it.Current is Autodesk.Revit.DB.Material mater)
        {
          if (name == mater.Name)
            return mater;
        }
      }

      return null;
    }
  }
}
