// Stand-in for Revit itself: opens a model file, loads the add-in named in DALVITIX.addin, runs one of its commands and saves the model.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace RevitHost
{
	public static class Program
	{
		[STAThread]
		public static int Main(string[] args)
		{
			if (args.Length != 2 && !(args.Length == 4 && args[2] == "--save")) {
				Console.Error.WriteLine("usage: RevitHost <model.json> <command class> [--save <out.json>]");
				return 2;
			}
			Document doc = Document.Open(args[0]);

			string addin = FindAddin();
			XElement entry = XDocument.Load(addin).Descendants("AddIn").First(a => ((string)a.Element("FullClassName"))?.Trim() == args[1]);
			string asm = ((string)entry.Element("Assembly")).Trim();
			string path = new[] { Path.Combine(Path.GetDirectoryName(addin), asm), Path.Combine(AppDomain.CurrentDomain.BaseDirectory, asm) }.FirstOrDefault(File.Exists)
				?? throw new FileNotFoundException("The add-in assembly was found neither beside " + addin + " nor beside RevitHost.", asm);
			var command = (IExternalCommand)Assembly.LoadFrom(path).CreateInstance(args[1]);

			using (var main = new Form { Text = doc.Title + " - Revit", WindowState = FormWindowState.Minimized }) {
				main.Show();
				var data = new ExternalCommandData(new UIApplication(new UIDocument(doc), main.Handle));
				string message = "";
				// Revit shows the returned message to the user when a command returns Failed,
				// whereas here the message is dropped, the element set passed in is always empty,
				// and only the result is printed.
				Result result = command.Execute(data, ref message, new ElementSet());
				Console.WriteLine(result);
				if (args.Length == 4)
					doc.Save(args[3]);
				return result == Result.Succeeded ? 0 : 1;
			}
		}

		// DALVITIX.addin in the host's folder or a parent folder (or the src folder beside it)
		static string FindAddin()
		{
			for (var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory); dir != null; dir = dir.Parent)
				foreach (string f in new[] { Path.Combine(dir.FullName, "DALVITIX.addin"), Path.Combine(dir.FullName, "src", "DALVITIX.addin") })
					if (File.Exists(f))
						return f;
			throw new FileNotFoundException("DALVITIX.addin not found beside RevitHost or in its parent folders.");
		}
	}
}
