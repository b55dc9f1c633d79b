using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace Rvt
{
  public class myXYZComparer : IEqualityComparer<XYZ>
  {
    /// <summary>
    /// Tolerant equality isn't transitive, so which stored key matches can depend on insertion
    /// order.
    /// </summary>
    public bool Equals(XYZ left, XYZ right)
    {
      return (left.DistanceTo(right) < 1e-08);
    }

    public int GetHashCode(XYZ key)
    {
      // Equals takes points closer than 1e-08 as equal: only a hash equal for all points keeps every such pair together
      return 0;
    }
  }
}
