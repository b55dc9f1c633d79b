/*
 * Meshes the analytical face of a member into 2D elements. Boundary curves and edges crossing the
 * face are split at shared parameters. The resulting nodes are projected into scaled UV space, and
 * a Mesher builds triangles and quads that are stored in ExptDatabase. The static
 * ExCmdRvt2DALVITIX.ixmgr map links members: MakeMesh reads normalized split parameters stored per
 * edge curve by earlier calls and records its own split points there, so members meshed later
 * reuse the same nodes along shared curves. After a successful MakeMesh, myElemList holds element
 * numbers that the Write methods turn into text records.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using cm2wrapper;
using Gen;

namespace DALVITIX
{
    internal class Member2D : Member
    {
        public Member2D()
            : base()
        {
            InnerNodes = new List<int>();
            InnerEdges = new List<InnerEdge>();

            // Duplicate checks for inner edges go through this comparer, so AddInnerEdge ignores
            // an edge whose member and curve both match one already added.
            InnerEdgeEqualityComparer comparer = new InnerEdgeEqualityComparer();
            InnerEdgeFilter = new HashSet<InnerEdge>(comparer);
        }


        /// <summary>
        /// Node numbers lying inside the face; each is also in Nodes, and MakeMesh hands them to
        /// the Mesher as inner nodes.
        /// </summary>
        private List<int> InnerNodes { get; set; }
        /// <summary>
        /// InnerEdges keeps insertion order, while InnerEdgeFilter holds the same items only for
        /// quick duplicate lookups in AddInnerEdge.
        /// </summary>
        private List<InnerEdge> InnerEdges { get; set; }
        private HashSet<InnerEdge> InnerEdgeFilter { get; set; }

        public class InnerEdge
        {
            public Member member { get; set; }
            public Curve curve { get; set; }

            public InnerEdge()
            {
                member = null;
                curve = null;
            }
            public InnerEdge(Member mb, Curve cv)
            {
                member = mb;
                curve = cv;
            }
        }
        private class InnerEdgeEqualityComparer : IEqualityComparer<InnerEdge>
        {
            public bool Equals(InnerEdge x, InnerEdge y)
            {
                return x.member == y.member &&
                    x.curve == y.curve;
            }

            /// <summary>
            /// The hash depends only on the member's element id, so every edge of one member lands
            /// in the same bucket and Equals decides; member must be non-null here.
            /// </summary>
            public int GetHashCode(InnerEdge obj)
            {
                return obj.member.ae.Id.Value.GetHashCode();
            }
        }

        /// <summary>
        /// Registers the node both in Nodes and as an inner node, so it takes part in meshing and
        /// is also passed to the Mesher as an interior point.
        /// </summary>
        public void AddInnerNode(int NodeIndex)
        {
            Nodes.Add(NodeIndex);
            InnerNodes.Add(NodeIndex);
        }
        public int GetInnerNodeCount()
        {
            return InnerNodes.Count;
        }
        /// <summary>
        /// InnerNodeIndex is a position in InnerNodes (0 to GetInnerNodeCount() - 1), not a node
        /// number; an index out of that range throws.
        /// </summary>
        public int GetInnerNodeKey(int InnerNodeIndex)
        {
            return InnerNodes[InnerNodeIndex];
        }

        /// <summary>
        /// Pairs already present by member and curve are dropped, so InnerEdges holds each pair
        /// once, in first-added order.
        /// </summary>
        public void AddInnerEdge(Member mb, Curve cv)
        {
            InnerEdge ie = new InnerEdge(mb, cv);
            if (InnerEdgeFilter.Contains(ie))
                return;

            InnerEdges.Add(ie);
            InnerEdgeFilter.Add(ie);
        }

        /// <summary>
        /// Keeps, in input order, the points whose projection onto c is closer than ZERO_TOL;
        /// points for which Project returns null are skipped.
        /// </summary>
        public void FindPointsOnMe(Curve c, List<XYZ> points, out List<XYZ> OnMe)
        {
            OnMe = new List<XYZ>();
            foreach (XYZ p in points)
            {
                IntersectionResult result = c.Project(p);
                if (result == null) continue;
                if (result.Distance < ZERO_TOL)
                    OnMe.Add(p);
            }
        }

        /// <summary>
        /// A point counts as internal only when it projects onto f within ZERO_TOL, its UV lies
        /// inside the face, and the projection does not land on an edge.
        /// </summary>
        public bool IsInternalPoint(Face f, XYZ p)
        {
            var intersectionRes = f.Project(p);
            if (intersectionRes != null && intersectionRes.Distance < ZERO_TOL && f.IsInside(intersectionRes.UVPoint))
            {
                try
                {
                    // A non-null EdgeObject means the projection hit an edge of the face, so the
                    // point is on the outline, not inside.
                    if (intersectionRes.EdgeObject != null)
                    {
                        return false;
                    }

                    return true;
                }
                catch (Autodesk.Revit.Exceptions.InvalidOperationException)
                {
                    // An InvalidOperationException while reading EdgeObject is treated as not on
                    // an edge, so the point counts as internal.
                    return true;
                }
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// Tests whether curve c runs through the face interior by sampling two points at one and
        /// two thirds of its raw parameter range; for example, parameters 0 to 6 give samples at 2
        /// and 4. The second sample is tried only when the first fails the on-face test.
        /// </summary>
        public bool HasInternalPoint(Face f, Curve c)
        {
            double param = c.GetEndParameter(0);
            double diff = (c.GetEndParameter(1) - param) / 3.0;

            XYZ p1 = c.Evaluate(param + diff, false);
            XYZ p2 = c.Evaluate(param + diff * 2.0, false);

            var intersectionRes = f.Project(p1);
            if (intersectionRes != null && intersectionRes.Distance < ZERO_TOL && f.IsInside(intersectionRes.UVPoint))
            {
                try
                {
                    // If the first sample lies on the face but on an edge, false is returned
                    // without testing the second sample.
                    if (intersectionRes.EdgeObject != null)
                    {
                        return false;
                    }

                    return true;
                }
                catch (Autodesk.Revit.Exceptions.InvalidOperationException)
                {
                    return true;
                }
            }
            else
            {
                var resTwo = f.Project(p2);
                if (resTwo != null && resTwo.Distance < ZERO_TOL && f.IsInside(resTwo.UVPoint))
                {
                    try
                    {
                        if (resTwo.EdgeObject != null)
                        {
                            return false;
                        }

                        return true;
                    }
                    catch (Autodesk.Revit.Exceptions.InvalidOperationException)
                    {
                        return true;
                    }
                }
                else
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Fills Nodes and VEdges with boundary segments, meshes the face and records element
        /// numbers in myElemList. Returns false when amFace is null or the Mesher fails. points are
        /// candidate nodes; edges are curves checked for crossings with the boundary and for
        /// passing through the face.
        /// </summary>
        public override bool MakeMesh(List<XYZ> points, List<Curve> edges)
        {
            if (amFace == null)
                return false;

            // Each boundary curve is split at normalized parameters from three sources: input
            // points on it, split points stored in ixmgr for curves touching it, and intersections
            // with edges.
            foreach (Curve c in amCurves)
            {
                List<XYZ> pOnMe = new List<XYZ>();
                List<double> @params = new List<double>();

                foreach (XYZ p in points)
                {
                    var res = c.Project(p);
                    if (res == null) continue;
                    if (res.Distance < ZERO_TOL)
                    {
                        pOnMe.Add(p);
                        // Parameters are kept normalized (0 to 1) so values from every source can
                        // be merged and sorted on one scale.
                        @params.Add(c.ComputeNormalizedParameter(res.Parameter));
                    }
                }

                // ixmgr holds split parameters recorded by members meshed earlier; reusing them
                // puts this member's nodes at the same places, so shared curves connect.
                foreach (var pair in ExCmdRvt2DALVITIX.ixmgr)
                {
                    if (c.Intersect(pair.Key) != SetComparisonResult.Disjoint)
                    {
                        foreach (double p in pair.Value)
                        {
                            double p2 = p;
                            // Stored values outside 0 to 1 by less than ZERO_TOL are clamped to
                            // that end, and larger excursions are dropped; for example, 1.0 plus a
                            // tiny error becomes 1.0, while 1.3 is skipped.
                            if (p < 0.0)
                            {
                                if (Math.Abs(p) > ZERO_TOL)
                                    continue;
                                p2 = 0d;
                            }
                            if (p > 1.0)
                            {
                                if (Math.Abs(p - 1.0) > ZERO_TOL)
                                    continue;
                                p2 = 1d;
                            }

                            // The parameter belongs to pair.Key, not to c, so the point is
                            // evaluated on the stored curve and then projected onto c to get c's
                            // parameter.
                            XYZ ip = pair.Key.Evaluate(p2, true);
                            var res = c.Project(ip);
                            if (res == null) continue;

                            if (res.Distance < ZERO_TOL)
                            {
                                pOnMe.Add(ip);
                                @params.Add(c.ComputeNormalizedParameter(res.Parameter));
                            }
                        }
                    }
                }
                foreach (Curve cv in edges)
                {
                    if (c.Intersect(cv) != SetComparisonResult.Disjoint)
                    {
                        IntersectionResultArray irArray;
                        SetComparisonResult res = c.Intersect(cv, out irArray);
                        // Only Overlap or Subset results add points; each intersection point's
                        // parameter on c comes from projecting it back onto c.
                        if (res == SetComparisonResult.Overlap || res == SetComparisonResult.Subset)
                        {
                            for (int ai = 0; ai < irArray.Size; ai++)
                            {
                                IntersectionResult ir = irArray.get_Item(ai);
                                pOnMe.Add(ir.XYZPoint);

                                var pro = c.Project(ir.XYZPoint);
                                @params.Add(c.ComputeNormalizedParameter(pro.Parameter));
                            }
                        }
                    }
                }

                // Last add
                pOnMe.Add(c.GetEndPoint(0));
                pOnMe.Add(c.GetEndPoint(1));


                double start = c.GetEndParameter(0);
                double end = c.GetEndParameter(1);

                double startNormalizedParam = c.ComputeNormalizedParameter(start);
                double endNormalizedParam = c.ComputeNormalizedParameter(end);

                // The end parameters are added unconditionally, so the curve is covered from start
                // to end even when nothing else lies on it.
                @params.Add(startNormalizedParam);
                @params.Add(endNormalizedParam);

                // Distinct removes only exact duplicates. Sorting orders the breakpoints along c,
                // and the list as left by FilterParams and DivideParamInterval is what the segment
                // loop walks.
                List<double> overlapfilteredParams = @params.Distinct().ToList();
                overlapfilteredParams.Sort();
                FilterParams(overlapfilteredParams);

                DivideParamInterval(overlapfilteredParams, c);

                List<int> oneMemberNodes = new List<int>();
                // Each pair of consecutive parameters becomes one boundary segment; for example,
                // parameters 0, 0.4 and 1 yield the segments 0 to 0.4 and 0.4 to 1.
                for (int i = 0; i < overlapfilteredParams.Count - 1; i++)
                {
                    XYZ start1 = c.Evaluate(overlapfilteredParams[i], true);
                    XYZ end1 = c.Evaluate(overlapfilteredParams[i + 1], true);
                    
                    int n1 = ExptDatabase.cmdNode.addNode(start1.X, start1.Y, start1.Z);
                    int n2 = ExptDatabase.cmdNode.addNode(end1.X, end1.Y, end1.Z);

                    // When addNode returns one number for both ends, the two points map to the
                    // same node, and the segment is skipped so no zero-length edge is added.
                    if (n1 == n2) 
                        continue;

                    Nodes.Add(n1); Nodes.Add(n2);
                    oneMemberNodes.Add(n1); oneMemberNodes.Add(n2);

                    Tuple<int, int> vedge = new Tuple<int, int>(n1, n2);
                    AddVirtualEdge(ref vedge);
                }
                var filteredOneMemberNodes = oneMemberNodes.Distinct().ToList();
                // Writes this curve's nodes back into ixmgr for every edge they lie on, as
                // normalized parameters of that edge, so later members and the edge loop below
                // split those edges at the same nodes.
                foreach (Curve cv in edges)
                {
                    if (c.Intersect(cv) != SetComparisonResult.Disjoint)
                    {
                        foreach (int n in filteredOneMemberNodes)
                        {
                            XYZ p = ExptDatabase.cmdNode.getPointByNodeNumber(n);
                            var resCurveProject = cv.Project(p);
                            if (resCurveProject == null)
                                continue;

                            if (resCurveProject.Distance < ZERO_TOL)
                            {

                                double NPARAM = cv.ComputeNormalizedParameter(resCurveProject.Parameter);

                                if (ExCmdRvt2DALVITIX.ixmgr.ContainsKey(cv))
                                {
                                    List<double> p_list;
                                    ExCmdRvt2DALVITIX.ixmgr.TryGetValue(cv, out p_list);
                                    // The exact-equality check stops identical values from
                                    // repeating in the stored list; values that differ only
                                    // slightly can still build up.
                                    if (!p_list.Exists((double e) => e == NPARAM))
                                    {
                                        p_list.Add(NPARAM);
                                    }
                                }
                                else
                                {
                                    List<double> p_list = new List<double>();
                                    p_list.Add(NPARAM);
                                    ExCmdRvt2DALVITIX.ixmgr.Add(cv, p_list);
                                }
                            }
                        }
                    }
                }
            }

            // Edges that pass through the face interior are added as segments inside the face.
            // They are split at the parameters stored for them in ixmgr or, when none exist, only
            // at 0 and 1.
            foreach (Curve c in edges)
            {
                if (HasInternalPoint(amFace, c))
                {
                    List<double> _params;
                    if (ExCmdRvt2DALVITIX.ixmgr.TryGetValue(c, out _params) == false)
                    {
                        _params = new List<double>();
                        _params.Add(0.0); _params.Add(1.0);
                    }

                    FilterParams(_params);

                    DivideParamInterval(_params, c);

                    List<int> oneMemberNodes = new List<int>();
                    for (int i = 0; i < _params.Count - 1; i++)
                    {
                        XYZ start2 = c.Evaluate(_params[i], true); 
                        int n1 = ExptDatabase.cmdNode.addNode(start2.X, start2.Y, start2.Z);

                        XYZ end2 = c.Evaluate(_params[i + 1], true);
                        int n2 = ExptDatabase.cmdNode.addNode(end2.X, end2.Y, end2.Z);

                        if (n1 == n2)
                            continue;

                        Nodes.Add(n1); Nodes.Add(n2);
                        oneMemberNodes.Add(n1); oneMemberNodes.Add(n2);

                        Tuple<int, int> vedge = new Tuple<int, int>(n1, n2);
                        AddVirtualEdge(ref vedge);
                    }
                    var filteredOneMemberNodes = oneMemberNodes.Distinct().ToList();
                    // As for boundary curves, this edge's nodes are recorded in ixmgr, so members
                    // meshed later split the same edge at the same points.
                    foreach (int n in filteredOneMemberNodes)
                    {
                        XYZ p = ExptDatabase.cmdNode.getPointByNodeNumber(n);
                        var resCurveProject = c.Project(p);
                        if (resCurveProject == null)
                            continue;

                        if (resCurveProject.Distance < ZERO_TOL)
                        {
                            double NPARAM = c.ComputeNormalizedParameter(resCurveProject.Parameter);

                            if (ExCmdRvt2DALVITIX.ixmgr.ContainsKey(c))
                            {
                                List<double> p_list;
                                ExCmdRvt2DALVITIX.ixmgr.TryGetValue(c, out p_list);
                                if (!p_list.Exists((double e) => e == NPARAM))
                                {
                                    p_list.Add(NPARAM);
                                }
                            }
                            else
                            {
                                List<double> p_list = new List<double>();
                                p_list.Add(NPARAM);
                                ExCmdRvt2DALVITIX.ixmgr.Add(c, p_list);
                            }
                        }
                    }
                }
            }
            // Input points lying inside the face become inner nodes; points on its outline are
            // left to the boundary segments.
            foreach (XYZ p in points)
            {
                if (IsInternalPoint(amFace, p))
                {
                    int node = ExptDatabase.cmdNode.addNode(p.X, p.Y, p.Z);
                    Nodes.Add(node);
                    InnerNodes.Add(node);
                }
            }

            // Mesher coordinates are UV values scaled to approximate real lengths, so element
            // sizes along U and V follow the 3D face.
            double UFactor, UFactorReverse, VFactor, VFactorReverse;
            CalcUVFactor(out UFactor, out UFactorReverse, out VFactor, out VFactorReverse);

            // Node, edge and inner-node lists can hold repeats gathered from several curves;
            // Distinct collapses them before Mesher indices are assigned.
            List<int> NS = Nodes.Distinct().ToList();
            List<Tuple<int, int>> BS = VEdges.Distinct().ToList();
            List<int> IS = InnerNodes.Distinct().ToList();

            Dictionary<int, int> runtimeNodeMapForFacade = new Dictionary<int, int>();
            Dictionary<int, int> runtimeNodeMapReverseForFacade = new Dictionary<int, int>();
            List<XYZ> nodes3d = new List<XYZ>();

            List<UVPoint> nodesUvm = new List<UVPoint>();

            // Each node gets the next Mesher index. The forward map converts boundaries and inner
            // nodes to those indices, and the reverse map converts Mesher output back to node
            // numbers.
            foreach (int n in NS)
            {
                // Negative node numbers are skipped, as are nodes whose projection throws or
                // returns null; any boundary using such a node is then dropped below.
                if (n < 0)
                    continue;

                XYZ p3d = ExptDatabase.cmdNode.getPointByNodeNumber(n);

                IntersectionResult res;
                try
                {
                    res = amFace.Project(p3d);
                }
                catch (Exception)
                {
                    continue;
                }


                if (res != null)
                {
                    runtimeNodeMapForFacade.Add(n, nodesUvm.Count);
                    runtimeNodeMapReverseForFacade.Add(nodesUvm.Count, n);
                    nodes3d.Add(p3d);

                    nodesUvm.Add(new UVPoint(res.UVPoint.U * UFactor, res.UVPoint.V * VFactor));
                }
            }

            List<Tuple<int, int>> boundaries = new List<Tuple<int, int>>();
            foreach (Tuple<int, int> b in BS)
            {
                // A boundary edge is kept only when both of its ends received a Mesher index.
                if (runtimeNodeMapForFacade.ContainsKey(b.Item1) 
                    && runtimeNodeMapForFacade.ContainsKey(b.Item2))
                {
                    Tuple<int, int> q = new Tuple<int, int>(runtimeNodeMapForFacade[b.Item1], runtimeNodeMapForFacade[b.Item2]);
                    boundaries.Add(q);
                }
            }

            List<int> innerNodesUvm = new List<int>();
            foreach (int s in IS)
            {
                if (runtimeNodeMapForFacade.ContainsKey(s))
                {
                    innerNodesUvm.Add(runtimeNodeMapForFacade[s]);
                }
            }

            Mesher m = new Mesher();
            m.Initialize((int)ae.Id.Value);
            m.SetNodes(nodesUvm);
            m.SetNodes3D(nodes3d);
            m.SetBoundaries(boundaries);
            m.SetInnerNodes(innerNodesUvm);

            // meshElems and free_edge_elems are passed in empty and read back after Run, which
            // means the Mesher fills them.
            List<Tuple<int, int, int, int>> meshElems = new List<Tuple<int, int, int, int>>();
            m.SetElems(meshElems);
            List<Tuple<int, int>> free_edge_elems = new List<Tuple<int, int>>();
            m.SetFreeEdgeElems(free_edge_elems);

            // Entries in nodesUvm past this count after Run are nodes the Mesher added, and they
            // need new node numbers.
            int previousMshPointCount = nodesUvm.Count;

            bMeshSuccess = m.Run();

            if (bMeshSuccess)
            {

                for (int i = previousMshPointCount; i < nodesUvm.Count; i++)
                {
                    // Scaling by the reverse factors turns Mesher coordinates back into face UV
                    // before the 3D point is evaluated; for example, with UFactor 0.5 a Mesher u
                    // of 3 becomes a face u of 6.
                    UV uv_ = new UV(nodesUvm[i].u * UFactorReverse, nodesUvm[i].v * VFactorReverse);
                    XYZ result = amFace.Evaluate(uv_);

                    int nNode = ExptDatabase.cmdNode.addNode(result.X, result.Y, result.Z);
                    runtimeNodeMapReverseForFacade.Add(i, nNode);
                }
                foreach (Tuple<int, int, int, int> e in meshElems)
                {
                    int n1, n2, n3, n4 = 0;
                    n1 = runtimeNodeMapReverseForFacade[e.Item1];
                    n2 = runtimeNodeMapReverseForFacade[e.Item2];
                    n3 = runtimeNodeMapReverseForFacade[e.Item3];

                    int newElemNum = 0;

                    // An Item4 of -1 marks a triangle; any other value is the fourth node of a
                    // quad.
                    if (e.Item4 == -1)
                    {
                        newElemNum = ExptDatabase.cmdElement.addElement(eElemType, iMatl, iThik, n1, n2, n3, 1, 1);
                        // A return of -1 means addElement created nothing, so the existing element
                        // on the same nodes is looked up instead; only newly created elements get
                        // an IDMAP entry.
                        if (newElemNum == -1)
                        {
                            newElemNum = ExptDatabase.cmdElement.getElementNumber(eElemType, n1, n2, n3, 0);
                        }
                        else
                        {
                            // ID MAP
                            ExptDatabase.IDs.Add(new IDMAP(SourceElement.Id, newElemNum, "element"));
                        }
                    }
                    else
                    {
                        n4 = runtimeNodeMapReverseForFacade[e.Item4];
                        newElemNum = ExptDatabase.cmdElement.addElement(eElemType, iMatl, iThik, n1, n2, n3, n4, 1, 1);
                        if (newElemNum == -1)
                        {
                            newElemNum = ExptDatabase.cmdElement.getElementNumber(eElemType, n1, n2, n3, n4);
                        }
                        else
                        {
                            ExptDatabase.IDs.Add(new IDMAP(SourceElement.Id, newElemNum, "element"));
                        }
                    }
                    // myElemList follows meshElems order, so its index equals the Mesher element
                    // index used in free_edge_elems.
                    myElemList.Add(newElemNum);
                }
                foreach (Tuple<int,int> et in free_edge_elems)
                {
                    // Item1 is translated from a Mesher element index to an element number; Item2
                    // is copied unchanged.
                    int n1 = myElemList[et.Item1];
                    int f_e = et.Item2;
                    myFreeEdgeElemList.Add(new Tuple<int, int>(n1, f_e));
                }
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Estimates 3D length per unit U and per unit V by sampling six points along the middle
        /// line of the bounding box at fifths of the range and summing chord lengths. Example: U
        /// from 0 to 10 gives a UV spacing of 2 and a UV length of 10; a 3D length of 5 makes
        /// UFactor 0.5 and UFactorReverse 2.
        /// </summary>
        private void CalcUVFactor(out double UFactor, out double UFactorReverse, out double VFactor, out double VFactorReverse)
        {
            BoundingBoxUV bbox = amFace.GetBoundingBox();

            double uDist = (bbox.Max.U - bbox.Min.U) / 5.0;
            double mean = (bbox.Max.V + bbox.Min.V) * 0.5;

            List<UV> uvs = new List<UV>();
            List<XYZ> pts = new List<XYZ>();

            for (int i = 0; i < 6; ++i)
            {
                UV uv = new UV(bbox.Min.U + uDist * i, mean);
                uvs.Add(uv);

                XYZ p = amFace.Evaluate(uv);
                pts.Add(p);
            }
            double sumUVDist = 0.0;
            double sumXYZDist = 0.0;

            for (int i = 0; i < uvs.Count - 1; ++i)
            {
                sumUVDist += uvs[i].DistanceTo(uvs[i + 1]);
                sumXYZDist += pts[i].DistanceTo(pts[i + 1]);
            }

            // A face with a zero U range makes both sums zero, so UFactor becomes NaN.
            UFactor = sumXYZDist / sumUVDist;
            UFactorReverse = 1.0 / UFactor;

            // The V factor is sampled the same way, along the line through the middle of the U
            // range.
            double vDist = (bbox.Max.V - bbox.Min.V) / 5.0;
            double vmean = (bbox.Max.U + bbox.Min.U) * 0.5;

            List<UV> uvs2 = new List<UV>();
            List<XYZ> pts2 = new List<XYZ>();
            for (int i = 0; i < 6; ++i)
            {
                UV uv = new UV(vmean, bbox.Min.V + vDist * i);
                uvs2.Add(uv);

                XYZ p = amFace.Evaluate(uv);
                pts2.Add(p);
            }
            double sumUVDist2 = 0.0;
            double sumXYZDist2 = 0.0;

            for (int i = 0; i < uvs2.Count - 1; ++i)
            {
                sumUVDist2 += uvs2[i].DistanceTo(uvs2[i + 1]);
                sumXYZDist2 += pts2[i].DistanceTo(pts2[i + 1]);
            }

            VFactor = sumXYZDist2 / sumUVDist2;
            VFactorReverse = 1.0 / VFactor;
        }

        /// <summary>
        /// Writes one line per element in myElemList with the member index and cleaned source name;
        /// negative numbers are skipped, and elements whose shape check is Nonpass get a ';;;'
        /// prefix.
        /// </summary>
        public void WriteDomainElements(int iMemberIndex, MgtCmdElement cmdElem, ref StringBuilder sb)
        {
            if (myElemList.Count == 0)
                return;

            string name = Utils.RemoveMgtReservedChars(SourceElement.Name);

            foreach (int n in myElemList)
            {
                if (n < 0)
                    continue;
                if (cmdElem.getElement(n).m_cesr == Gen.CheckElemShapeResult.Nonpass)
                {
                    sb.Append(";;;");
                }
                sb.AppendFormat("   {0}, {1}, {2}, {3}\n", n, 1, iMemberIndex, name);
            }
        }

        /// <summary>
        /// Writes one sub-domain record for the member, carrying its structural role code and a
        /// name built from the element name and member index.
        /// </summary>
        public void WriteSubDomain(int iMemberIndex, ref StringBuilder sb)
        {
            if (myElemList.Count == 0)
                return;

            string name = Utils.RemoveMgtReservedChars(SourceElement.Name);
            // myMib is built the same way in WriteMainDomain, so the two records match through
            // this string; a change here must be made in both places.
            string myMib = string.Format("{0}_{1}", SourceElement.Name, iMemberIndex);
            myMib = Utils.RemoveMgtReservedChars(myMib);

            // etype - 1:보, 2:바닥, 3:벽
            int etype;
            // Roles other than floor and wall fall back to 1.
            switch (ae.StructuralRole)
            {
                case (AnalyticalStructuralRole.StructuralRoleFloor):
                    etype = 2;
                    break;
                case (AnalyticalStructuralRole.StructuralRoleWall):
                    etype = 3;
                    break;
                default:
                    etype = 1;
                    break;
            }

            sb.AppendFormat("   {0}, {1}, {2}, {3}, {4}, {5}, {6}, {7}, {8}, {9}, {10}, {11}, {12}, {13}, {14}, {15}, {16}, {17}\n",
                        iMemberIndex, name, etype, 0, 90, 1, "YES", 0, myMib, "NO", 0, 0, 0, 0, 0, 0, 0, 0);
        }

        /// <summary>
        /// Writes the main-domain record that pairs the myMib name with the member's material and
        /// thickness numbers; nothing is written when the member has no elements.
        /// </summary>
        public void WriteMainDomain(int iMemberIndex, ref StringBuilder sb)
        {
            if (myElemList.Count == 0)
                return;

            string myMib = string.Format("{0}_{1}", SourceElement.Name, iMemberIndex);
            myMib = Utils.RemoveMgtReservedChars(myMib);

            sb.AppendFormat("   {0}, {1}, {2}, {3}, {4}\n", myMib, 4, iMatl, iThik, 0);
        }

    }
}
