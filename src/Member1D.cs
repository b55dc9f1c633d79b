/*
 * Turns a linear structural element's curves into a chain of frame elements. For each curve it
 * gathers normalized parameters in the 0..1 range from three sources: given points lying on the
 * curve, node parameters recorded for that curve in ixmgr, and intersections with the given edges.
 * Those parameters are sorted, filtered and subdivided. Each pair of neighbouring parameters then
 * becomes two nodes and one element. The element numbers collected in myElemList are what
 * WriteMember writes as a *MEMBER row, so MakeMesh must run before it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Autodesk.Revit.DB;
using Gen;

namespace DALVITIX
{
    internal class Member1D : Member
    {
        public Member1D()
            : base()
        {
        }

        public int iEi { get; set; }    // first element (start end)
        public int iEj { get; set; }    // last element (end end)

        // split each curve at the intersections and the mesh size, one frame element per piece
        public override bool MakeMesh(List<XYZ> points, List<Curve> edges)
        {
            // The angle is computed once and given to every element of every curve of this member.
            double angle = GetAngle();

            foreach (Curve c in amCurves)
            {
                List<double> @params = new List<double>();

                foreach (XYZ p in points)
                {
                    var res = c.Project(p);
                    // A point counts as lying on the curve only when its projection is closer than
                    // ZERO_TOL; any other point adds nothing for this curve.
                    if (res != null && res.Distance < ZERO_TOL)
                        @params.Add(c.ComputeNormalizedParameter(res.Parameter));
                }

                // nodes of panel meshes on this curve (Member2D.MakeMesh)
                List<double> ixParams;
                if (ExCmdRvt2DALVITIX.ixmgr.TryGetValue(c, out ixParams))
                    @params.AddRange(ixParams);

                foreach (Curve cv in edges)
                {
                    IntersectionResultArray irArray;
                    SetComparisonResult res = c.Intersect(cv, out irArray);
                    // Intersection points are read only for the Overlap and Subset results; for
                    // any other result the edge adds no parameter.
                    if (res == SetComparisonResult.Overlap || res == SetComparisonResult.Subset)
                    {
                        for (int ai = 0; ai < irArray.Size; ai++)
                        {
                            // The intersection point is projected back onto c so that its position
                            // is stored as a parameter of this curve.
                            var pro = c.Project(irArray.get_Item(ai).XYZPoint);
                            if (pro != null)
                                @params.Add(c.ComputeNormalizedParameter(pro.Parameter));
                        }
                    }
                }

                // Both ends are always added, so the pieces cover the curve from start to end even
                // when no point, node or edge falls on it.
                @params.Add(0.0);
                @params.Add(1.0);
                // Distinct removes exact repeats only, so the same end found by several sources
                // counts once.
                List<double> filtered = @params.Distinct().ToList();
                filtered.Sort();
                FilterParams(filtered);
                DivideParamInterval(filtered, c);

                for (int i = 0; i < filtered.Count - 1; i++)
                {
                    XYZ p1 = c.Evaluate(filtered[i], true);
                    XYZ p2 = c.Evaluate(filtered[i + 1], true);

                    int n1 = ExptDatabase.cmdNode.addNode(p1.X, p1.Y, p1.Z);
                    int n2 = ExptDatabase.cmdNode.addNode(p2.X, p2.Y, p2.Z);
                    // When both ends give the same node number, no element is made for that piece
                    // and nothing is recorded.
                    if (n1 == n2)
                        continue;

                    // Both ends of every piece are added, so an inner node shared by two
                    // neighbouring pieces appears twice in Nodes.
                    Nodes.Add(n1); Nodes.Add(n2);

                    int e = ExptDatabase.cmdElement.addElement(eElemType, iMatl, iSect, n1, n2, angle);
                    // Only a positive element number is kept and mapped to the source Revit
                    // element; any other value is skipped silently.
                    if (e > 0)
                    {
                        myElemList.Add(e);
                        ExptDatabase.IDs.Add(new IDMAP(SourceElement.Id, e, "element"));
                    }
                }
            }

            // With no element created, the mesh fails and bMeshSuccess is left unchanged.
            if (myElemList.Count == 0)
                return false;

            // The list is in creation order, so iEi is the first piece of the first curve and iEj
            // the last piece of the last curve.
            iEi = myElemList.First();
            iEj = myElemList.Last();
            bMeshSuccess = true;
            return true;
        }

        // beta angle in degrees, as the import sets it back (RvtToolMgt: "Cross-Section Rotation", PlaceColumn turns by angle - 90)
        private double GetAngle()
        {
            LocationPoint lp = pe?.Location as LocationPoint;
            // A point-placed element turns its rotation from radians to degrees and adds 90, so a
            // rotation of 0 gives 90 and a rotation of π/2 gives 180.
            if (lp != null)
                return lp.Rotation * 180.0 / Math.PI + 90.0;

            Parameter rot = pe?.LookupParameter("Cross-Section Rotation");
            // Without a point location, the parameter value is only converted from radians to
            // degrees, so π/4 gives 45.
            if (rot != null)
                return rot.AsDouble() * 180.0 / Math.PI;

            return 0.0;
        }

        // *MEMBER row: iKey, ELEM, bREVERSE, AELEM1, ... (read back by MgtCompareMember)
        public void WriteMember(int index, ref StringBuilder sb)
        {
            if (myElemList.Count == 0)
                return;

            // The index is zero-based and written one-based; for index 0 and elements 5, 6, 7 the
            // row reads "   1, 5, NO, 6, 7".
            sb.AppendFormat(CultureInfo.InvariantCulture, "   {0}, {1}, NO", index + 1, myElemList[0]);
            for (int i = 1; i < myElemList.Count; i++)
                sb.AppendFormat(CultureInfo.InvariantCulture, ", {0}", myElemList[i]);
            sb.Append("\n");
        }
    }
}
