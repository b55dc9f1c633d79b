namespace Rvt.Query
{
  using System.Collections.Generic;
  using System.Linq;
  using Autodesk.Revit.DB;
  using Autodesk.Revit.DB.Structure;
  using DALVITIX;

  internal static class Geom
  {
    /// <summary>
    /// True only when each end of c1 coincides with an end of c2 within 1e-08, e.g. the same
    /// segment reversed. Disjoint curves always give false.
    /// </summary>
    public static bool EqualEndPoint(Curve c1, Curve c2)
    {
      // end point 비교
      if (c1.Intersect(c2) == SetComparisonResult.Disjoint)
        return false;
      XYZ c1p1 = c1.GetEndPoint(0);
      XYZ c1p2 = c1.GetEndPoint(1);
      XYZ c2p1 = c2.GetEndPoint(0);
      XYZ c2p2 = c2.GetEndPoint(1);
      bool a = (c1p1.DistanceTo(c2p1) < 1e-08 ||
                c1p1.DistanceTo(c2p2) < 1e-08);
      bool b = (c1p2.DistanceTo(c2p1) < 1e-08 ||
                c1p2.DistanceTo(c2p2) < 1e-08);

      return (a && b);
    }

    // 점이 커브 위에 있는지 판단, 있으면 result 받아옴
    public static bool Touch(XYZ point, Curve curve, ref double param)
    {
      // 커브에서 점에 가장 가까운 위치
      IntersectionResult result = curve.Project(point);
      if (result == null)
        return false;
      if (result.Distance > 1e-08)
        return false;
      param = result.Parameter;
      return true;
    }

    // 점이 커브 위에 있는지 판단, 있으면 result 받아옴
    public static bool ExistInMiddleOfCurve(XYZ point, Curve curve, out XYZ result)
    {
      // 커브에서 점에 가장 가까운 위치
      IntersectionResult pResult = curve.Project(point);
      if (pResult == null)
      {
        // On failure result is the origin, never null.
        result = new XYZ();
        return false;
      }

      if (pResult.Distance > 1e-08)
      {
        result = new XYZ();
        return false;
      } // Too far!

      // Projections within 1e-08 of either end return false, so only interior points count.
      XYZ p1 = curve.GetEndPoint(0);
      XYZ p2 = curve.GetEndPoint(1);

      // If a intersection point is located on an end of curve,
      // Then return false.
      if (p1.DistanceTo(pResult.XYZPoint) < 1e-08 ||
          p2.DistanceTo(pResult.XYZPoint) < 1e-08)
      {
        result = new XYZ();
        return false;
      }
      
      result = pResult.XYZPoint;
      return true;
    }
    
    /// <summary>
    /// Get diagonal distance of the range made with the given members in the active Revit document.
    /// </summary>
    /// <param name="ListMember"></param>
    public static double GetModelSpaceDiagonal(List<Member> ListMember)
    {
      // An empty list yields the fixed fallback 10.
      if (ListMember.Count == 0)
        return 10;

      IEnumerable<ViewFamilyType> vftypes = new FilteredElementCollector(ExCmdRvt2DALVITIX.RvtDoc).OfClass(typeof(ViewFamilyType))
      .Select(elem => new
      {
        elem,
        vftype = elem as ViewFamilyType
      })
      .Where(a => a.vftype.ViewFamily == ViewFamily.ThreeDimensional)
      .Select(a => a.vftype);

      // Creates a new 3D view in the document, so an open transaction is needed. First throws if
      // no 3D view family type exists.
      View3D perspectiveView = View3D.CreateIsometric(ExCmdRvt2DALVITIX.RvtDoc, vftypes.First().Id);
      double[] minMax = new double[6] { double.MaxValue, double.MaxValue, double.MaxValue,
                                        double.MinValue, double.MinValue, double.MinValue };
      foreach (Member member in ListMember)
      {
        // Members whose bounding box is null are left out of the extent.
        BoundingBoxXYZ bBox = member.SourceElement.get_BoundingBox(perspectiveView);
        // It occurs sometimes..
        if (bBox != null)
        {
          if (bBox.Min.X < minMax[0])
            minMax[0] = bBox.Min.X;
          if (bBox.Min.Y < minMax[1])
            minMax[1] = bBox.Min.Y;
          if (bBox.Min.Z < minMax[2])
            minMax[2] = bBox.Min.Z;
          if (bBox.Max.X > minMax[3])
            minMax[3] = bBox.Max.X;
          if (bBox.Max.Y > minMax[4])
            minMax[4] = bBox.Max.Y;
          if (bBox.Max.Z > minMax[5])
            minMax[5] = bBox.Max.Z;
        }
      }

      // Example: boxes spanning (0,0,0) to (3,4,0) give a diagonal of 5.
      XYZ vP1 = new XYZ(minMax[0], minMax[1], minMax[2]);
      XYZ vP2 = new XYZ(minMax[3], minMax[4], minMax[5]);
      return vP1.DistanceTo(vP2);
    }
  }


}
