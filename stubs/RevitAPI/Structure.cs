// Stand-in for Revit's structural elements (Autodesk.Revit.DB.Structure): analytical members and panels, boundary conditions, loads, load cases and combinations.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB.Structure
{
	public enum StructuralType { NonStructural = 0, Beam = 1, Brace = 2, Column = 3, Footing = 4, UnknownFraming = 5 }
	public enum YJustification { Left = 0, Center = 1, Origin = 2, Right = 3 }
	public enum ZJustification { Top = 0, Center = 1, Origin = 2, Bottom = 3 }
	public enum AnalyticalFixityState { Fixed = 0, Released = 1 }
	public enum LoadCombinationState { Serviceability = 0, Ultimate = 1 }
	public enum LoadCombinationType { Combination = 0, Envelope = 1 }

	// one role per kind of member; the add-in names the same role in two ways (e.g. PlateFloor and StructuralRoleFloor)
	public enum AnalyticalStructuralRole
	{
		Undefined = -1,
		Beam = 0,
		Column = 1,
		Brace = 3,
		PlateFloor = 5,
		RetainingWall = 6,
		Unset = Undefined,
		StructuralRoleBeam = Beam,
		StructuralRoleColumn = Column,
		StructuralRoleMember = Brace,
		StructuralRoleFloor = PlateFloor,
		StructuralRoleWall = RetainingWall,
	}

	public abstract class AnalyticalElement : Element
	{
		internal ElementId physicalId = ElementId.InvalidElementId;
		internal ElementId materialId = ElementId.InvalidElementId;
		internal AnalyticalStructuralRole? role;

		internal Element Physical => Document.GetElement(physicalId);

		public AnalyticalStructuralRole StructuralRole
		{
			get {
				if (role.HasValue)
					return role.Value;
				switch (Physical) {
					case FamilyInstance fi:
						return fi.StructuralType == StructuralType.Column ? AnalyticalStructuralRole.Column
							: fi.StructuralType == StructuralType.Brace ? AnalyticalStructuralRole.Brace : AnalyticalStructuralRole.Beam;
					case Wall _: return AnalyticalStructuralRole.RetainingWall;
					case Floor _: return AnalyticalStructuralRole.PlateFloor;
				}
				return AnalyticalStructuralRole.Undefined;
			}
			set => role = value;
		}

		// its own material when set, else the physical element's structural material
		public ElementId MaterialId
		{
			get {
				if (materialId != ElementId.InvalidElementId)
					return materialId;
				switch (Physical) {
					case FamilyInstance fi: return fi.StructuralMaterialId;
					case Wall w: return w.WallType?.MaterialId ?? ElementId.InvalidElementId;
					case Floor f: return f.FloorType?.MaterialId ?? ElementId.InvalidElementId;
				}
				return ElementId.InvalidElementId;
			}
			set => materialId = value;
		}

		public virtual Curve GetCurve() => null;

		internal override bool InView => true;
		internal override bool DependsOn(ElementId id) => physicalId == id;
	}

	public class AnalyticalMember : AnalyticalElement
	{
		internal Curve curve;

		public AnalyticalMember() { category = BuiltInCategory.OST_AnalyticalMember; }

		// its own curve once set, else the physical member's line
		public override Curve GetCurve() => curve ?? (Physical as FamilyInstance)?.MemberCurve();
		public void SetCurve(Curve curve) => this.curve = curve;

		internal override List<XYZ> Points()
		{
			Curve c = GetCurve();
			return c == null ? null : new List<XYZ> { c.GetEndPoint(0), c.GetEndPoint(1) };
		}

		internal override void Transform(Func<XYZ, XYZ> f, double rotationAboutZ)
		{
			if (curve != null)
				curve = Line.CreateBound(f(curve.GetEndPoint(0)), f(curve.GetEndPoint(1)));
		}

		internal static AnalyticalMember For(Element physical) => physical.Document.Add(new AnalyticalMember { physicalId = physical.Id });
	}

	public abstract class AnalyticalSurfaceBase : AnalyticalElement
	{
	}

	public class AnalyticalPanel : AnalyticalSurfaceBase
	{
		internal List<XYZ> outline;
		internal List<List<XYZ>> openings;
		internal double? thickness;

		public AnalyticalPanel() { category = BuiltInCategory.OST_AnalyticalPanel; }

		List<XYZ> Outline => outline ?? (Physical as HostObject)?.outline;
		List<List<XYZ>> Openings => openings ?? (Physical as HostObject)?.openings ?? new List<List<XYZ>>();

		// its own thickness when set, else the width of the physical element's type
		public double Thickness
		{
			get => thickness ?? (Physical is Wall w ? w.WallType.Width : Physical is Floor f ? f.FloorType.GetCompoundStructure().GetWidth() : 0.0);
			set => thickness = value;
		}

		public CurveLoop GetOuterContour() => HostObject.Loop(Outline);
		/// <summary>
		/// Always an empty set in this stub, even when the panel has openings, whereas Revit
		/// returns the ids of the panel's analytical openings.
		/// </summary>
		public ISet<ElementId> GetAnalyticalOpeningsIds() => new HashSet<ElementId>();

		// one solid whose first face is the panel's surface with the openings as holes
		public override GeometryElement get_Geometry(Options options) =>
			new GeometryElement(new List<GeometryObject> { new Solid(new List<Face> { HostObject.Face(Outline, Openings) }) });

		internal override List<XYZ> Points() => Outline;

		internal override void Transform(Func<XYZ, XYZ> f, double rotationAboutZ)
		{
			if (outline != null)
				outline = outline.Select(f).ToList();
			if (openings != null)
				openings = openings.Select(o => o.Select(f).ToList()).ToList();
		}
	}

	public class AnalyticalOpening : AnalyticalSurfaceBase
	{
		public AnalyticalOpening() { category = BuiltInCategory.OST_AnalyticalOpening; }
	}

	public class AnalyticalToPhysicalAssociationManager
	{
		readonly Document doc;
		AnalyticalToPhysicalAssociationManager(Document doc) { this.doc = doc; }

		public static AnalyticalToPhysicalAssociationManager GetAnalyticalToPhysicalAssociationManager(Document doc) => new AnalyticalToPhysicalAssociationManager(doc);

		// the physical element of an analytical one, or the analytical element of a physical one
		public ElementId GetAssociatedElementId(ElementId id)
		{
			if (doc.GetElement(id) is AnalyticalElement ae)
				return ae.Physical?.Id ?? ElementId.InvalidElementId;
			return doc.elements.Values.OfType<AnalyticalElement>().FirstOrDefault(a => a.physicalId == id)?.Id ?? ElementId.InvalidElementId;
		}

		public bool HasAssociation(ElementId id) => GetAssociatedElementId(id) != ElementId.InvalidElementId;

		public void AddAssociation(ElementId analyticalElementId, ElementId physicalElementId) =>
			((AnalyticalElement)doc.GetElement(analyticalElementId)).physicalId = physicalElementId;

		public void RemoveAssociation(ElementId id)
		{
			foreach (AnalyticalElement a in doc.elements.Values.OfType<AnalyticalElement>().Where(a => a.Id == id || a.physicalId == id))
				a.physicalId = ElementId.InvalidElementId;
		}
	}

	// point, line or area support on a host analytical element
	public class BoundaryConditions : Element
	{
		internal ElementId hostId = ElementId.InvalidElementId;
		internal XYZ point;
		internal List<List<XYZ>> loops;

		public BoundaryConditions() { category = BuiltInCategory.OST_BoundaryConditions; }

		public XYZ Point => point;
		public ElementId HostElementId => hostId;
		public IList<CurveLoop> GetLoops() => loops.Select(l => l.Count == 2 ? Open(l) : HostObject.Loop(l)).ToList();
		public Curve GetCurve() => loops != null && loops[0].Count == 2 ? Line.CreateBound(loops[0][0], loops[0][1]) : null;

		static CurveLoop Open(List<XYZ> l)
		{
			var c = new CurveLoop();
			c.Append(Line.CreateBound(l[0], l[1]));
			return c;
		}

		// the parameters of a new support of its kind (0 point, 1 line, 2 area): all directions fixed, no spring values
		internal void Init(int kind)
		{
			SetParam(BuiltInParameter.BOUNDARY_CONDITIONS_TYPE, kind);
			BuiltInParameter[] dirs = { BuiltInParameter.BOUNDARY_DIRECTION_X, BuiltInParameter.BOUNDARY_DIRECTION_Y, BuiltInParameter.BOUNDARY_DIRECTION_Z,
				BuiltInParameter.BOUNDARY_DIRECTION_ROT_X, BuiltInParameter.BOUNDARY_DIRECTION_ROT_Y, BuiltInParameter.BOUNDARY_DIRECTION_ROT_Z };
			BuiltInParameter[][] springs = {
				new[] { BuiltInParameter.BOUNDARY_RESTRAINT_X, BuiltInParameter.BOUNDARY_RESTRAINT_Y, BuiltInParameter.BOUNDARY_RESTRAINT_Z,
					BuiltInParameter.BOUNDARY_RESTRAINT_ROT_X, BuiltInParameter.BOUNDARY_RESTRAINT_ROT_Y, BuiltInParameter.BOUNDARY_RESTRAINT_ROT_Z },
				new[] { BuiltInParameter.BOUNDARY_LINEAR_RESTRAINT_X, BuiltInParameter.BOUNDARY_LINEAR_RESTRAINT_Y, BuiltInParameter.BOUNDARY_LINEAR_RESTRAINT_Z,
					BuiltInParameter.BOUNDARY_LINEAR_RESTRAINT_ROT_X },
				new[] { BuiltInParameter.BOUNDARY_AREA_RESTRAINT_X, BuiltInParameter.BOUNDARY_AREA_RESTRAINT_Y, BuiltInParameter.BOUNDARY_AREA_RESTRAINT_Z } };
			foreach (BuiltInParameter d in dirs.Take(kind == 0 ? 6 : kind == 1 ? 4 : 3))
				SetParam(d, 0);
			foreach (BuiltInParameter s in springs[kind])
				SetParam(s, 0.0);
		}

		internal override List<XYZ> Points() => point != null ? new List<XYZ> { point } : loops?.SelectMany(l => l).ToList();
		internal override bool InView => true;
		internal override bool DependsOn(ElementId id) => hostId == id;
	}

	public class LoadNature : Element
	{
	}

	public class LoadUsage : Element
	{
	}

	public class LoadCase : Element
	{
		public LoadCase() { category = BuiltInCategory.OST_LoadCases; }

		public int Number { get; set; }
		public ElementId NatureId { get; set; } = ElementId.InvalidElementId;
	}

	public class LoadComponent
	{
		public LoadComponent(ElementId loadCaseOrCombinationId, double factor) { LoadCaseOrCombinationId = loadCaseOrCombinationId; Factor = factor; }

		public ElementId LoadCaseOrCombinationId { get; set; }
		public double Factor { get; set; }
	}

	public class LoadCombination : Element
	{
		internal List<ElementId> usages = new List<ElementId>();
		internal List<LoadComponent> components = new List<LoadComponent>();

		public LoadCombinationState State { get; set; }
		public LoadCombinationType Type { get; set; }

		public IList<ElementId> GetUsageIds() => usages.ToList();
		public void SetUsageIds(IList<ElementId> usageIds) => usages = usageIds.ToList();
		public IList<LoadComponent> GetComponents() => components.Select(c => new LoadComponent(c.LoadCaseOrCombinationId, c.Factor)).ToList();
		public void SetComponents(IList<LoadComponent> comps) => components = comps.Select(c => new LoadComponent(c.LoadCaseOrCombinationId, c.Factor)).ToList();
		public IList<ElementId> GetCaseAndCombinationIds() => components.Select(c => c.LoadCaseOrCombinationId).ToList();
	}

	public class LoadBase : Element
	{
		internal ElementId hostId = ElementId.InvalidElementId;
		internal ElementId loadCaseId = ElementId.InvalidElementId;

		public ElementId HostElementId => hostId;
		public bool IsHosted => hostId != ElementId.InvalidElementId;
		public ElementId LoadCaseId { get => loadCaseId; set => loadCaseId = value; }
		public string LoadCaseName => Document.GetElement(loadCaseId)?.Name ?? "";
		public bool IsProjected { get; set; }

		internal override bool InView => true;
		internal override bool DependsOn(ElementId id) => hostId == id || loadCaseId == id;
	}

	public class PointLoad : LoadBase
	{
		internal XYZ point;

		public PointLoad() { category = BuiltInCategory.OST_PointLoads; }

		public XYZ Point => point;
		public XYZ ForceVector { get; set; } = new XYZ();
		public XYZ MomentVector { get; set; } = new XYZ();

		internal override List<XYZ> Points() => new List<XYZ> { point };
	}

	public class LineLoad : LoadBase
	{
		internal Curve curve;

		public LineLoad() { category = BuiltInCategory.OST_LineLoads; }

		public XYZ ForceVector1 { get; set; } = new XYZ();
		public XYZ ForceVector2 { get; set; } = new XYZ();
		public XYZ MomentVector1 { get; set; } = new XYZ();
		public XYZ MomentVector2 { get; set; } = new XYZ();
		public bool IsUniform => ForceVector1.IsAlmostEqualTo(ForceVector2) && MomentVector1.IsAlmostEqualTo(MomentVector2);

		// its own line, or the line of the analytical member that hosts it
		public Curve GetCurve() => curve ?? (Document.GetElement(hostId) as AnalyticalElement)?.GetCurve();

		internal override List<XYZ> Points()
		{
			Curve c = GetCurve();
			return c == null ? null : new List<XYZ> { c.GetEndPoint(0), c.GetEndPoint(1) };
		}
	}

	public class AreaLoad : LoadBase
	{
		internal List<List<XYZ>> loops;

		public AreaLoad() { category = BuiltInCategory.OST_AreaLoads; }

		public XYZ ForceVector1 { get; set; } = new XYZ();
		public XYZ ForceVector2 { get; set; } = new XYZ();
		public XYZ ForceVector3 { get; set; } = new XYZ();

		// its own loops, or the outer contour of the panel that hosts it
		public IList<CurveLoop> GetLoops() => loops != null ? loops.Select(HostObject.Loop).ToList()
			: new List<CurveLoop> { ((AnalyticalPanel)Document.GetElement(hostId)).GetOuterContour() };

		internal override List<XYZ> Points() => GetLoops().SelectMany(l => l.Select(c => c.GetEndPoint(0))).ToList();
	}

	public class AnalyticalLinkType : ElementType
	{
		public AnalyticalFixityState TranslationX { get; set; }
		public AnalyticalFixityState TranslationY { get; set; }
		public AnalyticalFixityState TranslationZ { get; set; }
		public AnalyticalFixityState RotationX { get; set; }
		public AnalyticalFixityState RotationY { get; set; }
		public AnalyticalFixityState RotationZ { get; set; }
	}

	public class AnalyticalLink : Element
	{
		internal bool autoGenerated;

		public AnalyticalLink() { category = BuiltInCategory.OST_AnalyticalLinks; }

		public XYZ Start { get; internal set; }
		public XYZ End { get; internal set; }
		public override string Name { get => Document.GetElement(typeId)?.Name ?? ""; set { } }
		public bool IsAutoGenerated() => autoGenerated;

		internal override List<XYZ> Points() => new List<XYZ> { Start, End };
		internal override bool InView => true;
		internal override bool DependsOn(ElementId id) => typeId == id;
	}

	public class Hub : Element
	{
		public ConnectorManager GetHubConnectorManager() => new ConnectorManager { Owner = this };
	}
}
