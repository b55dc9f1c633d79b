// Stand-in for Revit's faces and solids (Autodesk.Revit.DB): Face, PlanarFace with holes, Edge, EdgeArray, EdgeArrayArray, FaceArray, Solid.
// A planar face is bounded by loops of lines: loop 0 is the outer boundary, the others are holes.
// Its UV is arc length along XVector/YVector from Origin.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
	public abstract class Face : GeometryObject
	{
		public abstract EdgeArrayArray EdgeLoops { get; }
		public abstract IntersectionResult Project(XYZ point);
		public abstract bool IsInside(UV point);
		public abstract XYZ Evaluate(UV point);
		public abstract BoundingBoxUV GetBoundingBox();
		public abstract FaceIntersectionFaceResult Intersect(Face face, out Curve result);
		public abstract SetComparisonResult Intersect(Curve curve, out IntersectionResultArray results);

		public FaceIntersectionFaceResult Intersect(Face face)
		{
			return Intersect(face, out _);
		}
	}

	public class PlanarFace : Face
	{
		const double Tol = Curve.Tol;
		readonly List<List<UV>> polys = new List<List<UV>>();
		readonly EdgeArrayArray edgeLoops = new EdgeArrayArray();

		public XYZ Origin { get; }
		public XYZ XVector { get; }
		public XYZ YVector { get; }
		/// <summary>
		/// In this stub the normal comes from the winding of the outer loop by the right-hand rule,
		/// so a reversed outer loop flips it, while Revit's FaceNormal on a solid's face points out
		/// of the solid.
		/// </summary>
		public XYZ FaceNormal { get; }

		internal PlanarFace(IList<CurveLoop> loops)
		{
			List<XYZ> outer = loops[0].Select(c => c.GetEndPoint(0)).ToList();
			FaceNormal = Newell(outer).Normalize();
			Origin = outer[0];
			XVector = (outer[1] - outer[0]).Normalize();
			YVector = FaceNormal.CrossProduct(XVector);
			foreach (CurveLoop loop in loops)
			{
				polys.Add(loop.Select(c => ToUV(c.GetEndPoint(0))).ToList());
				EdgeArray edges = new EdgeArray();
				foreach (Curve c in loop)
					edges.Append(new Edge(c));
				edgeLoops.Append(edges);
			}
		}

		internal static XYZ Newell(List<XYZ> pts)
		{
			double x = 0, y = 0, z = 0;
			for (int i = 0; i < pts.Count; i++)
			{
				XYZ a = pts[i], b = pts[(i + 1) % pts.Count];
				x += (a.Y - b.Y) * (a.Z + b.Z);
				y += (a.Z - b.Z) * (a.X + b.X);
				z += (a.X - b.X) * (a.Y + b.Y);
			}
			return new XYZ(x, y, z);
		}

		// crossing-number test, points on the boundary excluded
		internal static bool InPolygon(List<UV> poly, UV p)
		{
			bool inside = false;
			for (int i = 0, j = poly.Count - 1; i < poly.Count; j = i++)
				if ((poly[i].V > p.V) != (poly[j].V > p.V) &&
					p.U < (poly[j].U - poly[i].U) * (p.V - poly[i].V) / (poly[j].V - poly[i].V) + poly[i].U)
					inside = !inside;
			return inside;
		}

		internal static bool OnPolygon(List<UV> poly, UV p)
		{
			for (int i = 0, j = poly.Count - 1; i < poly.Count; j = i++)
			{
				UV a = poly[j], b = poly[i];
				double du = b.U - a.U, dv = b.V - a.V;
				double t = Math.Max(0, Math.Min(1, ((p.U - a.U) * du + (p.V - a.V) * dv) / (du * du + dv * dv)));
				if (p.DistanceTo(new UV(a.U + t * du, a.V + t * dv)) < Tol)
					return true;
			}
			return false;
		}

		UV ToUV(XYZ p) => new UV((p - Origin).DotProduct(XVector), (p - Origin).DotProduct(YVector));

		public override EdgeArrayArray EdgeLoops => edgeLoops;

		public override XYZ Evaluate(UV point) => Origin + XVector * point.U + YVector * point.V;

		// inside or on the outer loop, and not strictly inside a hole
		public override bool IsInside(UV point)
		{
			if (polys.Any(p => OnPolygon(p, point)))
				return true;
			return InPolygon(polys[0], point) && !polys.Skip(1).Any(p => InPolygon(p, point));
		}

		public override BoundingBoxUV GetBoundingBox()
		{
			List<UV> o = polys[0];
			return new BoundingBoxUV(o.Min(p => p.U), o.Min(p => p.V), o.Max(p => p.U), o.Max(p => p.V));
		}

		// orthogonal foot point; null when it falls outside the trimmed face
		public override IntersectionResult Project(XYZ point)
		{
			UV uv = ToUV(point);
			if (!IsInside(uv))
				return null;
			XYZ foot = Evaluate(uv);
			Edge edge = null;
			foreach (EdgeArray loop in edgeLoops)
				foreach (Edge e in loop)
					if (edge == null && e.AsCurve().Project(foot).Distance < Tol)
						edge = e;
			return new IntersectionResult { XYZPoint = foot, UVPoint = uv, Distance = point.DistanceTo(foot), EdgeObject = edge };
		}

		// parameter intervals (along dir from p) of a line in the face plane that lie inside or on the face
		List<double[]> Clip(XYZ p, XYZ dir)
		{
			UV p2 = ToUV(p);
			double du = dir.DotProduct(XVector), dv = dir.DotProduct(YVector);
			List<double> ts = new List<double>();
			foreach (List<UV> poly in polys)
				for (int i = 0, j = poly.Count - 1; i < poly.Count; j = i++)
				{
					UV a = poly[j], b = poly[i];
					double eu = b.U - a.U, ev = b.V - a.V;
					double den = du * ev - dv * eu;
					double ta = (a.U - p2.U) * du + (a.V - p2.V) * dv, tb = (b.U - p2.U) * du + (b.V - p2.V) * dv;
					if (Math.Abs(den) < 1e-12 * Math.Sqrt(eu * eu + ev * ev))
					{
						// parallel edge: both its ends are breaks when it lies on the line
						if (Math.Abs((a.U - p2.U) * dv - (a.V - p2.V) * du) < Tol) { ts.Add(ta); ts.Add(tb); }
						continue;
					}
					double s = ((a.U - p2.U) * dv - (a.V - p2.V) * du) / den;
					if (s >= -1e-12 && s <= 1 + 1e-12)
						ts.Add(((a.U - p2.U) * ev - (a.V - p2.V) * eu) / den);
				}
			ts.Sort();
			List<double[]> res = new List<double[]>();
			for (int i = 0; i + 1 < ts.Count; i++)
			{
				if (ts[i + 1] - ts[i] < Tol || !IsInside(ToUV(p + dir * (0.5 * (ts[i] + ts[i + 1])))))
					continue;
				if (res.Count > 0 && Math.Abs(res[res.Count - 1][1] - ts[i]) < Tol)
					res[res.Count - 1][1] = ts[i + 1];
				else
					res.Add(new[] { ts[i], ts[i + 1] });
			}
			return res;
		}

		static List<double[]> Common(List<double[]> x, List<double[]> y)
		{
			List<double[]> res = new List<double[]>();
			foreach (double[] a in x)
				foreach (double[] b in y)
				{
					double lo = Math.Max(a[0], b[0]), hi = Math.Min(a[1], b[1]);
					if (hi - lo > Tol)
						res.Add(new[] { lo, hi });
				}
			return res;
		}

		XYZ Snap(XYZ p, PlanarFace other)
		{
			foreach (EdgeArray loop in edgeLoops.Cast<EdgeArray>().Concat(other.edgeLoops.Cast<EdgeArray>()))
				foreach (Edge e in loop)
					if (e.AsCurve().GetEndPoint(0).DistanceTo(p) < Tol)
						return e.AsCurve().GetEndPoint(0);
			return p;
		}

		// the common line of two faces, bounded to both
		public override FaceIntersectionFaceResult Intersect(Face face, out Curve result)
		{
			// The argument is cast, so a face that is not a PlanarFace throws InvalidCastException
			// in this stub, while Revit intersects faces of any kind.
			PlanarFace f = (PlanarFace)face;
			result = null;
			XYZ dir = FaceNormal.CrossProduct(f.FaceNormal);
			if (dir.GetLength() < 1e-9)
			{
				// coplanar faces meet along a shared stretch of their edges
				if (Math.Abs((f.Origin - Origin).DotProduct(FaceNormal)) > Tol)
					return FaceIntersectionFaceResult.NonIntersecting;
				foreach (EdgeArray l1 in edgeLoops)
					foreach (Edge e1 in l1)
						foreach (EdgeArray l2 in f.edgeLoops)
							foreach (Edge e2 in l2)
							{
								IntersectionResultArray ra;
								e1.AsCurve().Intersect(e2.AsCurve(), out ra);
								if (ra != null && ra.Size == 2 && ra[0].XYZPoint.DistanceTo(ra[1].XYZPoint) > (result == null ? Tol : result.Length))
									result = Line.CreateBound(ra[0].XYZPoint, ra[1].XYZPoint);
							}
			}
			else
			{
				dir = dir.Normalize();
				double h1 = Origin.DotProduct(FaceNormal), h2 = f.Origin.DotProduct(f.FaceNormal), c = FaceNormal.DotProduct(f.FaceNormal);
				XYZ p = (FaceNormal * (h1 - h2 * c) + f.FaceNormal * (h2 - h1 * c)) / (1 - c * c);
				double[] best = null;
				foreach (double[] iv in Common(Clip(p, dir), f.Clip(p, dir)))
					if (best == null || iv[1] - iv[0] > best[1] - best[0])
						best = iv;
				if (best != null)
					result = Line.CreateBound(Snap(p + dir * best[0], f), Snap(p + dir * best[1], f));
			}
			return result == null ? FaceIntersectionFaceResult.NonIntersecting : FaceIntersectionFaceResult.Intersecting;
		}

		// a line piercing the face: Overlap and the point; a line lying in the face: Subset and the ends of its parts inside
		public override SetComparisonResult Intersect(Curve curve, out IntersectionResultArray results)
		{
			results = null;
			XYZ a = curve.GetEndPoint(0), b = curve.GetEndPoint(1);
			double da = (a - Origin).DotProduct(FaceNormal), db = (b - Origin).DotProduct(FaceNormal);
			double len = curve.Length;
			if (Math.Abs(da) < Tol && Math.Abs(db) < Tol)
			{
				List<double[]> parts = Common(Clip(a, (b - a) / len), new List<double[]> { new[] { 0.0, len } });
				if (parts.Count == 0)
					return SetComparisonResult.Disjoint;
				results = new IntersectionResultArray();
				foreach (double[] iv in parts)
					foreach (double t in iv)
					{
						XYZ p = curve.Evaluate(t < Tol ? 0.0 : len - t < Tol ? 1.0 : t / len, true);
						results.Append(new IntersectionResult { XYZPoint = p, UVPoint = ToUV(p), Parameter = curve.Project(p).Parameter });
					}
				return SetComparisonResult.Subset;
			}
			if ((da > Tol && db > Tol) || (da < -Tol && db < -Tol))
				return SetComparisonResult.Disjoint;
			// The curve is treated as straight between its two end points, both here and in the
			// coplanar case above, unlike Revit, which intersects arcs and other curved edges
			// along their true shape.
			XYZ x = Math.Abs(da) < Tol ? a : Math.Abs(db) < Tol ? b : curve.Evaluate(da / (da - db), true);
			UV uv = ToUV(x);
			if (!IsInside(uv))
				return SetComparisonResult.Disjoint;
			results = new IntersectionResultArray();
			results.Append(new IntersectionResult { XYZPoint = x, UVPoint = uv, Parameter = curve.Project(x).Parameter });
			return SetComparisonResult.Overlap;
		}
	}

	public class Edge : GeometryObject
	{
		readonly Curve curve;

		internal Edge(Curve curve) { this.curve = curve; }

		public Curve AsCurve() => curve;
		// the loops keep their curves in loop order
		public Curve AsCurveFollowingFace(Face faceForDir) => curve;
	}

	public class EdgeArray : IEnumerable
	{
		readonly List<Edge> edges = new List<Edge>();

		internal void Append(Edge edge) => edges.Add(edge);
		public IEnumerator GetEnumerator() => edges.GetEnumerator();
	}

	public class EdgeArrayArray : IEnumerable
	{
		readonly List<EdgeArray> arrays = new List<EdgeArray>();

		public int Size => arrays.Count;
		public EdgeArray this[int index] => arrays[index];
		internal void Append(EdgeArray edgeArray) => arrays.Add(edgeArray);
		public IEnumerator GetEnumerator() => arrays.GetEnumerator();
	}

	public class FaceArray : IEnumerable
	{
		readonly List<Face> faces = new List<Face>();

		internal void Append(Face face) => faces.Add(face);
		public IEnumerator GetEnumerator() => faces.GetEnumerator();
	}

	public class Solid : GeometryObject
	{
		public FaceArray Faces { get; } = new FaceArray();

		internal Solid(IList<Face> faces)
		{
			foreach (Face f in faces)
				Faces.Append(f);
		}
	}
}
