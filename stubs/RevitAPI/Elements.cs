// Stand-in for Revit's model elements (Autodesk.Revit.DB): materials and assets, families, levels, grids, walls, floors and their types.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB.Structure;

namespace Autodesk.Revit.DB
{
	public enum MaterialAspect { Appearance = 0, Structural = 1, Thermal = 2 }
	public enum StructuralAssetClass { Undefined = 0, Basic = 1, Generic = 2, Metal = 3, Concrete = 4, Wood = 5, Liquid = 6, Gas = 7, Plastic = 8 }
	public enum StructuralBehavior { Isotropic = 0, Orthotropic = 1, TransverseIsotropic = 2 }
	public enum ThermalMaterialType { Undefined = 0, Solid = 1, Liquid = 2, Gas = 3 }
	public enum MaterialFunctionAssignment { None = 0, Structure = 1, Substrate = 2, Insulation = 3, Finish1 = 4, Finish2 = 5, Membrane = 100, StructuralDeck = 200 }
	public enum WallKind { Unknown = -1, Basic = 0, Curtain = 1, Stacked = 2 }
	public enum StructuralReleaseType { Fixed = 0, Pinned = 1, BendingMoment = 2, UserDefined = 3 }

	public class StructuralAsset
	{
		public StructuralAsset(string name, StructuralAssetClass structuralAssetClass) { Name = name; StructuralAssetClass = structuralAssetClass; }

		public string Name { get; set; }
		public StructuralAssetClass StructuralAssetClass { get; set; }
		public StructuralBehavior Behavior { get; set; }
		public XYZ YoungModulus { get; set; } = new XYZ();
		public XYZ PoissonRatio { get; set; } = new XYZ();
		public XYZ ShearModulus { get; set; } = new XYZ();
		public XYZ ThermalExpansionCoefficient { get; set; } = new XYZ();
		public double Density { get; set; }

		public void SetYoungModulus(double v) => YoungModulus = new XYZ(v, v, v);
		public void SetPoissonRatio(double v) => PoissonRatio = new XYZ(v, v, v);
		public void SetShearModulus(double v) => ShearModulus = new XYZ(v, v, v);
		public void SetThermalExpansionCoefficient(double v) => ThermalExpansionCoefficient = new XYZ(v, v, v);
		public StructuralAsset Copy() => (StructuralAsset)MemberwiseClone();
	}

	public class ThermalAsset
	{
		public ThermalAsset(string name, ThermalMaterialType thermalMaterialType) { Name = name; ThermalMaterialType = thermalMaterialType; }

		public string Name { get; set; }
		public ThermalMaterialType ThermalMaterialType { get; set; }
		public double SpecificHeat { get; set; }
		public double ThermalConductivity { get; set; }
		public double Density { get; set; }
		public ThermalAsset Copy() => (ThermalAsset)MemberwiseClone();
	}

	public class PropertySetElement : Element
	{
		internal StructuralAsset structural;
		internal ThermalAsset thermal;

		public static PropertySetElement Create(Document document, StructuralAsset structuralAsset) =>
			document.Add(new PropertySetElement { Name = Unique(document, structuralAsset.Name), structural = structuralAsset.Copy() });

		public static PropertySetElement Create(Document document, ThermalAsset thermalAsset) =>
			document.Add(new PropertySetElement { Name = Unique(document, thermalAsset.Name), thermal = thermalAsset.Copy() });

		static string Unique(Document doc, string name)
		{
			if (doc.elements.Values.OfType<PropertySetElement>().Any(p => p.Name == name))
				throw new Exceptions.ArgumentException("The asset name " + name + " is already in use.");
			return name;
		}

		public StructuralAsset GetStructuralAsset() => structural?.Copy();
		public ThermalAsset GetThermalAsset() => thermal?.Copy();
		public void SetStructuralAsset(StructuralAsset structuralAsset) => structural = structuralAsset.Copy();
		public void SetThermalAsset(ThermalAsset thermalAsset) => thermal = thermalAsset.Copy();
	}

	public class Material : Element
	{
		public Material() { category = BuiltInCategory.OST_Materials; }

		public string MaterialClass { get; set; } = "";
		public string MaterialCategory { get; set; } = "";
		public ElementId StructuralAssetId { get; internal set; } = ElementId.InvalidElementId;
		public ElementId ThermalAssetId { get; internal set; } = ElementId.InvalidElementId;

		public static ElementId Create(Document document, string name)
		{
			if (string.IsNullOrEmpty(name) || document.elements.Values.OfType<Material>().Any(m => m.Name == name))
				throw new Exceptions.ArgumentException("The material name is empty or already in use.");
			return document.Add(new Material { Name = name }).Id;
		}

		public void SetMaterialAspectByPropertySet(MaterialAspect aspect, ElementId propertySetId)
		{
			if (aspect == MaterialAspect.Structural)
				StructuralAssetId = propertySetId;
			else if (aspect == MaterialAspect.Thermal)
				ThermalAssetId = propertySetId;
		}

		/// <summary>
		/// Only MaterialClass and the structural and thermal asset ids are carried over, so
		/// MaterialCategory and parameters start blank. Revit's Duplicate copies the material's
		/// properties.
		/// </summary>
		public Material Duplicate(string name) => Document.GetElement(Create(Document, name)) is Material m
			? Set(m, MaterialClass, StructuralAssetId, ThermalAssetId) : null;

		static Material Set(Material m, string cls, ElementId s, ElementId t) { m.MaterialClass = cls; m.StructuralAssetId = s; m.ThermalAssetId = t; return m; }
	}

	public class Family : Element
	{
		internal BuiltInCategory familyCategory = BuiltInCategory.INVALID;

		public Category FamilyCategory => familyCategory == BuiltInCategory.INVALID ? null : Document.Settings.Categories[familyCategory];
		/// <summary>
		/// Always false in this stub, whereas Revit returns true for in-place families.
		/// </summary>
		public bool IsInPlace => false;
		/// <summary>
		/// Always true in this stub, whereas Revit returns false for families that cannot be opened
		/// for editing.
		/// </summary>
		public bool IsEditable => true;

		public ISet<ElementId> GetFamilySymbolIds() =>
			new SortedSet<ElementId>(Document.elements.Values.OfType<FamilySymbol>().Where(s => s.familyId == Id).Select(s => s.Id));
	}

	public class FamilySymbol : ElementType
	{
		internal ElementId familyId = ElementId.InvalidElementId;
		internal bool active = true;

		public Family Family => Document.GetElement(familyId) as Family;
		public override Category Category => Family?.FamilyCategory;
		public new string FamilyName => Family?.Name ?? "";
		public ParameterMap ParametersMap => new ParameterMap(parms);
		// a type is active once activated or once an instance of it exists
		public bool IsActive => active || Document.elements.Values.OfType<FamilyInstance>().Any(i => i.typeId == Id);
		public void Activate() => active = true;

		public override ElementType Duplicate(string name)
		{
			var s = (FamilySymbol)base.Duplicate(name);
			s.active = false;
			return s;
		}

		internal override bool SameKind(Element other) => ((FamilySymbol)other).familyId == familyId;
		internal override bool DependsOn(ElementId id) => familyId == id;
	}

	public class Instance : Element
	{
	}

	public class FamilyInstance : Instance
	{
		internal StructuralType structuralType;
		internal Curve curve;
		internal XYZ point;
		internal double rotation;
		internal ElementId hostId = ElementId.InvalidElementId;

		public FamilySymbol Symbol { get => Document.GetElement(typeId) as FamilySymbol; set => typeId = (value ?? throw new Exceptions.ArgumentNullException("Symbol")).Id; }
		public StructuralType StructuralType => structuralType;
		public Element Host => Document.GetElement(hostId);
		public ElementId StructuralMaterialId { get => IdParam(BuiltInParameter.STRUCTURAL_MATERIAL_PARAM); set => SetParam(BuiltInParameter.STRUCTURAL_MATERIAL_PARAM, value); }
		public override string Name { get => Symbol?.Name ?? ""; set { } }
		public override Category Category => Symbol?.Category;
		public override Location Location => curve != null ? new LocationCurve(this) : point != null ? new LocationPoint(this) : (Location)null;

		// the member line: the location curve, or for a vertical column its point between the base and top levels with their offsets
		internal Curve MemberCurve()
		{
			if (curve != null)
				return curve;
			var bl = Document.GetElement(IdParam(BuiltInParameter.FAMILY_BASE_LEVEL_PARAM)) as Level;
			var tl = Document.GetElement(IdParam(BuiltInParameter.FAMILY_TOP_LEVEL_PARAM)) as Level;
			if (point == null || bl == null || tl == null)
				return null;
			return Line.CreateBound(new XYZ(point.X, point.Y, bl.Elevation + DoubleParam(BuiltInParameter.FAMILY_BASE_LEVEL_OFFSET_PARAM)),
				new XYZ(point.X, point.Y, tl.Elevation + DoubleParam(BuiltInParameter.FAMILY_TOP_LEVEL_OFFSET_PARAM)));
		}

		internal override List<XYZ> Points()
		{
			Curve c = MemberCurve();
			return c != null ? new List<XYZ> { c.GetEndPoint(0), c.GetEndPoint(1) } : point != null ? new List<XYZ> { point } : null;
		}

		internal override bool InView => true;
		internal override bool DependsOn(ElementId id) => typeId == id || hostId == id;

		// a new start or end level offset moves that end of the beam to the reference level elevation plus the offset
		internal override void ParameterChanged(Parameter p, object old)
		{
			int end = p.bip == BuiltInParameter.STRUCTURAL_BEAM_END0_ELEVATION ? 0 : p.bip == BuiltInParameter.STRUCTURAL_BEAM_END1_ELEVATION ? 1 : -1;
			var lvl = Document.GetElement(IdParam(BuiltInParameter.INSTANCE_REFERENCE_LEVEL_PARAM)) as Level;
			if (end < 0 || curve == null || lvl == null)
				return;
			XYZ[] e = { curve.GetEndPoint(0), curve.GetEndPoint(1) };
			e[end] = new XYZ(e[end].X, e[end].Y, lvl.Elevation + (double)p.value);
			curve = Line.CreateBound(e[0], e[1]);
		}

		internal override void Transform(Func<XYZ, XYZ> f, double rotationAboutZ)
		{
			if (curve != null)
				curve = Line.CreateBound(f(curve.GetEndPoint(0)), f(curve.GetEndPoint(1)));
			if (point != null)
				point = f(point);
			rotation += rotationAboutZ;
		}

		internal void SetLocationCurve(Curve c)
		{
			curve = c;
			var lvl = Document.GetElement(IdParam(BuiltInParameter.INSTANCE_REFERENCE_LEVEL_PARAM)) as Level;
			if (lvl != null && get_Parameter(BuiltInParameter.STRUCTURAL_BEAM_END0_ELEVATION) != null) {
				SetParam(BuiltInParameter.STRUCTURAL_BEAM_END0_ELEVATION, c.GetEndPoint(0).Z - lvl.Elevation);
				SetParam(BuiltInParameter.STRUCTURAL_BEAM_END1_ELEVATION, c.GetEndPoint(1).Z - lvl.Elevation);
			}
		}

		// places an instance with the parameters Revit gives a new beam, brace or column, and its analytical member
		internal static FamilyInstance Place(Document doc, FamilySymbol symbol, StructuralType st, Curve curve, XYZ point, Level level, Element host)
		{
			if (!symbol.IsActive)
				throw new Exceptions.ArgumentException("The symbol is not active.");
			var fi = doc.Add(new FamilyInstance { typeId = symbol.Id, structuralType = st, curve = curve, point = curve == null ? point : null, hostId = host?.Id ?? ElementId.InvalidElementId });
			fi.Defaults(level);
			if (st != StructuralType.NonStructural)
				AnalyticalMember.For(fi);
			return fi;
		}

		// the instance parameters of a structural member that are not set yet; the level defaults to the nearest one
		internal void Defaults(Level level)
		{
			Level Near(double z) => level ?? Document.elements.Values.OfType<Level>().OrderBy(l => Math.Abs(l.Elevation - z)).FirstOrDefault();
			void Def(BuiltInParameter bip, object v) { if (get_Parameter(bip) == null) SetParam(bip, v); }

			Def(BuiltInParameter.STRUCTURAL_MATERIAL_PARAM, Symbol.get_Parameter(BuiltInParameter.STRUCTURAL_MATERIAL_PARAM)?.AsElementId() ?? ElementId.InvalidElementId);
			if (structuralType == StructuralType.Column && curve == null) {
				Level b = Near(point.Z);
				Level top = Document.elements.Values.OfType<Level>().Where(l => l.Elevation > b.Elevation).OrderBy(l => l.Elevation).FirstOrDefault();
				Def(BuiltInParameter.FAMILY_BASE_LEVEL_PARAM, b.Id);
				Def(BuiltInParameter.FAMILY_TOP_LEVEL_PARAM, (top ?? b).Id);
				Def(BuiltInParameter.FAMILY_BASE_LEVEL_OFFSET_PARAM, 0.0);
				Def(BuiltInParameter.FAMILY_TOP_LEVEL_OFFSET_PARAM, top == null ? 10.0 : 0.0);
			}
			else if ((structuralType == StructuralType.Beam || structuralType == StructuralType.Brace) && curve != null) {
				Level r = Near(curve.GetEndPoint(0).Z);
				Def(BuiltInParameter.INSTANCE_REFERENCE_LEVEL_PARAM, r?.Id ?? ElementId.InvalidElementId);
				Def(BuiltInParameter.STRUCTURAL_BEAM_END0_ELEVATION, curve.GetEndPoint(0).Z - (r?.Elevation ?? 0.0));
				Def(BuiltInParameter.STRUCTURAL_BEAM_END1_ELEVATION, curve.GetEndPoint(1).Z - (r?.Elevation ?? 0.0));
				Def(BuiltInParameter.Y_JUSTIFICATION, (int)YJustification.Origin);
				Def(BuiltInParameter.Z_JUSTIFICATION, (int)ZJustification.Top);
				Def(BuiltInParameter.Y_OFFSET_VALUE, 0.0);
				Def(BuiltInParameter.Z_OFFSET_VALUE, 0.0);
				Def(BuiltInParameter.STRUCTURAL_BEND_DIR_ANGLE, 0.0);
			}
		}
	}

	public class Location
	{
	}

	public class LocationCurve : Location
	{
		readonly FamilyInstance owner;
		internal LocationCurve(FamilyInstance owner) { this.owner = owner; }

		public Curve Curve { get => owner.curve; set => owner.SetLocationCurve(value); }
	}

	public class LocationPoint : Location
	{
		readonly FamilyInstance owner;
		internal LocationPoint(FamilyInstance owner) { this.owner = owner; }

		public XYZ Point { get => owner.point; set => owner.point = value; }
		public double Rotation => owner.rotation;
	}

	public class Level : Element
	{
		public Level() { category = BuiltInCategory.OST_Levels; }

		public double Elevation { get; set; }
		/// <summary>
		/// Equals Elevation in this stub. Revit gives ProjectElevation relative to the project and
		/// Elevation relative to the level type's elevation base, so the two can differ there.
		/// </summary>
		public double ProjectElevation => Elevation;

		// a new level named "Level n" with the first n not in use
		public static Level Create(Document document, double elevation)
		{
			int n = 1;
			while (document.elements.Values.OfType<Level>().Any(l => l.Name == "Level " + n))
				n++;
			return document.Add(new Level { Elevation = elevation, Name = "Level " + n });
		}

		internal override bool InView => true;
	}

	public class Grid : Element
	{
		public Grid() { category = BuiltInCategory.OST_Grids; }

		public Curve Curve { get; internal set; }
		public bool IsCurved => !(Curve is Line);

		internal override List<XYZ> Points() => new List<XYZ> { Curve.GetEndPoint(0), Curve.GetEndPoint(1) };
		internal override bool InView => true;
	}

	public class Group : Element
	{
		public Group() { category = BuiltInCategory.OST_IOSModelGroups; }
	}

	public class CompoundStructureLayer
	{
		public CompoundStructureLayer() { }
		public CompoundStructureLayer(double width, MaterialFunctionAssignment function, ElementId materialId) { Width = width; Function = function; MaterialId = materialId; }

		public double Width { get; set; }
		public MaterialFunctionAssignment Function { get; set; }
		public ElementId MaterialId { get; set; } = ElementId.InvalidElementId;
		internal CompoundStructureLayer Copy() => (CompoundStructureLayer)MemberwiseClone();
	}

	public class CompoundStructure
	{
		internal List<CompoundStructureLayer> layers;

		public static CompoundStructure CreateSimpleCompoundStructure(IList<CompoundStructureLayer> layers) =>
			new CompoundStructure { layers = layers.Select(l => l.Copy()).ToList() };

		public int LayerCount => layers.Count;
		// the first structure layer, -1 when there is none
		public int StructuralMaterialIndex => layers.FindIndex(l => l.Function == MaterialFunctionAssignment.Structure);

		public IList<CompoundStructureLayer> GetLayers() => layers.Select(l => l.Copy()).ToList();
		public void SetLayers(IList<CompoundStructureLayer> newLayers) => layers = newLayers.Select(l => l.Copy()).ToList();
		public ElementId GetMaterialId(int layerIdx) => Layer(layerIdx).MaterialId;
		public void SetMaterialId(int layerIdx, ElementId materialId) => Layer(layerIdx).MaterialId = materialId;
		public double GetLayerWidth(int layerIdx) => Layer(layerIdx).Width;
		public void SetLayerWidth(int layerIdx, double width) => Layer(layerIdx).Width = width;
		public double GetWidth() => layers.Sum(l => l.Width);

		CompoundStructureLayer Layer(int i)
		{
			if (i < 0 || i >= layers.Count)
				throw new Exceptions.ArgumentOutOfRangeException("layerIdx");
			return layers[i];
		}

		internal CompoundStructure Copy() => CreateSimpleCompoundStructure(layers);
	}

	public class HostObjAttributes : ElementType
	{
		internal CompoundStructure structure = new CompoundStructure { layers = new List<CompoundStructureLayer>() };

		public CompoundStructure GetCompoundStructure() => structure.Copy();
		public void SetCompoundStructure(CompoundStructure structure) => this.structure = structure.Copy();
		// the structural layer's material
		internal ElementId MaterialId => structure.StructuralMaterialIndex < 0 ? ElementId.InvalidElementId : structure.GetMaterialId(structure.StructuralMaterialIndex);
	}

	public class WallType : HostObjAttributes
	{
		public WallType() { AddCalc(BuiltInParameter.WALL_ATTR_WIDTH_PARAM, 0.0, e => ((WallType)e).Width); }

		public WallKind Kind { get; internal set; } = WallKind.Basic;
		public double Width => structure.GetWidth();
	}

	public class FloorType : HostObjAttributes
	{
		public FloorType() { AddCalc(BuiltInParameter.FLOOR_ATTR_DEFAULT_THICKNESS_PARAM, 0.0, e => ((FloorType)e).structure.GetWidth()); }

		/// <summary>
		/// Always false in this stub, whereas Revit returns true for foundation slab types.
		/// </summary>
		public bool IsFoundationSlab => false;
	}

	public class HostObject : Element
	{
		internal List<XYZ> outline = new List<XYZ>();
		internal List<List<XYZ>> openings = new List<List<XYZ>>();

		public override string Name { get => Document.GetElement(typeId)?.Name ?? ""; set { } }
		/// <summary>
		/// The options are ignored, and the geometry is one flat face on the outline with the
		/// openings as inner loops and no thickness. Revit returns closed solids for walls and
		/// floors.
		/// </summary>
		public override GeometryElement get_Geometry(Options options) => new GeometryElement(new List<GeometryObject> { new Solid(new List<Face> { Face(outline, openings) }) });

		internal static PlanarFace Face(List<XYZ> outer, List<List<XYZ>> holes) =>
			new PlanarFace(new[] { outer }.Concat(holes).Select(Loop).ToList());

		internal static CurveLoop Loop(List<XYZ> pts)
		{
			var loop = new CurveLoop();
			for (int i = 0; i < pts.Count; i++)
				loop.Append(Line.CreateBound(pts[i], pts[(i + 1) % pts.Count]));
			return loop;
		}

		internal override List<XYZ> Points() => outline;
		internal override bool InView => true;
		internal override bool DependsOn(ElementId id) => typeId == id;

		internal override void Transform(Func<XYZ, XYZ> f, double rotationAboutZ)
		{
			outline = outline.Select(f).ToList();
			openings = openings.Select(o => o.Select(f).ToList()).ToList();
		}
	}

	public class Wall : HostObject
	{
		public Wall() { category = BuiltInCategory.OST_Walls; }

		public WallType WallType { get => Document.GetElement(typeId) as WallType; set => typeId = (value ?? throw new Exceptions.ArgumentNullException("WallType")).Id; }
		public double Width => WallType.Width;
	}

	public class Floor : HostObject
	{
		public Floor() { category = BuiltInCategory.OST_Floors; }

		public FloorType FloorType { get => Document.GetElement(typeId) as FloorType; set => typeId = (value ?? throw new Exceptions.ArgumentNullException("FloorType")).Id; }
	}

	public class FamilyParameter
	{
		internal FamilyParameter(Definition definition, StorageType storageType, bool isInstance) { Definition = definition; StorageType = storageType; IsInstance = isInstance; }

		public Definition Definition { get; }
		public StorageType StorageType { get; }
		public bool IsInstance { get; }
	}

	public class FamilyType
	{
		readonly Dictionary<string, Parameter> values;
		internal FamilyType(FamilySymbol symbol) { Name = symbol.Name; values = symbol.parms.GroupBy(p => p.Definition.Name).ToDictionary(g => g.Key, g => g.First()); }

		public string Name { get; }
		public bool HasValue(FamilyParameter familyParameter) => values.ContainsKey(familyParameter.Definition.Name);
		public double? AsDouble(FamilyParameter familyParameter) => Get(familyParameter, StorageType.Double) ? values[familyParameter.Definition.Name].AsDouble() : (double?)null;
		public int? AsInteger(FamilyParameter familyParameter) => Get(familyParameter, StorageType.Integer) ? values[familyParameter.Definition.Name].AsInteger() : (int?)null;
		public string AsString(FamilyParameter familyParameter) => Get(familyParameter, StorageType.String) ? values[familyParameter.Definition.Name].AsString() : null;
		public ElementId AsElementId(FamilyParameter familyParameter) => Get(familyParameter, StorageType.ElementId) ? values[familyParameter.Definition.Name].AsElementId() : null;

		bool Get(FamilyParameter fp, StorageType st) => values.TryGetValue(fp.Definition.Name, out Parameter p) && p.StorageType == st;
	}

	public class FamilyTypeSet : IEnumerable
	{
		internal readonly List<FamilyType> items = new List<FamilyType>();
		public int Size => items.Count;
		public IEnumerator GetEnumerator() => items.GetEnumerator();
	}

	public class FamilyParameterSet : IEnumerable
	{
		internal readonly List<FamilyParameter> items = new List<FamilyParameter>();
		public int Size => items.Count;
		public IEnumerator GetEnumerator() => items.GetEnumerator();
	}

	// the family editor's view of a loaded family: its types and their (type) parameters
	public class FamilyManager
	{
		internal FamilyManager(Family family)
		{
			List<FamilySymbol> symbols = family.GetFamilySymbolIds().Select(id => (FamilySymbol)family.Document.GetElement(id)).ToList();
			foreach (FamilySymbol s in symbols)
				Types.items.Add(new FamilyType(s));
			foreach (Parameter p in symbols.SelectMany(s => s.parms).GroupBy(p => p.Definition.Name).Select(g => g.First()))
				Parameters.items.Add(new FamilyParameter(p.Definition, p.StorageType, false));
			CurrentType = Types.items.FirstOrDefault();
		}

		public FamilyTypeSet Types { get; } = new FamilyTypeSet();
		public FamilyParameterSet Parameters { get; } = new FamilyParameterSet();
		public FamilyType CurrentType { get; }
		public FamilyParameter get_Parameter(string name) => Parameters.items.FirstOrDefault(p => p.Definition.Name == name);
	}

	public class Connector
	{
		public ConnectorSet AllRefs { get; } = new ConnectorSet();
		public Element Owner { get; internal set; }
	}

	public class ConnectorSet : IEnumerable
	{
		internal readonly List<Connector> items = new List<Connector>();
		public int Size => items.Count;
		public IEnumerator GetEnumerator() => items.GetEnumerator();
	}

	public class ConnectorManager
	{
		public ConnectorSet Connectors { get; } = new ConnectorSet();
		public Element Owner { get; internal set; }
	}
}
