// Stand-in for Revit's curves (Autodesk.Revit.DB): Curve, bounded Line, CurveLoop, CurveArray, CurveArrArray.
// Curves are compared by reference (they are Dictionary keys in the add-in): Equals is not overridden.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
	public abstract class Curve : GeometryObject
	{
		// coincidence tolerance in feet; the add-in's own on-curve tests use 1e-8
		internal const double Tol = 1e-9;

		public abstract double Length { get; }
		public virtual bool IsBound => true;
		public virtual bool IsCyclic => false;

		public abstract XYZ GetEndPoint(int index);
		public abstract double GetEndParameter(int index);
		public abstract XYZ Evaluate(double parameter, bool normalized);
		public abstract IntersectionResult Project(XYZ point);
		public abstract SetComparisonResult Intersect(Curve curve, out IntersectionResultArray resultArray);

		public double ComputeNormalizedParameter(double parameter)
		{
			double p0 = GetEndParameter(0);
			return (parameter - p0) / (GetEndParameter(1) - p0);
		}

		public SetComparisonResult Intersect(Curve curve)
		{
			return Intersect(curve, out _);
		}
	}

	public class Line : Curve
	{
		readonly XYZ p0, p1;
		readonly double length;

		Line(XYZ start, XYZ end) { p0 = start; p1 = end; length = start.DistanceTo(end); }

		/// <summary>
		/// Any two points are accepted here, even coincident ones, unlike Revit's Line.CreateBound,
		/// which throws when the endpoints are closer than its short-curve tolerance.
		/// </summary>
		public static Line CreateBound(XYZ endpoint1, XYZ endpoint2) => new Line(endpoint1, endpoint2);

		public override double Length => length;

		public override XYZ GetEndPoint(int index) => index == 0 ? p0 : p1;
		// the raw parameter is the distance from the start point
		public override double GetEndParameter(int index) => index == 0 ? 0.0 : length;

		public override XYZ Evaluate(double parameter, bool normalized)
		{
			double t = normalized ? parameter : parameter / length;
			if (t == 0.0) return p0;
			if (t == 1.0) return p1;
			return new XYZ((1 - t) * p0.X + t * p1.X, (1 - t) * p0.Y + t * p1.Y, (1 - t) * p0.Z + t * p1.Z);
		}

		// closest point of the bounded line; the parameter is snapped to the ends
		public override IntersectionResult Project(XYZ point)
		{
			XYZ d = p1 - p0;
			double t = (point - p0).DotProduct(d) / d.DotProduct(d);
			if (t * length < Tol) t = 0.0;
			else if ((1 - t) * length < Tol) t = 1.0;
			XYZ foot = Evaluate(t, true);
			return new IntersectionResult { XYZPoint = foot, Parameter = t == 1.0 ? length : t * length, Distance = point.DistanceTo(foot) };
		}

		internal bool Contains(XYZ point) => Project(point).Distance < Tol;

		public override SetComparisonResult Intersect(Curve curve, out IntersectionResultArray resultArray)
		{
			// Only lines are handled here: any other curve throws an invalid-cast exception,
			// whereas Revit intersects curves of any kind.
			Line other = (Line)curve;
			resultArray = null;
			XYZ d1 = p1 - p0, d2 = other.p1 - other.p0;
			XYZ n = d1.CrossProduct(d2);
			if (n.GetLength() < 1e-9 * length * other.length)
			{
				// parallel: only collinear lines meet; the meeting points are the ends lying on the other line
				if ((other.p0 - p0).CrossProduct(d1).GetLength() / length > Tol)
					return SetComparisonResult.Disjoint;
				bool a0 = other.Contains(p0), a1 = other.Contains(p1), b0 = Contains(other.p0), b1 = Contains(other.p1);
				List<XYZ> pts = new List<XYZ>();
				foreach (XYZ p in new[] { a0 ? p0 : null, a1 ? p1 : null, b0 ? other.p0 : null, b1 ? other.p1 : null })
					if (p != null && !pts.Exists(q => q.DistanceTo(p) < Tol))
						pts.Add(p);
				if (pts.Count == 0)
					return SetComparisonResult.Disjoint;
				resultArray = new IntersectionResultArray();
				foreach (XYZ p in pts)
					resultArray.Append(new IntersectionResult { XYZPoint = p, Parameter = Project(p).Parameter });
				if (pts.Count == 1)
					return SetComparisonResult.Subset;
				if (a0 && a1 && b0 && b1)
					return SetComparisonResult.Equal;
				if (a0 && a1)
					return SetComparisonResult.Subset;
				if (b0 && b1)
					return SetComparisonResult.Superset;
				return SetComparisonResult.Overlap;
			}

			// closest points of the two carrier lines
			XYZ w = p0 - other.p0;
			double a = d1.DotProduct(d1), b = d1.DotProduct(d2), c = d2.DotProduct(d2), dd = d1.DotProduct(w), e = d2.DotProduct(w);
			double den = a * c - b * b;
			double s = (b * e - c * dd) / den, u = (a * e - b * dd) / den;
			double tolS = Tol / length, tolU = Tol / other.length;
			if (s < -tolS || s > 1 + tolS || u < -tolU || u > 1 + tolU)
				return SetComparisonResult.Disjoint;
			XYZ pt;
			if (Math.Abs(s) <= tolS) pt = p0;
			else if (Math.Abs(1 - s) <= tolS) pt = p1;
			else if (Math.Abs(u) <= tolU) pt = other.p0;
			else if (Math.Abs(1 - u) <= tolU) pt = other.p1;
			else pt = Evaluate(s, true);
			if (pt.DistanceTo(other.Evaluate(Math.Min(1, Math.Max(0, u)), true)) > Tol || pt.DistanceTo(Evaluate(Math.Min(1, Math.Max(0, s)), true)) > Tol)
				return SetComparisonResult.Disjoint;
			resultArray = new IntersectionResultArray();
			resultArray.Append(new IntersectionResult { XYZPoint = pt, Parameter = Project(pt).Parameter });
			return SetComparisonResult.Overlap;
		}
	}

	public class CurveLoop : IEnumerable<Curve>
	{
		readonly List<Curve> curves = new List<Curve>();

		/// <summary>
		/// Curves are added without checks here, unlike Revit's CurveLoop.Append, which throws when
		/// the new curve does not start where the previous one ends.
		/// </summary>
		public void Append(Curve curve) => curves.Add(curve);
		public CurveLoopIterator GetCurveLoopIterator() => new CurveLoopIterator(curves);
		public IEnumerator<Curve> GetEnumerator() => curves.GetEnumerator();
		IEnumerator IEnumerable.GetEnumerator() => curves.GetEnumerator();
	}

	public class CurveLoopIterator
	{
		readonly List<Curve> curves;
		int index = -1;

		internal CurveLoopIterator(List<Curve> curves) { this.curves = curves; }

		public bool MoveNext() => ++index < curves.Count;
		public Curve Current => curves[index];
	}

	public class CurveArray : IEnumerable
	{
		readonly List<Curve> curves = new List<Curve>();

		public void Append(Curve curve) => curves.Add(curve);
		public IEnumerator GetEnumerator() => curves.GetEnumerator();
	}

	public class CurveArrArray : IEnumerable
	{
		readonly List<CurveArray> arrays = new List<CurveArray>();

		public void Append(CurveArray curveArray) => arrays.Add(curveArray);
		public IEnumerator GetEnumerator() => arrays.GetEnumerator();
	}
}
