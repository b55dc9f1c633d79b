// Stand-in for Autodesk REX (Autodesk.REX.Framework, REX.*): the assembly resolver hook and the section analysis
// (section type and contour of a parametric family symbol, computed from the symbol's dimension parameters).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using REX.Common.Geometry;
using REX.ContentGenerator.Families;
using REX.ContentGenerator.Geometry;

namespace Autodesk.REX.Framework
{
	public static class REXAssemblies
	{
		// REX libraries are not installed beside the stand-in: nothing to resolve
		public static Assembly Resolve(object sender, ResolveEventArgs args, string versionName, Assembly executing) => null;
	}
}

// namespaces the add-in imports without using a member of them
namespace REX.Geometry.Mathematics { internal static class NamespaceMarker { } }
namespace REX.GeometryLT { internal static class NamespaceMarker { } }
namespace REX.ContentGeneratorLT { internal static class NamespaceMarker { } }

namespace REX.Common.Geometry
{
	public class REXxyz
	{
		public double x, y, z;

		public REXxyz(double x, double y, double z) { this.x = x; this.y = y; this.z = z; }

		public static REXxyz operator -(REXxyz a, REXxyz b) => new REXxyz(a.x - b.x, a.y - b.y, a.z - b.z);
	}

	public class BoundingBoxREXxyz
	{
		public REXxyz Min { get; private set; }
		public REXxyz Max { get; private set; }

		public void AddPoint(REXxyz p)
		{
			Min = Min == null ? new REXxyz(p.x, p.y, p.z) : new REXxyz(Math.Min(Min.x, p.x), Math.Min(Min.y, p.y), Math.Min(Min.z, p.z));
			Max = Max == null ? new REXxyz(p.x, p.y, p.z) : new REXxyz(Math.Max(Max.x, p.x), Math.Max(Max.y, p.y), Math.Max(Max.z, p.z));
		}
	}
}

namespace REX.ContentGenerator.Geometry
{
	// one closed polygon of a section outline
	public class ContourCont
	{
		readonly List<REXxyz> points;

		internal ContourCont(IEnumerable<double[]> uv) { points = uv.Select(p => new REXxyz(p[0], p[1], 0)).ToList(); }

		public List<REXxyz> GetPointList(bool closed)
		{
			List<REXxyz> res = new List<REXxyz>(points);
			if (closed)
				res.Add(points[0]);
			return res;
		}
	}

	public class Contour_Section
	{
		public List<ContourCont> Shape { get; } = new List<ContourCont>();
	}
}

namespace REX.ContentGenerator.Families
{
	public enum ECategoryType
	{
		Column,
		Beam,
		OST_StructConnectionProfiles
	}

	public enum ESectionType
	{
		Unknown,
		Rectangular,
		CircleSolid,
		CircleHollow,
		CircleHP,
		EccentricCircle,
		IsoscelesTrapezoid,
		Cross,
		Ishape,
		IshapeAsymmetric,
		Tshape,
		Cshape,
		Lshape,
		RegularPolygon,
		ArbitraryParametric,
		ComputedProperties,
		// names of an older REX release, used by the import-side dialog copy
		Rectangle, Square, Hexagon, Trapezoid, Round, Tube, Oval, I_Shape, H_Shape, T_Shape, U_Shape, L_Shape, DoubleAngle
	}

	public class REXFamilyType
	{
	}

	public class REXFamilyType_ParamSection : REXFamilyType
	{
		public REXSectionParamDescription Parameters { get; internal set; }
	}

	// the dimensions the section was recognised from, by parameter name (feet)
	public class REXSectionParamDimensions : Dictionary<string, double>
	{
	}

	public class REXSectionParamDescription
	{
		public REXSectionParamDimensions Dimensions { get; internal set; }
		public ESectionType SectionType { get; internal set; }

		public Contour_Section GetContour(bool start)
		{
			Contour_Section c = new Contour_Section();
			Func<string, double> v = n => Dimensions[n];
			double b, h, tw, tf;
			switch (SectionType)
			{
				case ESectionType.Rectangular:
					b = v("b"); h = v("h");
					c.Shape.Add(new ContourCont(Rect(b, h)));
					if (Dimensions.ContainsKey("t"))
						c.Shape.Add(new ContourCont(Rect(b - 2 * v("t"), h - 2 * v("t"))));
					break;
				case ESectionType.CircleSolid:
				case ESectionType.CircleHP:
					c.Shape.Add(new ContourCont(Circle(v("d") / 2)));
					if (SectionType == ESectionType.CircleHP)
						c.Shape.Add(new ContourCont(Circle(v("d") / 2 - v("t"))));
					break;
				case ESectionType.Ishape:
					b = v("b"); h = v("h"); tw = v("tw"); tf = v("tf");
					c.Shape.Add(new ContourCont(new[] {
						new[] { -b / 2, -h / 2 }, new[] { b / 2, -h / 2 }, new[] { b / 2, -h / 2 + tf }, new[] { tw / 2, -h / 2 + tf },
						new[] { tw / 2, h / 2 - tf }, new[] { b / 2, h / 2 - tf }, new[] { b / 2, h / 2 }, new[] { -b / 2, h / 2 },
						new[] { -b / 2, h / 2 - tf }, new[] { -tw / 2, h / 2 - tf }, new[] { -tw / 2, -h / 2 + tf }, new[] { -b / 2, -h / 2 + tf } }));
					break;
				case ESectionType.Tshape:
					b = v("b"); h = v("h"); tw = v("tw"); tf = v("tf");
					c.Shape.Add(new ContourCont(new[] {
						new[] { -tw / 2, 0.0 }, new[] { tw / 2, 0 }, new[] { tw / 2, h - tf }, new[] { b / 2, h - tf },
						new[] { b / 2, h }, new[] { -b / 2, h }, new[] { -b / 2, h - tf }, new[] { -tw / 2, h - tf } }));
					break;
				case ESectionType.Cshape:
					b = v("b"); h = v("h"); tw = v("tw"); tf = v("tf");
					c.Shape.Add(new ContourCont(new[] {
						new[] { 0.0, 0 }, new[] { b, 0 }, new[] { b, tf }, new[] { tw, tf },
						new[] { tw, h - tf }, new[] { b, h - tf }, new[] { b, h }, new[] { 0, h } }));
					break;
				case ESectionType.Lshape:
					b = v("b"); h = v("h"); tw = v("t");
					c.Shape.Add(new ContourCont(new[] {
						new[] { 0.0, 0 }, new[] { b, 0 }, new[] { b, tw }, new[] { tw, tw }, new[] { tw, h }, new[] { 0, h } }));
					break;
			}
			return c;
		}

		static IEnumerable<double[]> Rect(double b, double h) =>
			new[] { new[] { -b / 2, -h / 2 }, new[] { b / 2, -h / 2 }, new[] { b / 2, h / 2 }, new[] { -b / 2, h / 2 } };

		static IEnumerable<double[]> Circle(double r) =>
			Enumerable.Range(0, 36).Select(i => new[] { r * Math.Cos(i * Math.PI / 18), r * Math.Sin(i * Math.PI / 18) });
	}
}

namespace REX.ContentGenerator
{
	public abstract class REXConversion
	{
		public abstract REXFamilyType GetFamily(Element element, ECategoryType category);
	}
}

namespace REX.ContentGenerator.Converters
{
	public class RVTFamilyConverter : REXConversion
	{
		// dimension names as the Revit structural profile families write them, and the name used here
		static readonly string[][] Aliases =
		{
			new[] { "b", "b", "bf", "B", "Width" },
			new[] { "h", "h", "d", "Ht", "H", "Height", "Depth" },
			new[] { "d", "D", "OD", "Diameter" },
			new[] { "tw", "tw", "Web Thickness" },
			new[] { "tf", "tf", "Flange Thickness" },
			new[] { "t", "t", "tdes", "Wall Thickness" }
		};

		public RVTFamilyConverter(ExternalCommandData commandData, bool showDialogs) { }

		// the type is told by which dimensions the symbol has; the family name tells a tee, channel or angle from an I shape
		public override REXFamilyType GetFamily(Element element, ECategoryType category)
		{
			REXSectionParamDimensions dims = new REXSectionParamDimensions();
			foreach (Parameter p in element.Parameters)
			{
				string[] alias = Aliases.FirstOrDefault(a => a.Skip(1).Contains(p.Definition.Name));
				if (alias != null && p.StorageType == StorageType.Double && !dims.ContainsKey(alias[0]))
					dims[alias[0]] = p.AsDouble();
			}
			if (!dims.ContainsKey("d") && dims.ContainsKey("b") && !dims.ContainsKey("h"))
				dims["d"] = dims["b"];

			string family = ((element as FamilySymbol)?.Family.Name ?? element.Name).ToUpperInvariant();
			Func<string, bool> has = n => dims.ContainsKey(n);
			ESectionType type;
			if (has("b") && has("h") && has("tw") && has("tf"))
				type = family.Contains("TEE") || family.StartsWith("T-") ? ESectionType.Tshape
					: family.Contains("CHANNEL") || family.StartsWith("C-") ? ESectionType.Cshape : ESectionType.Ishape;
			else if (has("b") && has("h") && has("t") && (family.Contains("ANGLE") || family.StartsWith("L-")))
				type = ESectionType.Lshape;
			else if (has("d") && has("t"))
				type = ESectionType.CircleHP;
			else if (has("d"))
				type = ESectionType.CircleSolid;
			else if (has("b") && has("h"))
				type = ESectionType.Rectangular;
			else
				return null;
			return new REXFamilyType_ParamSection { Parameters = new REXSectionParamDescription { Dimensions = dims, SectionType = type } };
		}
	}
}
