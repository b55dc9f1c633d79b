// Stand-in for Revit's add-in interface (Autodesk.Revit.UI, .UI.Selection, .Attributes, .ApplicationServices, .Exceptions) and the namespaces the add-in only imports.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace Autodesk.Revit.UI
{
	public enum Result { Failed = -1, Succeeded = 0, Cancelled = 1 }

	public interface IExternalCommand
	{
		Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements);
	}

	public class ExternalCommandData
	{
		public ExternalCommandData(UIApplication application) { Application = application; }

		public UIApplication Application { get; }
		public IDictionary<string, string> JournalData { get; } = new Dictionary<string, string>();
		public View View => Application.ActiveUIDocument.Document.ActiveView;
	}

	public class UIApplication
	{
		public UIApplication(UIDocument activeUIDocument, IntPtr mainWindowHandle) { ActiveUIDocument = activeUIDocument; MainWindowHandle = mainWindowHandle; }

		public UIDocument ActiveUIDocument { get; }
		public IntPtr MainWindowHandle { get; }
		public ApplicationServices.Application Application { get; } = new ApplicationServices.Application();
	}

	public class UIDocument
	{
		public UIDocument(Document document) { Document = document; }

		public Document Document { get; }
		public Selection.Selection Selection { get; } = new Selection.Selection();
	}
}

namespace Autodesk.Revit.UI.Selection
{
	public enum ObjectType { Nothing = 0, Element = 1, PointOnElement = 2, Edge = 3, Face = 4, LinkedElement = 5, Subelement = 6 }

	// the elements the user has selected; picking hands them back
	public class Selection
	{
		List<ElementId> ids = new List<ElementId>();

		public ICollection<ElementId> GetElementIds() => ids.ToList();
		public void SetElementIds(ICollection<ElementId> elementIds) => ids = elementIds.ToList();
		/// <summary>
		/// Hands back the ids already in the selection at once, ignoring the object type and the
		/// prompt, unlike Revit, where the user picks in the view and References come back.
		/// </summary>
		public IList<ElementId> PickObjects(ObjectType objectType, string statusPrompt) => ids.ToList();
	}
}

namespace Autodesk.Revit.Attributes
{
	public enum TransactionMode { Automatic = 0, Manual = 1, ReadOnly = 2 }
	public enum RegenerationOption { Automatic = 0, Manual = 1 }

	[AttributeUsage(AttributeTargets.Class)]
	public class TransactionAttribute : Attribute
	{
		public TransactionAttribute(TransactionMode mode) { Mode = mode; }
		public TransactionMode Mode { get; }
	}

	[AttributeUsage(AttributeTargets.Class)]
	public class RegenerationAttribute : Attribute
	{
		public RegenerationAttribute(RegenerationOption option) { Option = option; }
		public RegenerationOption Option { get; }
	}
}

namespace Autodesk.Revit.ApplicationServices
{
	public class Application
	{
		/// <summary>
		/// These values are fixed strings in this stub, unlike Revit, which reports the version and
		/// language of the running installation.
		/// </summary>
		public string VersionNumber => "2024";
		public string VersionName => "Autodesk Revit 2024";
		public string Language => "English_USA";
	}
}

namespace Autodesk.Revit.Exceptions
{
	public class ApplicationException : System.ApplicationException
	{
		public ApplicationException(string message) : base(message) { }
	}

	public class InvalidOperationException : ApplicationException
	{
		public InvalidOperationException(string message) : base(message) { }
	}

	public class ArgumentException : ApplicationException
	{
		public ArgumentException(string message) : base(message) { }
	}

	public class ArgumentOutOfRangeException : ArgumentException
	{
		public ArgumentOutOfRangeException(string message) : base(message) { }
	}

	public class ArgumentNullException : ArgumentException
	{
		public ArgumentNullException(string message) : base(message) { }
	}
}

namespace Autodesk.Revit.DB.Analysis
{
	public enum AnalysisResultSchemaKind { Unknown = 0 }
}

namespace Autodesk.Revit.DB.Mechanical
{
	public enum DuctSystemType { UndefinedSystemType = 0 }
}
