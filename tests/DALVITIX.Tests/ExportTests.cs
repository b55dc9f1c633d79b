using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;
using Line = Autodesk.Revit.DB.Line;
using XYZ = Autodesk.Revit.DB.XYZ;

namespace DALVITIX.Tests
{
	// "Send model" from the host on examples/frame.json, the dialogs answered as a person would
	public class ExportTests
	{
		// a click that opens another dialog runs after the timer tick: Mono's timer does not fire inside a tick's modal loop
		// seen: the start dialog's default model file name, then the text of each message
		static bool Answer(Form f, string mct, List<string> seen)
		{
			// Dialogs are matched by class name, so a renamed form class is never answered.
			switch (f.GetType().Name) {
				case "StartExportMgtForm":
					// The default is recorded before it is overwritten, so the first entry of seen
					// is the name the dialog proposed.
					seen.Add(HostRun.Find<TextBox>(f, "MgtFileText").Text);
					HostRun.Set(f, "MgtFileText", mct);
					// The backup is the model path with .rmg, the file the tests read the
					// REVITMGTMAP rows from.
					HostRun.Set(f, "backupFileText", mct == "" ? "" : Path.ChangeExtension(mct, ".rmg"));
					f.BeginInvoke((Action)(() => HostRun.Click(f, "okBtn")));
					return true;
				case "DlgSectionMappingResult":
					// the two types the section database does not name are resolved one by one
					f.BeginInvoke((Action)(() => {
						DataGridView grid = HostRun.Find<DataGridView>(f, "resultGrid");
						// CurrentCell picks the row that editBtn edits. Each unmapped row opens
						// DlgDefineSectionMapping, which a later tick answers.
						foreach (DataGridViewRow row in grid.Rows)
							if ((string)row.Cells[3].Value == "Unmapped") {
								grid.CurrentCell = row.Cells[0];
								HostRun.Click(f, "editBtn");
							}
						HostRun.Click(f, "okBtn");
					}));
					return true;
				case "DlgDefineSectionMapping":
					// W12x26 is mapped to a database section; the other unmapped type is defined
					// by its parameters.
					if (HostRun.Find<ComboBox>(f, "cbxType").Text == "W12x26") {
						HostRun.Find<ComboBox>(f, "cbxCode").SelectedItem = "KS";
						HostRun.Find<ComboBox>(f, "cbxName").SelectedItem = "H 300x150x6.5/9";
					}
					else {
						// the concrete column by its parameters: a solid rectangle, b -> B, h -> H
						HostRun.Find<RadioButton>(f, "radioButton2").Checked = true;
						HostRun.Find<ComboBox>(f, "cbxShape").SelectedIndex = 7;
						foreach (DataGridViewRow row in HostRun.Find<DataGridView>(f, "dataGridView1").Rows)
							row.Cells[1].Value = ((string)row.Cells[0].Value).ToUpperInvariant();
					}
					f.BeginInvoke((Action)(() => HostRun.Click(f, "buttonOK")));
					return true;
				case "MessageBoxForm":
					seen.Add(HostRun.MessageText(f));
					// Closing opens no further dialog, so this needs no BeginInvoke.
					f.Close();
					return true;
			}
			// False leaves the form to the other answers and to later ticks.
			return false;
		}

		internal static int Export(string mct, List<string> seen, string model = null)
		{
			// The second argument names the command the host runs. With no model given, the
			// example frame is used.
			return HostRun.Run(new[] { model ?? HostRun.Example("frame.json"), "DALVITIX.ExCmdRvt2DALVITIX" }, f => Answer(f, mct, seen));
		}

		// the rows of one MGT command, split at the commas
		static List<string[]> Rows(string text, string cmd)
		{
			// The header must be "*CMD " with a space, so one command name cannot match a longer
			// one. Rows end at the next "*" line, and blank and ";" lines are dropped. An absent
			// command gives an empty list.
			return text.Split('\n').SkipWhile(l => !l.StartsWith("*" + cmd + " ")).Skip(1).TakeWhile(l => !l.StartsWith("*"))
				.Where(l => l.Trim() != "" && !l.TrimStart().StartsWith(";")).Select(l => l.Split(',').Select(s => s.Trim()).ToArray()).ToList();
		}

		[Fact]
		public void ExportWritesAConnectedModel()
		{
			string mct = Path.Combine(HostRun.TempDir(), "frame.mct");
			List<string> seen = new List<string>();
			Assert.Equal(0, Export(mct, seen));
			// The proposed file name is the model path with .mct.
			Assert.Equal(Path.ChangeExtension(HostRun.Example("frame.json"), ".mct"), seen.First());
			Assert.Equal("Sending Revit Model to norbevia Civil has been done.", seen.Last());

			string text = File.ReadAllText(mct), rmg = File.ReadAllText(Path.ChangeExtension(mct, ".rmg"));
			foreach (string cmd in new[] { "*UNIT", "*NODE", "*ELEMENT", "*MATERIAL", "*SECTION", "*THICKNESS" })
				Assert.Contains(cmd, text);
			// The id map goes only into the backup, never into the model file.
			Assert.DoesNotContain("*REVITMGTMAP", text);
			Assert.Contains("*REVITMGTMAP", rmg);

			// (feet in the model, metres in the file)
			Dictionary<int, double[]> nodes = Rows(text, "NODE").ToDictionary(r => int.Parse(r[0]), r => r.Skip(1).Select(v => double.Parse(v) / 0.3048).ToArray());
			Dictionary<int, string[]> elems = Rows(text, "ELEMENT").ToDictionary(r => int.Parse(r[0]));
			// An .rmg map row holds the Revit id, the element number and the kind; only "element"
			// rows are turned into their ELEMENT rows.
			Func<string, List<string[]>> of = revitId => Rows(rmg, "REVITMGTMAP").Where(r => r[0] == revitId && r[2] == "element").Select(r => elems[int.Parse(r[1])]).ToList();
			// Throws unless exactly one node lies within 1e-6 ft, measured as the sum of the axis
			// differences.
			Func<double, double, double, int> at = (x, y, z) => nodes.Single(n => Math.Abs(n.Value[0] - x) + Math.Abs(n.Value[1] - y) + Math.Abs(n.Value[2] - z) < 1e-6).Key;

			// the tie beam is split where the cross beam frames into it mid-span, the column where the tie beam meets it
			int joint = at(24, 10, 6);
			// Exactly two elements of 416 touch the joint, so the tie beam is in two pieces there.
			Assert.Equal(2, of("416").Count(e => e[4] == joint.ToString() || e[5] == joint.ToString()));
			Assert.Equal(joint.ToString(), of("417").First()[4]);
			Assert.Equal(2, of("401").Count(e => e[4] == at(24, 0, 6).ToString() || e[5] == at(24, 0, 6).ToString()));

			// slab and wall meshed into plates; the slab's nodes along the beam in it are the beam's nodes; nothing in the opening
			List<string[]> slab = of("501");
			Assert.NotEmpty(slab);
			Assert.NotEmpty(of("511"));
			// A plate's four node fields start at index 4.
			HashSet<string> slabNodes = new HashSet<string>(slab.SelectMany(e => e.Skip(4).Take(4)));
			Assert.All(of("414").SelectMany(e => e.Skip(4).Take(2)), n => Assert.Contains(n, slabNodes));
			Assert.DoesNotContain(slab, e => {
				// A "0" in a node field is no node and is left out of the average.
				double[][] p = e.Skip(4).Take(4).Where(n => n != "0").Select(n => nodes[int.Parse(n)]).ToArray();
				double x = p.Average(q => q[0]), y = p.Average(q => q[1]);
				// A plate is in the opening when its centroid falls inside x 16..20 ft and y 6..12
				// ft.
				return x > 16 && x < 20 && y > 6 && y < 12;
			});
		}

		// Revit allows analytical members and panels with no physical element: they are exported from their own geometry; the member splits the beam it crosses
		[Fact]
		public void AnAnalyticalMemberWithoutPhysicalElementIsExported()
		{
			string dir = HostRun.TempDir(), model = Path.Combine(dir, "frame.json"), mct = Path.Combine(dir, "frame.mct");
			// The two elements are added by text replacement. If frame.json stops containing
			// exactly "\"elements\": [", nothing is inserted.
			File.WriteAllText(model, File.ReadAllText(HostRun.Example("frame.json")).Replace("\"elements\": [",
				"\"elements\": [\n{ \"id\": 490, \"class\": \"AnalyticalMember\", \"role\": \"Beam\", \"material\": 203, \"curve\": [[12, 0, 6], [12, 20, 6]] },\n"
				+ "{ \"id\": 491, \"class\": \"AnalyticalPanel\", \"role\": \"PlateFloor\", \"material\": 201, \"thickness\": 0.5, \"outline\": [[2, 2, 6], [8, 2, 6], [8, 8, 6], [2, 8, 6]] },"));
			List<string> seen = new List<string>();
			Assert.Equal(0, Export(mct, seen, model));
			Assert.Equal("Sending Revit Model to norbevia Civil has been done.", seen.Last());

			string text = File.ReadAllText(mct);
			// Gives null when no node matches, and a null never equals a node field.
			Func<double, double, double, string> at = (x, y, z) => Rows(text, "NODE").SingleOrDefault(r => Math.Abs(double.Parse(r[1]) / 0.3048 - x) + Math.Abs(double.Parse(r[2]) / 0.3048 - y) + Math.Abs(double.Parse(r[3]) / 0.3048 - z) < 1e-6)?[0];
			// 2 halves of member 490 + 2 halves of the beam it crosses = 4 elements at the
			// crossing.
			Assert.Equal(4, Rows(text, "ELEMENT").Count(e => e[4] == at(12, 10, 6) || e[5] == at(12, 10, 6)));
			Assert.Contains(Rows(text, "ELEMENT"), e => e[1] == "PLATE" && e.Skip(4).Take(4).Contains(at(8, 8, 6)));
		}

		// the geometry helpers: end points shared by two curves, points within the tolerance as one key, crossing points of wall lines
		[Fact]
		public void GeometryHelpersFindSharedEndsNearPointsAndCrossings()
		{
			// p is 1e-11 from q and must fall within the comparer's tolerance.
			XYZ p = new XYZ(0.99999999999, 0, 0), q = new XYZ(1, 0, 0), r = new XYZ(1, 2, 0);
			// A reversed curve still counts as sharing its end points.
			Assert.True(Rvt.Query.Geom.EqualEndPoint(Line.CreateBound(q, r), Line.CreateBound(r, q)));
			Assert.Single(new HashSet<XYZ>(new[] { p, q }, new Rvt.myXYZComparer()));
			// two wall lines crossing at (1, 0, 0)
			var walls = new Dictionary<Autodesk.Revit.DB.Wall, List<Autodesk.Revit.DB.Curve>> { { new Autodesk.Revit.DB.Wall(), new List<Autodesk.Revit.DB.Curve> { Line.CreateBound(new XYZ(0, 0, 0), new XYZ(2, 0, 0)), Line.CreateBound(new XYZ(1, -1, 0), r) } } };
			Assert.True(q.IsAlmostEqualTo(new Gen.MgtCmdElement("ELEMENT", "", "").calcNodeOFCrossElem(walls).Single()));
		}

		// without Revit's resource library (as here) the Revit names keep their defaults
		[Fact]
		public void RevitStringsKeepTheirDefaultsWithoutTheResourceLibrary()
		{
			// This must run before the name is read.
			LocalizationUtilities.initializeRevitString();
			Assert.Equal("Structural Columns", LocalizationUtilities.csStructuralColumns);
		}

		[Fact]
		public void AnEmptyFileNameFails()
		{
			List<string> seen = new List<string>();
			Assert.Equal(1, Export("", seen));
			Assert.Equal("Enter the model file name and the backup file name.", seen.Last());
		}
	}
}
