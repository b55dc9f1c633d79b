using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace Rvt
{
  public class myXYZComparer : IEqualityComparer<XYZ>
  {
    public bool Equals(XYZ left, XYZ right)
    {
      return (left.DistanceTo(right) < 1e-08);
    }

    public int GetHashCode(XYZ key)
    {
      return (int) (key.X + key.Y + key.Z);
    }
  }
}
