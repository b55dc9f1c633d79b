// Stand-in for Revit's project and family files: the document is read from and written to a JSON model file (Revit internal units: feet, radians).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB.Structure;
using Newtonsoft.Json.Linq;

namespace Autodesk.Revit.DB
{
	public partial class Document
	{
		/// <summary>
		/// Revit opens documents through Application.OpenDocumentFile from .rvt or .rfa files,
		/// whereas here the document is built from the JSON model, with PathName set to the full
		/// path and Title to the file name without extension.
		/// </summary>
		public static Document Open(string path)
		{
			Document d = ModelFile.Read(JObject.Parse(File.ReadAllText(path)));
			d.PathName = Path.GetFullPath(path);
			d.Title = Path.GetFileNameWithoutExtension(path);
			return d;
		}

		/// <summary>
		/// Revit's Document offers Save() and SaveAs(path) on its own file format, whereas this
		/// writes the JSON model to the given path and leaves PathName and Title as they were.
		/// </summary>
		public void Save(string path) => File.WriteAllText(path, ModelFile.Write(this).ToString());
	}

	internal class ModelFile
	{
		static readonly Dictionary<string, Type> classes = typeof(Element).Assembly.GetTypes()
			.Where(t => typeof(Element).IsAssignableFrom(t) && !t.IsAbstract).ToDictionary(t => t.Name);

		readonly JObject o;
		readonly bool write;
		ModelFile(JObject o, bool write) { this.o = o; this.write = write; }

		internal static Document Read(JObject file)
		{
			var d = new Document(false);
			foreach (var u in (JObject)file["units"] ?? new JObject())
				d.units.units[u.Key == "force" ? SpecTypeId.Force : SpecTypeId.Length] = UnitTypeId.U((string)u.Value);
			var read = new List<Tuple<Element, JObject>>();
			foreach (JObject eo in file["elements"]) {
				var e = (Element)Activator.CreateInstance(classes[(string)eo["class"]]);
				e.Id = new ElementId((long)eo["id"]);
				read.Add(Tuple.Create(d.Add(e), eo));
			}
			foreach (var r in read)
				new ModelFile(r.Item2, false).Map(r.Item1);
			foreach (FamilyInstance fi in d.elements.Values.OfType<FamilyInstance>())
				fi.Defaults(null);
			foreach (var c in (JObject)file["categoryMaterials"] ?? new JObject())
				d.Settings.Categories[(BuiltInCategory)Enum.Parse(typeof(BuiltInCategory), c.Key)].Material = d.GetElement(new ElementId((long)c.Value)) as Material;
			// structural members, walls and floors without an analytical element get one as Revit makes them (with the id given as "analytical")
			foreach (var r in read.OrderBy(r => r.Item2["analytical"] == null)) {
				Element e = r.Item1, a = null;
				if (d.elements.Values.OfType<AnalyticalElement>().Any(x => x.physicalId == e.Id))
					continue;
				if (e is FamilyInstance fi && fi.StructuralType != StructuralType.NonStructural)
					a = new AnalyticalMember { physicalId = e.Id };
				else if (e is HostObject)
					a = new AnalyticalPanel { physicalId = e.Id };
				if (a != null) {
					a.Id = r.Item2["analytical"] != null ? new ElementId((long)r.Item2["analytical"]) : null;
					d.Add(a);
				}
			}
			d.AddBuiltIns();
			return d;
		}

		internal static JObject Write(Document d)
		{
			var file = new JObject {
				["units"] = new JObject { ["length"] = Unit(d.units.units[SpecTypeId.Length]), ["force"] = Unit(d.units.units[SpecTypeId.Force]) },
				["categoryMaterials"] = new JObject(d.Settings.Categories.Where(c => c.Material != null).Select(c => new JProperty(c.BuiltInCategory.ToString(), c.Material.Id.Value))) };
			var list = new JArray();
			// Views and view family types are left out of the file, unlike a Revit save, which
			// keeps them; every other element is written under the id it has, so ids survive a
			// save and reopen.
			foreach (Element e in d.elements.Values.Where(e => !(e is View) && !(e is ViewFamilyType))) {
				var eo = new JObject { ["id"] = e.Id.Value, ["class"] = e.GetType().Name };
				new ModelFile(eo, true).Map(e);
				list.Add(eo);
			}
			file["elements"] = list;
			return file;
		}

		static string Unit(ForgeTypeId u) => u.TypeId.Substring(5);

		// a family file: its category and its types with their parameters
		internal static Family ReadFamily(Document d, string name, JObject file)
		{
			Family f = d.Add(new Family { Name = name, familyCategory = (BuiltInCategory)Enum.Parse(typeof(BuiltInCategory), (string)file["category"]) });
			foreach (JObject t in file["types"])
				new ModelFile(t, false).Map(d.Add(new FamilySymbol { familyId = f.Id, active = false }));
			return f;
		}

		// reads or writes one value: a JSON value named key <-> the property behind get/set
		void Field<T>(string key, Func<T> get, Action<T> set)
		{
			if (write) {
				JToken t = To(get());
				if (t != null)
					o[key] = t;
			}
			else if (o[key] != null)
				set((T)From(o[key], typeof(T)));
		}

		static JToken To(object v)
		{
			switch (v) {
				case null: return null;
				case ElementId id: return id.Value;
				case XYZ p: return new JArray(p.X, p.Y, p.Z);
				case Curve c: return new JArray(To(c.GetEndPoint(0)), To(c.GetEndPoint(1)));
				case Enum e: return e.ToString();
				case List<XYZ> ps: return new JArray(ps.Select(To));
				case List<List<XYZ>> ls: return new JArray(ls.Select(To));
				case List<ElementId> ids: return new JArray(ids.Select(To));
				case List<LoadComponent> cs: return new JArray(cs.Select(c => new JArray(c.LoadCaseOrCombinationId.Value, c.Factor)));
				case List<CompoundStructureLayer> ls:
					return new JArray(ls.Select(l => new JObject { ["width"] = l.Width, ["function"] = l.Function.ToString(), ["material"] = l.MaterialId.Value }));
			}
			return JToken.FromObject(v);
		}

		static XYZ Pt(JToken t) => new XYZ((double)t[0], (double)t[1], (double)t[2]);

		static object From(JToken t, Type type)
		{
			type = Nullable.GetUnderlyingType(type) ?? type;
			if (type == typeof(ElementId)) return new ElementId((long)t);
			if (type == typeof(XYZ)) return Pt(t);
			// Only straight bound lines come back, because To stores just the two end points of a
			// curve; an arc or other curve is therefore read as the line between its ends, whereas
			// Revit keeps the curve's shape.
			if (type == typeof(Curve)) return Line.CreateBound(Pt(t[0]), Pt(t[1]));
			if (type.IsEnum) return Enum.Parse(type, (string)t);
			if (type == typeof(List<XYZ>)) return t.Select(Pt).ToList();
			if (type == typeof(List<List<XYZ>>)) return t.Select(l => l.Select(Pt).ToList()).ToList();
			if (type == typeof(List<ElementId>)) return t.Select(i => new ElementId((long)i)).ToList();
			if (type == typeof(List<LoadComponent>)) return t.Select(c => new LoadComponent(new ElementId((long)c[0]), (double)c[1])).ToList();
			if (type == typeof(List<CompoundStructureLayer>))
				return t.Select(l => new CompoundStructureLayer((double)l["width"],
					(MaterialFunctionAssignment)Enum.Parse(typeof(MaterialFunctionAssignment), (string)l["function"] ?? "Structure"),
					new ElementId((long?)l["material"] ?? -1))).ToList();
			return t.ToObject(type);
		}

		void Map(Element e)
		{
			Field("name", () => e is FamilyInstance || e is HostObject || e is AnalyticalLink || e.Name == "" ? null : e.Name, v => e.Name = v);
			switch (e) {
				case Level l: Field("elevation", () => l.Elevation, v => l.Elevation = v); break;
				case Grid g: Field("curve", () => g.Curve, v => g.Curve = v); break;
				case Material m:
					Field("materialClass", () => m.MaterialClass, v => m.MaterialClass = v);
					Field("structuralAsset", () => m.StructuralAssetId, v => m.StructuralAssetId = v);
					Field("thermalAsset", () => m.ThermalAssetId, v => m.ThermalAssetId = v);
					break;
				case PropertySetElement ps: Asset(ps); break;
				case Family f: Field("category", () => f.familyCategory, v => f.familyCategory = v); break;
				case FamilySymbol s:
					Field("family", () => s.familyId, v => s.familyId = v);
					Field("active", () => s.active, v => s.active = v);
					break;
				case HostObjAttributes h:
					Field("layers", () => h.structure.layers, v => h.structure.layers = v);
					if (h is WallType wt)
						Field("kind", () => wt.Kind, v => wt.Kind = v);
					break;
				case FamilyInstance fi:
					Field("symbol", () => fi.typeId, v => fi.typeId = v);
					Field("structuralType", () => fi.structuralType, v => fi.structuralType = v);
					Field("curve", () => fi.curve, v => fi.curve = v);
					Field("point", () => fi.point, v => fi.point = v);
					Field("rotation", () => fi.rotation, v => fi.rotation = v);
					Field("host", () => Valid(fi.hostId), v => fi.hostId = v);
					break;
				case HostObject ho:
					Field("type", () => ho.typeId, v => ho.typeId = v);
					Field("outline", () => ho.outline, v => ho.outline = v);
					Field("openings", () => ho.openings, v => ho.openings = v);
					break;
				case AnalyticalElement ae:
					Field("physical", () => Valid(ae.physicalId), v => ae.physicalId = v);
					Field("role", () => ae.role, v => ae.role = v);
					Field("material", () => Valid(ae.materialId), v => ae.materialId = v);
					if (ae is AnalyticalMember am)
						Field("curve", () => am.curve, v => am.curve = v);
					if (ae is AnalyticalPanel ap) {
						Field("outline", () => ap.outline, v => ap.outline = v);
						Field("openings", () => ap.openings, v => ap.openings = v);
						Field("thickness", () => ap.thickness, v => ap.thickness = v);
					}
					break;
				case BoundaryConditions bc:
					Field("host", () => bc.hostId, v => bc.hostId = v);
					Field("point", () => bc.point, v => bc.point = v);
					Field("curve", () => bc.loops?.Count == 1 && bc.loops[0].Count == 2 ? bc.loops[0] : null, v => bc.loops = new List<List<XYZ>> { v });
					Field("loops", () => bc.loops?.Count == 1 && bc.loops[0].Count == 2 ? null : bc.loops, v => bc.loops = v);
					if (!write)
						bc.Init(bc.point != null ? 0 : bc.loops[0].Count == 2 ? 1 : 2);
					break;
				case LoadCase lc:
					Field("number", () => lc.Number, v => lc.Number = v);
					Field("nature", () => lc.NatureId, v => lc.NatureId = v);
					break;
				case LoadCombination cb:
					Field("state", () => cb.State, v => cb.State = v);
					Field("type", () => cb.Type, v => cb.Type = v);
					Field("usages", () => cb.usages, v => cb.usages = v);
					Field("components", () => cb.components, v => cb.components = v);
					break;
				case LoadBase ld:
					Field("host", () => Valid(ld.hostId), v => ld.hostId = v);
					Field("loadCase", () => ld.loadCaseId, v => ld.loadCaseId = v);
					Field("projected", () => ld.IsProjected, v => ld.IsProjected = v);
					if (ld is PointLoad pl) {
						Field("point", () => pl.point, v => pl.point = v);
						Field("force", () => pl.ForceVector, v => pl.ForceVector = v);
						Field("moment", () => pl.MomentVector, v => pl.MomentVector = v);
					}
					if (ld is LineLoad ll) {
						Field("curve", () => ll.curve, v => ll.curve = v);
						Field("force1", () => ll.ForceVector1, v => ll.ForceVector1 = v);
						Field("force2", () => ll.ForceVector2, v => ll.ForceVector2 = v);
						Field("moment1", () => ll.MomentVector1, v => ll.MomentVector1 = v);
						Field("moment2", () => ll.MomentVector2, v => ll.MomentVector2 = v);
					}
					if (ld is AreaLoad al) {
						Field("loops", () => al.loops, v => al.loops = v);
						Field("force1", () => al.ForceVector1, v => al.ForceVector1 = v);
						Field("force2", () => al.ForceVector2, v => al.ForceVector2 = v);
						Field("force3", () => al.ForceVector3, v => al.ForceVector3 = v);
					}
					break;
				case AnalyticalLinkType lt:
					Field("fixity", () => new List<int> { (int)lt.TranslationX, (int)lt.TranslationY, (int)lt.TranslationZ, (int)lt.RotationX, (int)lt.RotationY, (int)lt.RotationZ }, v => {
						lt.TranslationX = (AnalyticalFixityState)v[0]; lt.TranslationY = (AnalyticalFixityState)v[1]; lt.TranslationZ = (AnalyticalFixityState)v[2];
						lt.RotationX = (AnalyticalFixityState)v[3]; lt.RotationY = (AnalyticalFixityState)v[4]; lt.RotationZ = (AnalyticalFixityState)v[5]; });
					break;
				case AnalyticalLink lk:
					Field("type", () => lk.typeId, v => lk.typeId = v);
					Field("start", () => lk.Start, v => lk.Start = v);
					Field("end", () => lk.End, v => lk.End = v);
					Field("autoGenerated", () => lk.autoGenerated, v => lk.autoGenerated = v);
					break;
			}
			Field("group", () => Valid(e.GroupId), v => e.GroupId = v);
			Params(e);
		}

		static ElementId Valid(ElementId id) => id == ElementId.InvalidElementId ? null : id;

		void Asset(PropertySetElement ps)
		{
			if (write ? ps.structural != null : o["structural"] != null) {
				StructuralAsset a = ps.structural ?? new StructuralAsset(ps.Name, StructuralAssetClass.Undefined);
				var m = new ModelFile(write ? new JObject() : (JObject)o["structural"], write);
				m.Field("class", () => a.StructuralAssetClass, v => a.StructuralAssetClass = v);
				m.Field("behavior", () => a.Behavior, v => a.Behavior = v);
				m.Field("youngModulus", () => a.YoungModulus, v => a.YoungModulus = v);
				m.Field("poissonRatio", () => a.PoissonRatio, v => a.PoissonRatio = v);
				m.Field("shearModulus", () => a.ShearModulus, v => a.ShearModulus = v);
				m.Field("thermalExpansion", () => a.ThermalExpansionCoefficient, v => a.ThermalExpansionCoefficient = v);
				m.Field("density", () => a.Density, v => a.Density = v);
				ps.structural = a;
				if (write)
					o["structural"] = m.o;
			}
			if (write ? ps.thermal != null : o["thermal"] != null) {
				ThermalAsset a = ps.thermal ?? new ThermalAsset(ps.Name, ThermalMaterialType.Solid);
				var m = new ModelFile(write ? new JObject() : (JObject)o["thermal"], write);
				m.Field("specificHeat", () => a.SpecificHeat, v => a.SpecificHeat = v);
				m.Field("conductivity", () => a.ThermalConductivity, v => a.ThermalConductivity = v);
				m.Field("density", () => a.Density, v => a.Density = v);
				ps.thermal = a;
				if (write)
					o["thermal"] = m.o;
			}
		}

		// parameters: built-in ones by their enum name, others by name; an element id as {"id": n}; another group than Geometry as {"value": v, "group": g}
		void Params(Element e)
		{
			if (write) {
				var ps = new JObject();
				foreach (Parameter p in e.parms.Where(p => p.calc == null)) {
					JToken v = p.value is ElementId id ? new JObject { ["id"] = id.Value } : JToken.FromObject(p.value);
					string g = p.Definition.GetGroupTypeId().TypeId.Substring(6);
					ps[p.bip != BuiltInParameter.INVALID ? p.bip.ToString() : p.Definition.Name] =
						p.bip == BuiltInParameter.INVALID && g != "Geometry" ? new JObject { ["value"] = v, ["group"] = g } : v;
				}
				if (ps.Count > 0)
					o["params"] = ps;
				return;
			}
			foreach (var kv in (JObject)o["params"] ?? new JObject()) {
				JToken t = kv.Value is JObject vo && vo["value"] != null ? vo["value"] : kv.Value;
				bool isBip = Enum.TryParse(kv.Key, out BuiltInParameter bip);
				// integer built-in parameters: kinds, justifications, fixities and releases; other numbers are lengths and the like
				bool isInt = isBip && (kv.Key.Contains("RELEASE") || kv.Key.Contains("JUSTIFICATION") || kv.Key.StartsWith("BOUNDARY_CONDITIONS")
					|| kv.Key.StartsWith("BOUNDARY_DIRECTION") || kv.Key.StartsWith("STRUCTURAL_BC"));
				object v = t is JObject io ? new ElementId((long)io["id"]) : t.Type == JTokenType.String ? (string)t : isInt ? (object)(int)t : (double)t;
				Parameter p = isBip ? e.get_Parameter(bip) : e.LookupParameter(kv.Key);
				if (p != null)
					p.value = p.StorageType == StorageType.Double ? Convert.ToDouble(v) : p.StorageType == StorageType.Integer ? Convert.ToInt32(v) : v;
				else if (isBip)
					e.SetParam(bip, v);
				else
					e.parms.Add(Parameter.Make(e, BuiltInParameter.INVALID, kv.Key,
						new ForgeTypeId("group:" + ((kv.Value as JObject)?["group"]?.ToString() ?? "Geometry")), v));
			}
		}
	}
}
