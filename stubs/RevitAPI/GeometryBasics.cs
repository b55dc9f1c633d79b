// Stand-in for Revit's geometry basics (Autodesk.Revit.DB): points, vectors, boxes, geometry containers and intersection results.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
	public class XYZ
	{
		public double X { get; }
		public double Y { get; }
		public double Z { get; }

		public XYZ() { }
		public XYZ(double x, double y, double z) { X = x; Y = y; Z = z; }

		public static XYZ BasisX => new XYZ(1, 0, 0);
		public static XYZ BasisZ => new XYZ(0, 0, 1);

		public double DistanceTo(XYZ p) => (this - p).GetLength();
		public double GetLength() => Math.Sqrt(DotProduct(this));
		public double DotProduct(XYZ p) => X * p.X + Y * p.Y + Z * p.Z;
		public XYZ CrossProduct(XYZ p) => new XYZ(Y * p.Z - Z * p.Y, Z * p.X - X * p.Z, X * p.Y - Y * p.X);
		public XYZ Normalize() { double l = GetLength(); return l == 0 ? this : this / l; }
		public bool IsAlmostEqualTo(XYZ p) => DistanceTo(p) < 1e-9;

		public static XYZ operator +(XYZ a, XYZ b) => new XYZ(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
		public static XYZ operator -(XYZ a, XYZ b) => new XYZ(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
		public static XYZ operator -(XYZ a) => new XYZ(-a.X, -a.Y, -a.Z);
		public static XYZ operator *(XYZ a, double s) => new XYZ(a.X * s, a.Y * s, a.Z * s);
		public static XYZ operator *(double s, XYZ a) => a * s;
		public static XYZ operator /(XYZ a, double s) => new XYZ(a.X / s, a.Y / s, a.Z / s);

		public override string ToString() => string.Format("({0}, {1}, {2})", X, Y, Z);
	}

	public class UV
	{
		public double U { get; }
		public double V { get; }

		public UV() { }
		public UV(double u, double v) { U = u; V = v; }

		public double DistanceTo(UV p) => Math.Sqrt((U - p.U) * (U - p.U) + (V - p.V) * (V - p.V));
	}

	public class BoundingBoxXYZ
	{
		public XYZ Min { get; set; }
		public XYZ Max { get; set; }
	}

	public class BoundingBoxUV
	{
		public UV Min { get; set; }
		public UV Max { get; set; }

		public BoundingBoxUV(double minU, double minV, double maxU, double maxV) { Min = new UV(minU, minV); Max = new UV(maxU, maxV); }
	}

	public class Outline
	{
		public XYZ MinimumPoint { get; }
		public XYZ MaximumPoint { get; }

		public Outline(XYZ minimumPoint, XYZ maximumPoint) { MinimumPoint = minimumPoint; MaximumPoint = maximumPoint; }
	}

	/// <summary>
	/// Carries no settings in this stub, unlike Revit's Options, which set things such as the
	/// detail level and the view used to extract geometry.
	/// </summary>
	public class Options
	{
	}

	public abstract class GeometryObject
	{
	}

	public class GeometryElement : GeometryObject, IEnumerable<GeometryObject>
	{
		readonly List<GeometryObject> objects;

		internal GeometryElement(IList<GeometryObject> objects) { this.objects = new List<GeometryObject>(objects); }

		public IEnumerator<GeometryObject> GetEnumerator() => objects.GetEnumerator();
		IEnumerator IEnumerable.GetEnumerator() => objects.GetEnumerator();
	}

	public enum SetComparisonResult
	{
		Disjoint = 4,
		Overlap = 8,
		Subset = 16,
		Superset = 32,
		Equal = 64
	}

	public enum FaceIntersectionFaceResult
	{
		NonIntersecting = 0,
		Intersecting = 1
	}

	public class IntersectionResult
	{
		public XYZ XYZPoint { get; internal set; }
		public UV UVPoint { get; internal set; }
		public double Parameter { get; internal set; }
		public double Distance { get; internal set; }
		public Edge EdgeObject { get; internal set; }
	}

	public class IntersectionResultArray
	{
		readonly List<IntersectionResult> items = new List<IntersectionResult>();

		public int Size => items.Count;
		[System.Runtime.CompilerServices.IndexerName("Result")]
		public IntersectionResult this[int index] => items[index];
		public IntersectionResult get_Item(int index) => items[index];
		public IntersectionResultArrayIterator ForwardIterator() => new IntersectionResultArrayIterator(items);
		internal void Append(IntersectionResult result) => items.Add(result);
	}

	public class IntersectionResultArrayIterator
	{
		readonly List<IntersectionResult> items;
		int index = -1;

		internal IntersectionResultArrayIterator(List<IntersectionResult> items) { this.items = items; }

		public bool MoveNext() => ++index < items.Count;
		public object Current => items[index];
	}
}
