// Stand-in for Revit's element basics (Autodesk.Revit.DB): ids, type ids, units, categories, parameters, elements.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Autodesk.Revit.DB
{
	public class ElementId : IComparable<ElementId>
	{
		public static readonly ElementId InvalidElementId = new ElementId(-1L);

		public ElementId(long id) { Value = id; }
		public ElementId(int id) { Value = id; }
		public ElementId(BuiltInCategory id) { Value = (long)id; }
		public ElementId(BuiltInParameter id) { Value = (long)id; }

		public long Value { get; }
		public int IntegerValue => (int)Value;

		public int CompareTo(ElementId other) => Value.CompareTo(other.Value);
		public override bool Equals(object obj) => obj is ElementId o && o.Value == Value;
		public override int GetHashCode() => Value.GetHashCode();
		public override string ToString() => Value.ToString(CultureInfo.InvariantCulture);
		public static bool operator ==(ElementId a, ElementId b) => ReferenceEquals(a, null) ? ReferenceEquals(b, null) : a.Equals(b);
		public static bool operator !=(ElementId a, ElementId b) => !(a == b);
	}

	public class ForgeTypeId
	{
		public ForgeTypeId() { TypeId = ""; }
		public ForgeTypeId(string typeId) { TypeId = typeId ?? ""; }

		public string TypeId { get; }
		public bool Empty() => TypeId.Length == 0;

		public override bool Equals(object obj) => obj is ForgeTypeId o && o.TypeId == TypeId;
		public override int GetHashCode() => TypeId.GetHashCode();
		public override string ToString() => TypeId;
		public static bool operator ==(ForgeTypeId a, ForgeTypeId b) => ReferenceEquals(a, null) ? ReferenceEquals(b, null) : a.Equals(b);
		public static bool operator !=(ForgeTypeId a, ForgeTypeId b) => !(a == b);
	}

	public static class SpecTypeId
	{
		public static ForgeTypeId Length { get; } = new ForgeTypeId("spec:Length");
		public static ForgeTypeId Force { get; } = new ForgeTypeId("spec:Force");
		public static ForgeTypeId Angle { get; } = new ForgeTypeId("spec:Angle");
		public static ForgeTypeId Number { get; } = new ForgeTypeId("spec:Number");
		public static ForgeTypeId Int { get; } = new ForgeTypeId("spec:Integer");
		public static ForgeTypeId String { get; } = new ForgeTypeId("spec:String");

		public static class Reference
		{
			public static ForgeTypeId Material { get; } = new ForgeTypeId("spec:Reference.Material");
			public static ForgeTypeId Element { get; } = new ForgeTypeId("spec:Reference.Element");
		}
	}

	public static class GroupTypeId
	{
		public static ForgeTypeId Geometry { get; } = new ForgeTypeId("group:Geometry");
		public static ForgeTypeId Materials { get; } = new ForgeTypeId("group:Materials");
		public static ForgeTypeId StructuralSectionGeometry { get; } = new ForgeTypeId("group:StructuralSectionGeometry");
		public static ForgeTypeId StructuralAnalysis { get; } = new ForgeTypeId("group:StructuralAnalysis");
		public static ForgeTypeId TranslationIn { get; } = new ForgeTypeId("group:TranslationIn");
		public static ForgeTypeId RotationAbout { get; } = new ForgeTypeId("group:RotationAbout");
		public static ForgeTypeId Constraints { get; } = new ForgeTypeId("group:Constraints");
		public static ForgeTypeId Structural { get; } = new ForgeTypeId("group:Structural");
		public static ForgeTypeId ReleasesMemberForces { get; } = new ForgeTypeId("group:ReleasesMemberForces");
		public static ForgeTypeId Data { get; } = new ForgeTypeId("group:Data");
	}

	public static class UnitTypeId
	{
		public static ForgeTypeId Feet { get; } = U("Feet");
		public static ForgeTypeId Inches { get; } = U("Inches");
		public static ForgeTypeId FeetFractionalInches { get; } = U("FeetFractionalInches");
		public static ForgeTypeId FractionalInches { get; } = U("FractionalInches");
		public static ForgeTypeId Meters { get; } = U("Meters");
		public static ForgeTypeId Centimeters { get; } = U("Centimeters");
		public static ForgeTypeId Millimeters { get; } = U("Millimeters");
		public static ForgeTypeId Newtons { get; } = U("Newtons");
		public static ForgeTypeId Kilonewtons { get; } = U("Kilonewtons");
		public static ForgeTypeId InverseKilonewtons { get; } = U("InverseKilonewtons");
		public static ForgeTypeId Kips { get; } = U("Kips");
		public static ForgeTypeId InverseKips { get; } = U("InverseKips");
		public static ForgeTypeId KilogramsForce { get; } = U("KilogramsForce");
		public static ForgeTypeId TonnesForce { get; } = U("TonnesForce");
		public static ForgeTypeId PoundsForce { get; } = U("PoundsForce");
		public static ForgeTypeId Radians { get; } = U("Radians");
		public static ForgeTypeId Degrees { get; } = U("Degrees");

		internal static ForgeTypeId U(string name) => new ForgeTypeId("unit:" + name);
	}

	public static class UnitUtils
	{
		// internal units: feet, newtons-based force in Revit's kg·ft/s² (1 N = 3.2808399 internal), radians
		static readonly Dictionary<ForgeTypeId, double> perInternal = new Dictionary<ForgeTypeId, double> {
			{ UnitTypeId.Feet, 1 }, { UnitTypeId.Inches, 12 }, { UnitTypeId.FeetFractionalInches, 1 }, { UnitTypeId.FractionalInches, 12 },
			{ UnitTypeId.Meters, 0.3048 }, { UnitTypeId.Centimeters, 30.48 }, { UnitTypeId.Millimeters, 304.8 },
			{ UnitTypeId.Newtons, 0.3048 }, { UnitTypeId.Kilonewtons, 0.0003048 }, { UnitTypeId.Kips, 0.3048 / 4448.2216152605 },
			{ UnitTypeId.KilogramsForce, 0.3048 / 9.80665 }, { UnitTypeId.TonnesForce, 0.3048 / 9806.65 }, { UnitTypeId.PoundsForce, 0.3048 / 4.4482216152605 },
			{ UnitTypeId.Radians, 1 }, { UnitTypeId.Degrees, 180 / Math.PI } };

		/// <summary>
		/// Only units listed in the table convert. Any other unit, including the declared
		/// InverseKilonewtons and InverseKips, throws KeyNotFoundException in this stub, whereas
		/// Revit converts every measurable unit, including those inverse force units.
		/// </summary>
		public static double ConvertFromInternalUnits(double value, ForgeTypeId unitTypeId) => value * perInternal[unitTypeId];
		public static double ConvertToInternalUnits(double value, ForgeTypeId unitTypeId) => value / perInternal[unitTypeId];
	}

	public class FormatOptions
	{
		readonly ForgeTypeId unit;
		public FormatOptions(ForgeTypeId unitTypeId) { unit = unitTypeId; }
		public ForgeTypeId GetUnitTypeId() => unit;
	}

	public class Units
	{
		/// <summary>
		/// Only the Length and Force specs have entries, fixed at feet and kips. GetFormatOptions
		/// on any other spec therefore throws KeyNotFoundException, whereas a Revit Units object
		/// holds format options for every spec.
		/// </summary>
		internal readonly Dictionary<ForgeTypeId, ForgeTypeId> units = new Dictionary<ForgeTypeId, ForgeTypeId> {
			{ SpecTypeId.Length, UnitTypeId.Feet }, { SpecTypeId.Force, UnitTypeId.Kips } };

		public FormatOptions GetFormatOptions(ForgeTypeId specTypeId) => new FormatOptions(units[specTypeId]);
		public void SetFormatOptions(ForgeTypeId specTypeId, FormatOptions options) => units[specTypeId] = options.GetUnitTypeId();
	}

	public enum StorageType { None = 0, Integer = 1, Double = 2, String = 3, ElementId = 4 }

	public enum BuiltInCategory
	{
		INVALID = -1,
		OST_Walls = -2000011,
		OST_Floors = -2000032,
		OST_Levels = -2000240,
		OST_Grids = -2000220,
		OST_Materials = -2000700,
		OST_Views = -2000279,
		OST_IOSModelGroups = -2000095,
		OST_StructuralColumns = -2001330,
		OST_StructuralFraming = -2001320,
		OST_StructConnectionProfiles = -2009030,
		OST_StructConnectionStiffeners = -2009031,
		OST_WallsFinish1 = -2000023,
		OST_WallsFinish2 = -2000024,
		OST_WallsMembrane = -2000025,
		OST_WallsStructure = -2000026,
		OST_WallsSubstrate = -2000027,
		OST_WallsInsulation = -2000028,
		OST_AnalyticalMember = -2009657,
		OST_AnalyticalPanel = -2009661,
		OST_AnalyticalOpening = -2009662,
		OST_AnalyticalLinks = -2009017,
		OST_BoundaryConditions = -2009008,
		OST_PointLoads = -2009002,
		OST_LineLoads = -2009003,
		OST_AreaLoads = -2009004,
		OST_LoadCases = -2009001,
	}

	public enum BuiltInParameter
	{
		INVALID = -1,
		STRUCTURAL_MATERIAL_PARAM = -1001480,
		Y_JUSTIFICATION = -1001490,
		Z_JUSTIFICATION = -1001491,
		Y_OFFSET_VALUE = -1001492,
		Z_OFFSET_VALUE = -1001493,
		STRUCTURAL_BEND_DIR_ANGLE = -1001494,
		STRUCTURAL_BEAM_END0_ELEVATION = -1001495,
		STRUCTURAL_BEAM_END1_ELEVATION = -1001496,
		INSTANCE_REFERENCE_LEVEL_PARAM = -1001497,
		FAMILY_BASE_LEVEL_PARAM = -1001498,
		FAMILY_TOP_LEVEL_PARAM = -1001499,
		FAMILY_BASE_LEVEL_OFFSET_PARAM = -1001500,
		FAMILY_TOP_LEVEL_OFFSET_PARAM = -1001501,
		FLOOR_ATTR_DEFAULT_THICKNESS_PARAM = -1001502,
		WALL_ATTR_WIDTH_PARAM = -1001503,
		STRUCTURAL_ANALYTICAL_PANEL_LEVEL_OFFSET = -1001504,
		BOUNDARY_CONDITIONS_TYPE = -1001510,
		BOUNDARY_DIRECTION_X = -1001511,
		BOUNDARY_DIRECTION_Y = -1001512,
		BOUNDARY_DIRECTION_Z = -1001513,
		BOUNDARY_DIRECTION_ROT_X = -1001514,
		BOUNDARY_DIRECTION_ROT_Y = -1001515,
		BOUNDARY_DIRECTION_ROT_Z = -1001516,
		STRUCTURAL_BC_TYPE_PARAM = BOUNDARY_CONDITIONS_TYPE,
		STRUCTURAL_BC_TRANS_X = BOUNDARY_DIRECTION_X,
		STRUCTURAL_BC_TRANS_Y = BOUNDARY_DIRECTION_Y,
		STRUCTURAL_BC_TRANS_Z = BOUNDARY_DIRECTION_Z,
		STRUCTURAL_BC_ROT_X = BOUNDARY_DIRECTION_ROT_X,
		STRUCTURAL_BC_ROT_Y = BOUNDARY_DIRECTION_ROT_Y,
		STRUCTURAL_BC_ROT_Z = BOUNDARY_DIRECTION_ROT_Z,
		BOUNDARY_RESTRAINT_X = -1001520,
		BOUNDARY_RESTRAINT_Y = -1001521,
		BOUNDARY_RESTRAINT_Z = -1001522,
		BOUNDARY_RESTRAINT_ROT_X = -1001523,
		BOUNDARY_RESTRAINT_ROT_Y = -1001524,
		BOUNDARY_RESTRAINT_ROT_Z = -1001525,
		BOUNDARY_LINEAR_RESTRAINT_X = -1001526,
		BOUNDARY_LINEAR_RESTRAINT_Y = -1001527,
		BOUNDARY_LINEAR_RESTRAINT_Z = -1001528,
		BOUNDARY_LINEAR_RESTRAINT_ROT_X = -1001529,
		BOUNDARY_AREA_RESTRAINT_X = -1001530,
		BOUNDARY_AREA_RESTRAINT_Y = -1001531,
		BOUNDARY_AREA_RESTRAINT_Z = -1001532,
		STRUCTURAL_START_RELEASE = -1001540,
		STRUCTURAL_END_RELEASE = -1001541,
		STRUCTURAL_START_RELEASE_FORCE_X = -1001542,
		STRUCTURAL_START_RELEASE_FORCE_Y = -1001543,
		STRUCTURAL_START_RELEASE_FORCE_Z = -1001544,
		STRUCTURAL_START_RELEASE_MOMENT_X = -1001545,
		STRUCTURAL_START_RELEASE_MOMENT_Y = -1001546,
		STRUCTURAL_START_RELEASE_MOMENT_Z = -1001547,
		STRUCTURAL_END_RELEASE_FORCE_X = -1001548,
		STRUCTURAL_END_RELEASE_FORCE_Y = -1001549,
		STRUCTURAL_END_RELEASE_FORCE_Z = -1001550,
		STRUCTURAL_END_RELEASE_MOMENT_X = -1001551,
		STRUCTURAL_END_RELEASE_MOMENT_Y = -1001552,
		STRUCTURAL_END_RELEASE_MOMENT_Z = -1001553,
		STRUCTURAL_COLUMN_START_RELEASE = -1001560,
		STRUCTURAL_COLUMN_END_RELEASE = -1001561,
		STRUCTURAL_COLUMN_START_RELEASE_FORCE_X = -1001562,
		STRUCTURAL_COLUMN_START_RELEASE_FORCE_Y = -1001563,
		STRUCTURAL_COLUMN_START_RELEASE_FORCE_Z = -1001564,
		STRUCTURAL_COLUMN_START_RELEASE_MOMENT_X = -1001565,
		STRUCTURAL_COLUMN_START_RELEASE_MOMENT_Y = -1001566,
		STRUCTURAL_COLUMN_START_RELEASE_MOMENT_Z = -1001567,
		STRUCTURAL_COLUMN_END_RELEASE_FORCE_X = -1001568,
		STRUCTURAL_COLUMN_END_RELEASE_FORCE_Y = -1001569,
		STRUCTURAL_COLUMN_END_RELEASE_FORCE_Z = -1001570,
		STRUCTURAL_COLUMN_END_RELEASE_MOMENT_X = -1001571,
		STRUCTURAL_COLUMN_END_RELEASE_MOMENT_Y = -1001572,
		STRUCTURAL_COLUMN_END_RELEASE_MOMENT_Z = -1001573,
	}

	public class Definition
	{
		internal Definition(string name, ForgeTypeId group, ForgeTypeId dataType) { Name = name; group_ = group; dataType_ = dataType; }
		readonly ForgeTypeId group_, dataType_;

		public string Name { get; }
		public ForgeTypeId GetGroupTypeId() => group_;
		public ForgeTypeId GetDataType() => dataType_;
	}

	public class Parameter
	{
		internal readonly BuiltInParameter bip;
		internal object value;
		internal Func<Element, object> calc;
		internal Element owner;

		internal Parameter(Element owner, BuiltInParameter bip, string name, StorageType st, ForgeTypeId group, ForgeTypeId dataType, object value)
		{
			this.owner = owner; this.bip = bip; StorageType = st; this.value = value;
			Definition = new Definition(name, group, dataType);
		}

		public Definition Definition { get; }
		public StorageType StorageType { get; }
		public bool IsReadOnly => calc != null;
		public bool HasValue => Value != null;
		/// <summary>
		/// Always false in this stub, whereas Revit returns true for shared parameters.
		/// </summary>
		public bool IsShared => false;
		internal object Value => calc != null ? calc(owner) : value;

		public double AsDouble() => StorageType == StorageType.Double ? (double)Value : 0.0;
		public int AsInteger() => StorageType == StorageType.Integer ? (int)Value : 0;
		public string AsString() => StorageType == StorageType.String ? (string)Value : null;
		public ElementId AsElementId() => StorageType == StorageType.ElementId ? (ElementId)Value ?? ElementId.InvalidElementId : ElementId.InvalidElementId;

		/// <summary>
		/// Gives the raw internal value in invariant culture, so a 3-foot length gives "3". Revit
		/// instead formats the value with the document's display units and unit symbol.
		/// </summary>
		public string AsValueString()
		{
			switch (StorageType) {
				case StorageType.Double: return AsDouble().ToString(CultureInfo.InvariantCulture);
				case StorageType.Integer: return AsInteger().ToString(CultureInfo.InvariantCulture);
				case StorageType.String: return AsString();
				case StorageType.ElementId: return owner.Document.GetElement(AsElementId())?.Name;
			}
			return null;
		}

		public bool Set(double v) => Put(StorageType.Double, v);
		public bool Set(int v) => Put(StorageType.Integer, v);
		public bool Set(string v) => Put(StorageType.String, v);
		public bool Set(ElementId v) => Put(StorageType.ElementId, v);

		bool Put(StorageType st, object v)
		{
			if (st != StorageType || calc != null)
				throw new Exceptions.InvalidOperationException("The parameter is read-only or of another storage type.");
			object old = value;
			value = v;
			owner.ParameterChanged(this, old);
			return true;
		}

		// names, groups and data types of the built-in parameters the callers read by name or by group
		static readonly Dictionary<BuiltInParameter, string> names = new Dictionary<BuiltInParameter, string> {
			{ BuiltInParameter.STRUCTURAL_MATERIAL_PARAM, "Structural Material" }, { BuiltInParameter.STRUCTURAL_BEND_DIR_ANGLE, "Cross-Section Rotation" },
			{ BuiltInParameter.FLOOR_ATTR_DEFAULT_THICKNESS_PARAM, "Default Thickness" }, { BuiltInParameter.WALL_ATTR_WIDTH_PARAM, "Width" } };

		internal static Parameter Make(Element owner, BuiltInParameter bip, object v)
		{
			string n = bip.ToString();
			bool bc = bip <= BuiltInParameter.BOUNDARY_DIRECTION_X && bip >= BuiltInParameter.BOUNDARY_AREA_RESTRAINT_Z;
			ForgeTypeId g = bip == BuiltInParameter.BOUNDARY_CONDITIONS_TYPE ? GroupTypeId.StructuralAnalysis
				: bc && n.Contains("ROT") ? GroupTypeId.RotationAbout : bc ? GroupTypeId.TranslationIn
				: bip == BuiltInParameter.STRUCTURAL_MATERIAL_PARAM ? GroupTypeId.Materials
				: n.Contains("RELEASE") ? GroupTypeId.ReleasesMemberForces : GroupTypeId.Constraints;
			return Make(owner, bip, names.TryGetValue(bip, out string nm) ? nm : n, g, v);
		}

		internal static Parameter Make(Element owner, BuiltInParameter bip, string name, ForgeTypeId group, object v)
		{
			StorageType st = v is double ? StorageType.Double : v is int ? StorageType.Integer : v is string ? StorageType.String : StorageType.ElementId;
			ForgeTypeId dt = st == StorageType.Double ? SpecTypeId.Length : st == StorageType.Integer ? SpecTypeId.Int : st == StorageType.String ? SpecTypeId.String
				: group == GroupTypeId.Materials ? SpecTypeId.Reference.Material : SpecTypeId.Reference.Element;
			return new Parameter(owner, bip, name, st, group, dt, v);
		}

		internal Parameter Copy(Element newOwner) => new Parameter(newOwner, bip, Definition.Name, StorageType, Definition.GetGroupTypeId(), Definition.GetDataType(), value) { calc = calc };
	}

	public class ParameterSet : IEnumerable<Parameter>
	{
		readonly List<Parameter> items;
		internal ParameterSet(IEnumerable<Parameter> items) { this.items = items.ToList(); }

		public int Size => items.Count;
		public bool IsEmpty => items.Count == 0;
		public IEnumerator<Parameter> GetEnumerator() => items.GetEnumerator();
		IEnumerator IEnumerable.GetEnumerator() => items.GetEnumerator();
	}

	public class ParameterMap : IEnumerable<Parameter>
	{
		readonly List<Parameter> items;
		internal ParameterMap(IEnumerable<Parameter> items) { this.items = items.ToList(); }

		public int Size => items.Count;
		public bool Contains(string key) => items.Any(p => p.Definition.Name == key);
		public Parameter this[string key] => items.FirstOrDefault(p => p.Definition.Name == key);
		public IEnumerator<Parameter> GetEnumerator() => items.GetEnumerator();
		IEnumerator IEnumerable.GetEnumerator() => items.GetEnumerator();
	}

	public class Category
	{
		/// <summary>
		/// The name is the enum member without its "OST_" prefix, so OST_StructuralColumns gives
		/// "StructuralColumns", whereas Revit gives the category's display name, "Structural
		/// Columns".
		/// </summary>
		internal Category(BuiltInCategory bic) { Id = new ElementId(bic); Name = bic.ToString().Substring(4); }

		public ElementId Id { get; }
		public string Name { get; }
		public Material Material { get; set; }
		public BuiltInCategory BuiltInCategory => (BuiltInCategory)Id.Value;
	}

	public class Categories : IEnumerable<Category>
	{
		readonly Dictionary<BuiltInCategory, Category> cats = new Dictionary<BuiltInCategory, Category>();

		public Category this[BuiltInCategory bic]
		{
			get {
				if (!cats.TryGetValue(bic, out Category c))
					cats[bic] = c = new Category(bic);
				return c;
			}
		}
		/// <summary>
		/// Enumeration yields only the categories already looked up through the indexer, whereas
		/// Revit's Categories enumerates all top-level categories of the document.
		/// </summary>
		public IEnumerator<Category> GetEnumerator() => cats.Values.GetEnumerator();
		IEnumerator IEnumerable.GetEnumerator() => cats.Values.GetEnumerator();
	}

	public class Settings
	{
		public Categories Categories { get; } = new Categories();
	}

	public class Element
	{
		internal List<Parameter> parms = new List<Parameter>();
		internal BuiltInCategory category = BuiltInCategory.INVALID;
		internal ElementId typeId = ElementId.InvalidElementId;
		string name = "";

		public Document Document { get; internal set; }
		public ElementId Id { get; internal set; }
		public virtual string Name { get => name; set => name = value; }
		public ElementId GroupId { get; internal set; } = ElementId.InvalidElementId;
		public bool IsValidObject => Document != null && Document.GetElement(Id) == this;
		public virtual Category Category => category == BuiltInCategory.INVALID ? null : Document.Settings.Categories[category];
		public virtual Location Location => null;
		public ParameterSet Parameters => new ParameterSet(parms);

		public Parameter get_Parameter(BuiltInParameter parameterId) => parms.FirstOrDefault(p => p.bip == parameterId && p.bip != BuiltInParameter.INVALID);
		public Parameter LookupParameter(string name) => parms.FirstOrDefault(p => p.Definition.Name == name);
		public virtual ElementId GetTypeId() => typeId;
		public virtual GeometryElement get_Geometry(Options options) => null;

		/// <summary>
		/// The view argument is ignored here, whereas Revit gives a view-specific box when a view
		/// is passed. Elements that supply no points give null in this stub.
		/// </summary>
		public BoundingBoxXYZ get_BoundingBox(View view)
		{
			List<XYZ> pts = Points();
			if (pts == null || pts.Count == 0)
				return null;
			return new BoundingBoxXYZ {
				Min = new XYZ(pts.Min(p => p.X), pts.Min(p => p.Y), pts.Min(p => p.Z)),
				Max = new XYZ(pts.Max(p => p.X), pts.Max(p => p.Y), pts.Max(p => p.Z)) };
		}

		// the points that span the element's extent (curve ends, outline corners)
		internal virtual List<XYZ> Points() => null;
		// elements that a filtered collector on a view sees
		internal virtual bool InView => false;
		internal virtual void ParameterChanged(Parameter p, object old) { }
		internal virtual bool DependsOn(ElementId id) => false;
		internal virtual void Transform(Func<XYZ, XYZ> f, double rotationAboutZ) { }

		internal Parameter SetParam(BuiltInParameter bip, object v)
		{
			Parameter p = get_Parameter(bip);
			if (p == null)
				parms.Add(p = Parameter.Make(this, bip, v));
			else
				p.value = v;
			return p;
		}

		internal Parameter AddCalc(BuiltInParameter bip, object sample, Func<Element, object> calc)
		{
			Parameter p = Parameter.Make(this, bip, sample);
			p.calc = calc;
			parms.Add(p);
			return p;
		}

		internal ElementId IdParam(BuiltInParameter bip) => get_Parameter(bip)?.AsElementId() ?? ElementId.InvalidElementId;
		internal double DoubleParam(BuiltInParameter bip) => get_Parameter(bip)?.AsDouble() ?? 0.0;

		internal virtual Element Snapshot()
		{
			Element e = (Element)MemberwiseClone();
			e.parms = parms.Select(p => p.Copy(this)).ToList();
			return e;
		}
	}

	public class ElementType : Element
	{
		internal virtual bool SameKind(Element other) => true;

		/// <summary>
		/// Gives the class name, such as WallType, whereas Revit gives the family name shown in the
		/// interface, such as Basic Wall.
		/// </summary>
		public string FamilyName => GetType().Name;

		public virtual ElementType Duplicate(string name)
		{
			if (Document.elements.Values.Any(x => x.GetType() == GetType() && x.Name == name && SameKind(x)))
				throw new Exceptions.ArgumentException("The name " + name + " is already in use.");
			Element e = Snapshot();
			e.Id = null;
			e.Name = name;
			e.parms = parms.Select(p => p.Copy(e)).ToList();
			return (ElementType)Document.Add(e);
		}
	}

	public class ElementSet : IEnumerable
	{
		readonly List<Element> items = new List<Element>();

		public int Size => items.Count;
		public bool IsEmpty => items.Count == 0;
		public void Insert(Element e) => items.Add(e);
		public IEnumerator GetEnumerator() => items.GetEnumerator();
	}
}
