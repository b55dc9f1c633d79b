// Stand-in for Revit's document (Autodesk.Revit.DB, Autodesk.Revit.Creation): element table, transactions that roll back, collectors and filters.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Autodesk.Revit.DB.Structure;

namespace Autodesk.Revit.DB
{
	public partial class Document
	{
		internal readonly SortedDictionary<long, Element> elements = new SortedDictionary<long, Element>();
		internal long nextId = 1000;
		internal readonly Units units = new Units();
		View3D view;

		internal Document(bool builtIns)
		{
			Create = new Creation.Document(this);
			if (builtIns)
				AddBuiltIns();
		}

		public string Title { get; internal set; } = "Project1";
		public string PathName { get; internal set; } = "";
		public bool IsFamilyDocument => FamilyManager != null;
		public FamilyManager FamilyManager { get; internal set; }
		public Settings Settings { get; } = new Settings();
		public Creation.Document Create { get; }
		public View ActiveView => view;

		public Units GetUnits() => units;
		/// <summary>
		/// Does nothing in this stub. In Revit, Regenerate updates the model's geometry and
		/// dependent values after changes, so code that relies on that update sees no effect here.
		/// </summary>
		public void Regenerate() { }

		public Element GetElement(ElementId id) => id != null && elements.TryGetValue(id.Value, out Element e) ? e : null;

		// deletes the element and what depends on it (symbols of a family, instances of a symbol, the analytical element of a physical one, hosted loads)
		public ICollection<ElementId> Delete(ElementId elementId)
		{
			var deleted = new List<ElementId>();
			var todo = new Queue<ElementId>();
			todo.Enqueue(elementId);
			while (todo.Count > 0) {
				ElementId id = todo.Dequeue();
				if (!elements.Remove(id.Value))
					continue;
				deleted.Add(id);
				foreach (Element e in elements.Values.Where(x => x.DependsOn(id)).ToList())
					todo.Enqueue(e.Id);
			}
			return deleted;
		}

		public ICollection<ElementId> Delete(ICollection<ElementId> elementIds) => elementIds.SelectMany(Delete).ToList();

		// loads a family file (JSON: category and types with their parameters); false if a family of that name is loaded already
		public bool LoadFamily(string filename, out Family family)
		{
			family = null;
			string name = Path.GetFileNameWithoutExtension(filename);
			if (elements.Values.OfType<Family>().Any(f => f.Name == name))
				return false;
			family = ModelFile.ReadFamily(this, name, Newtonsoft.Json.Linq.JObject.Parse(File.ReadAllText(filename)));
			return true;
		}

		/// <summary>
		/// Unlike Revit, where the returned family document holds the family's own contents, this
		/// document is empty apart from its title and FamilyManager. No built-ins and no elements
		/// of the family are copied into it.
		/// </summary>
		public Document EditFamily(Family loadedFamily)
		{
			var fd = new Document(false) { Title = loadedFamily.Name };
			fd.FamilyManager = new FamilyManager(loadedFamily);
			return fd;
		}

		// the stand-in keeps no list of open documents: closing one has nothing to save or release
		public bool Close(bool saveModified) => true;

		internal T Add<T>(T e) where T : Element
		{
			if (e.Id == null)
				e.Id = new ElementId(nextId++);
			e.Document = this;
			elements[e.Id.Value] = e;
			nextId = Math.Max(nextId, e.Id.Value + 1);
			return e;
		}

		internal void AddBuiltIns()
		{
			var vft = Add(new ViewFamilyType { ViewFamily = ViewFamily.ThreeDimensional, Name = "3D View" });
			view = Add(new View3D { Name = "{3D}", typeId = vft.Id });
		}

		internal Dictionary<long, Element[]> Snapshot() => elements.ToDictionary(kv => kv.Key, kv => new[] { kv.Value, kv.Value.Snapshot() });

		internal void Restore(Dictionary<long, Element[]> snap)
		{
			elements.Clear();
			foreach (var kv in snap) {
				Element orig = kv.Value[0], copy = kv.Value[1];
				for (Type t = orig.GetType(); t != null; t = t.BaseType)
					foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						f.SetValue(orig, f.GetValue(copy));
				elements[kv.Key] = orig;
			}
		}
	}

	public enum TransactionStatus { Uninitialized = 0, Started = 1, RolledBack = 2, Committed = 3, Error = 5 }

	public class Transaction : IDisposable
	{
		readonly Document doc;
		readonly string name;
		Dictionary<long, Element[]> snap;
		TransactionStatus status = TransactionStatus.Uninitialized;

		public Transaction(Document document) : this(document, "") { }
		public Transaction(Document document, string name) { doc = document; this.name = name; }

		public string GetName() => name;
		public TransactionStatus GetStatus() => status;
		public bool HasStarted() => status == TransactionStatus.Started;
		public bool HasEnded() => status == TransactionStatus.Committed || status == TransactionStatus.RolledBack;

		public TransactionStatus Start()
		{
			if (status == TransactionStatus.Started)
				throw new Exceptions.InvalidOperationException("The transaction has already been started.");
			snap = doc.Snapshot();
			return status = TransactionStatus.Started;
		}

		/// <summary>
		/// This stub only checks that the transaction was started and then always reports
		/// Committed. Revit can instead report a failure or a roll-back when the changes raise
		/// errors.
		/// </summary>
		public TransactionStatus Commit()
		{
			Check();
			snap = null;
			return status = TransactionStatus.Committed;
		}

		public TransactionStatus RollBack()
		{
			Check();
			doc.Restore(snap);
			snap = null;
			return status = TransactionStatus.RolledBack;
		}

		void Check()
		{
			if (status != TransactionStatus.Started)
				throw new Exceptions.InvalidOperationException("The transaction has not been started.");
		}

		public void Dispose()
		{
			if (status == TransactionStatus.Started)
				RollBack();
		}
	}

	public abstract class ElementFilter
	{
		internal abstract bool Passes(Element e);
		public bool PassesFilter(Element element) => Passes(element);
	}

	public class ElementClassFilter : ElementFilter
	{
		readonly Type type;
		public ElementClassFilter(Type type) { this.type = type; }
		internal override bool Passes(Element e) => type.IsInstanceOfType(e);
	}

	public class ElementCategoryFilter : ElementFilter
	{
		readonly long cat;
		public ElementCategoryFilter(BuiltInCategory category) { cat = (long)category; }
		public ElementCategoryFilter(ElementId categoryId) { cat = categoryId.Value; }
		internal override bool Passes(Element e) => e.Category != null && e.Category.Id.Value == cat;
	}

	public class BoundingBoxIntersectsFilter : ElementFilter
	{
		readonly Outline outline;
		readonly double tol;
		public BoundingBoxIntersectsFilter(Outline outline) : this(outline, 0.0) { }
		public BoundingBoxIntersectsFilter(Outline outline, double tolerance) { this.outline = outline; tol = tolerance; }

		internal override bool Passes(Element e)
		{
			BoundingBoxXYZ b = e.get_BoundingBox(null);
			XYZ lo = outline.MinimumPoint, hi = outline.MaximumPoint;
			return b != null && b.Min.X <= hi.X + tol && b.Max.X >= lo.X - tol && b.Min.Y <= hi.Y + tol && b.Max.Y >= lo.Y - tol
				&& b.Min.Z <= hi.Z + tol && b.Max.Z >= lo.Z - tol;
		}
	}

	public class FilteredElementCollector : IEnumerable<Element>
	{
		readonly Document doc;
		readonly bool inView;
		readonly List<Func<Element, bool>> tests = new List<Func<Element, bool>>();

		public FilteredElementCollector(Document document) { doc = document; }
		/// <summary>
		/// The view id is ignored. This stub keeps only elements whose InView flag is set, whereas
		/// Revit limits the collector to elements visible in the given view.
		/// </summary>
		public FilteredElementCollector(Document document, ElementId viewId) { doc = document; inView = true; }

		FilteredElementCollector Add(Func<Element, bool> test) { tests.Add(test); return this; }

		public FilteredElementCollector OfClass(Type type) => Add(type.IsInstanceOfType);
		public FilteredElementCollector OfCategory(BuiltInCategory category) => WherePasses(new ElementCategoryFilter(category));
		public FilteredElementCollector OfCategoryId(ElementId categoryId) => WherePasses(new ElementCategoryFilter(categoryId));
		public FilteredElementCollector WherePasses(ElementFilter filter) => Add(filter.Passes);
		public FilteredElementCollector WhereElementIsElementType() => Add(e => e is ElementType);
		public FilteredElementCollector WhereElementIsNotElementType() => Add(e => !(e is ElementType));

		public IList<Element> ToElements() => this.ToList();
		public ICollection<ElementId> ToElementIds() => this.Select(e => e.Id).ToList();
		public Element FirstElement() => this.FirstOrDefault();
		public ElementId FirstElementId() => FirstElement()?.Id ?? ElementId.InvalidElementId;
		public int GetElementCount() => this.Count();
		public FilteredElementIterator GetElementIterator() => new FilteredElementIterator(ToElements());

		public IEnumerator<Element> GetEnumerator() =>
			doc.elements.Values.ToList().Where(e => (!inView || e.InView) && tests.All(t => t(e))).GetEnumerator();
		IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
	}

	public class FilteredElementIterator : IEnumerator<Element>
	{
		readonly IList<Element> items;
		int i = -1;
		internal FilteredElementIterator(IList<Element> items) { this.items = items; }

		public Element Current => items[i];
		object IEnumerator.Current => Current;
		public bool MoveNext() => ++i < items.Count;
		public void Reset() => i = -1;
		public bool IsDone() => i >= items.Count;
		public void Dispose() { }
	}

	public static class ElementTransformUtils
	{
		public static void RotateElement(Document document, ElementId elementId, Line axis, double angle)
		{
			XYZ o = axis.GetEndPoint(0), k = (axis.GetEndPoint(1) - o).Normalize();
			double c = Math.Cos(angle), s = Math.Sin(angle);
			// Rodrigues' rotation about the axis line
			document.GetElement(elementId).Transform(p => {
				XYZ v = p - o;
				return o + v * c + k.CrossProduct(v) * s + k * (k.DotProduct(v) * (1 - c));
			}, angle * k.Z);
		}

		public static void MoveElement(Document document, ElementId elementId, XYZ translation) =>
			document.GetElement(elementId).Transform(p => p + translation, 0.0);
	}

	public enum ViewFamily { Invalid = 0, ThreeDimensional = 102, FloorPlan = 109 }

	public class View : Element
	{
	}

	public class View3D : View
	{
		public static View3D CreateIsometric(Document document, ElementId viewFamilyTypeId) =>
			document.Add(new View3D { Name = "{3D} " + document.nextId, typeId = viewFamilyTypeId });
	}

	public class ViewFamilyType : ElementType
	{
		public ViewFamily ViewFamily { get; internal set; }
	}
}

namespace Autodesk.Revit.Creation
{
	using Autodesk.Revit.DB;
	using Autodesk.Revit.DB.Structure;

	public class Document
	{
		readonly DB.Document doc;
		internal Document(DB.Document doc) { this.doc = doc; }

		public FamilyInstance NewFamilyInstance(XYZ location, FamilySymbol symbol, XYZ referenceDirection, Element host, StructuralType structuralType) =>
			structuralType == StructuralType.Beam || structuralType == StructuralType.Brace
				? FamilyInstance.Place(doc, symbol, structuralType, Line.CreateBound(location, location + referenceDirection), null, null, host)
				: FamilyInstance.Place(doc, symbol, structuralType, null, location, null, host);

		public FamilyInstance NewFamilyInstance(XYZ location, FamilySymbol symbol, Level level, StructuralType structuralType) =>
			FamilyInstance.Place(doc, symbol, structuralType, null, location, level, null);

		public FamilyInstance NewFamilyInstance(Curve curve, FamilySymbol symbol, Level level, StructuralType structuralType) =>
			FamilyInstance.Place(doc, symbol, structuralType, curve, null, level, null);
	}
}
