using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Xunit;

namespace DALVITIX.Tests
{
	// "Update model" from the host: examples/frame.json is exported, its .mct edited as a user of the analysis program would, then imported
	public class ImportTests : IClassFixture<ImportTests.Exported>
	{
		/// <summary>
		/// The export runs once for the class. Every test writes only into its own TempDir, so the
		/// exported files stay unchanged.
		/// </summary>
		public class Exported
		{
			internal readonly string Mct = Path.Combine(HostRun.TempDir(), "frame.mct");

			public Exported()
			{
				// the export's own answers (ExportTests)
				Assert.Equal(0, ExportTests.Export(Mct, new List<string>()));
			}
		}

		readonly Exported exported;
		public ImportTests(Exported exported) { this.exported = exported; }

		int Import(string mct, string log, string saved, string rmg = null, Action<DataGridView> mapping = null)
		{
			// The updated model is saved to the path after --save, and that file is what the tests
			// open.
			return HostRun.Run(new[] { HostRun.Example("frame.json"), "DALVITIX.ExCmdCiv2Rvt", "--save", saved }, f => {
				if (f.GetType().Name == "StartImportMgtForm") {
					// Unless given, the original is the backup written by the fixture's export.
					HostRun.Set(f, "revitModelText", rmg ?? Path.ChangeExtension(exported.Mct, ".rmg"));
					HostRun.Set(f, "norbeviaModelText", mct);
					HostRun.Set(f, "logFileText", log);
				}
				else if (f.GetType().Name != "DlgSectionMappingResult")
					return false;
				f.BeginInvoke((Action)(() => {
					// The mapping is edited before OK so the import uses it.
					if (mapping != null && f.GetType().Name == "DlgSectionMappingResult") mapping(HostRun.Find<DataGridView>(f, "resultGrid"));
					HostRun.Click(f, "okBtn");
				}));
				return true;
			});
		}

		// the MGT rows of a command: the line numbers and fields
		static List<KeyValuePair<int, string[]>> Rows(string[] lines, string cmd)
		{
			int start = Array.FindIndex(lines, l => l.StartsWith("*" + cmd + " "));
			// The index is taken before Skip, so each Key is the row's line in the file and edits
			// can be written back.
			return lines.Select((l, i) => new KeyValuePair<int, string[]>(i, l.Split(',').Select(s => s.Trim()).ToArray()))
				.Skip(start + 1).TakeWhile(r => !lines[r.Key].StartsWith("*")).Where(r => r.Value[0] != "" && !r.Value[0].StartsWith(";")).ToList();
		}

		[Fact]
		public void UpdateModelAppliesTheChangesOfTheRevisedModel()
		{
			string dir = HostRun.TempDir(), mct = Path.Combine(dir, "revised.mct"), log = Path.Combine(dir, "update.log"), saved = Path.Combine(dir, "out.json");
			List<string> lines = File.ReadAllLines(exported.Mct).ToList();
			string[] rmg = File.ReadAllLines(Path.ChangeExtension(exported.Mct, ".rmg"));
			// Gives the numbers the analysis file uses for one Revit id and kind.
			Func<string, string, string[]> gen = (revitId, type) => Rows(rmg, "REVITMGTMAP").Where(r => r.Value[0] == revitId && r.Value[2] == type).Select(r => r.Value[1]).ToArray();
			Func<string, string, KeyValuePair<int, string[]>> row = (cmd, id) => Rows(lines.ToArray(), cmd).Single(r => r.Value[0] == id);
			// Rewrites the line from its fields, with the file's leading space.
			Action<KeyValuePair<int, string[]>> put = r => lines[r.Key] = " " + string.Join(", ", r.Value);
			Func<string, double[]> at = n => row("NODE", n).Value.Skip(1).Select(double.Parse).ToArray();
			// z 3.6576 m = 12 ft. The comparison is exact, so it depends on the node text parsing
			// to these doubles.
			Func<double, double, string> top = (x, y) => Rows(lines.ToArray(), "NODE").Single(r => r.Value.Skip(1).Select(double.Parse).SequenceEqual(new[] { x, y, 3.6576 })).Value[0];

			// the base of a column goes 0.5 m down
			KeyValuePair<int, string[]> node = gen("402", "element").SelectMany(e => row("ELEMENT", e).Value.Skip(4).Take(2)).Select(n => row("NODE", n)).Single(n => n.Value[3] == "0");
			node.Value[3] = "-0.5"; put(node);
			// the section of the W12x26 beams becomes another DB section; the steel's elastic modulus 210 GPa; the slab 250 mm thick
			KeyValuePair<int, string[]> sect = row("SECTION", gen("312", "section")[0]);
			sect.Value[2] = sect.Value[15] = "H 300x300x10/15"; put(sect);
			KeyValuePair<int, string[]> matl = row("MATERIAL", gen("203", "material")[0]);
			matl.Value[10] = "210000000"; put(matl);
			KeyValuePair<int, string[]> thik = row("THICKNESS", gen("500", "s-thickness")[0]);
			thik.Value[3] = "0.25"; put(thik);
			// the elements of one girder move to a section the original model lacks
			KeyValuePair<int, string[]> newSect = row("SECTION", gen("311", "section")[0]);
			// The copied row takes max + 1, so no existing section number is reused.
			newSect.Value[0] = (Rows(lines.ToArray(), "SECTION").Max(r => int.Parse(r.Value[0])) + 1).ToString();
			foreach (KeyValuePair<int, string[]> e in gen("416", "element").Select(id => row("ELEMENT", id))) {
				e.Value[3] = newSect.Value[0]; put(e);
			}
			lines.Insert(Rows(lines.ToArray(), "SECTION").Last().Key + 1, " " + string.Join(", ", newSect.Value));
			// one element of a beam deleted, one beam added between existing nodes
			KeyValuePair<int, string[]> gone = row("ELEMENT", gen("411", "element").Last());
			// The deleted element's length in feet, measured along x.
			double goneLength = Math.Abs(at(gone.Value[5])[0] - at(gone.Value[4])[0]) / 0.3048;
			List<KeyValuePair<int, string[]>> elems = Rows(lines.ToArray(), "ELEMENT");
			// The new beam takes the steel material and the edited section, and runs from top(0,
			// 0) to top(7.3152, 6.096), i.e. 24 ft / 0.3048... that is, (0, 0, 12) to (24, 20, 12)
			// ft.
			lines.Insert(elems.Last().Key + 1, string.Format(" {0}, BEAM, {1}, {2}, {3}, {4}, 0", elems.Max(e => int.Parse(e.Value[0])) + 1,
				matl.Value[0], sect.Value[0], top(0, 0), top(7.3152, 6.096)));
			lines.RemoveAt(gone.Key);
			File.WriteAllLines(mct, lines);

			Assert.Equal(0, Import(mct, log, saved));
			Document doc = Document.Open(saved);
			List<FamilyInstance> members = new FilteredElementCollector(doc).OfClass(typeof(FamilyInstance)).Cast<FamilyInstance>().ToList();
			Func<XYZ, XYZ, bool> near = (a, b) => a.DistanceTo(b) < 1e-6;

			// the whole column now starts at a new level 0.5 m down
			FamilyInstance column = members.Single(m => m.Location is LocationPoint lp && near(lp.Point, new XYZ(24, 20, -0.5 / 0.3048)));
			// The column is made anew, not moved, so its old id is gone.
			Assert.Null(doc.GetElement(new ElementId(402)));
			Assert.Equal(-0.5 / 0.3048, ((Level)doc.GetElement(column.get_Parameter(BuiltInParameter.FAMILY_BASE_LEVEL_PARAM).AsElementId())).Elevation, 6);
			Assert.Equal(12, ((Level)doc.GetElement(column.get_Parameter(BuiltInParameter.FAMILY_TOP_LEVEL_PARAM).AsElementId())).Elevation, 6);
			// the beams of the changed section, and the new beam, take a new type of the shipped H family
			FamilyInstance added = members.Single(m => m.Location is LocationCurve lc
				&& near(lc.Curve.GetEndPoint(0), new XYZ(0, 0, 12)) && near(lc.Curve.GetEndPoint(1), new XYZ(24, 20, 12)));
			// The W12x26 beams are found in the original model and looked up by the same ids in
			// the saved one.
			IEnumerable<ElementId> w12 = new FilteredElementCollector(Document.Open(HostRun.Example("frame.json"))).OfClass(typeof(FamilyInstance))
				.Cast<FamilyInstance>().Where(m => m.Symbol.Id.IntegerValue == 312).Select(m => m.Id);
			foreach (FamilyInstance beam in w12.Select(id => (FamilyInstance)doc.GetElement(id)).Concat(new[] { added })) {
				Assert.Equal(StructuralType.Beam, beam.StructuralType);
				Assert.Equal("NORBEVIA Civil USER H Frame", beam.Symbol.Family.Name);
				Assert.Equal(0.30 / 0.3048, beam.Symbol.LookupParameter("H").AsDouble(), 6);
			}
			// the steel members, new ones too, take the revised steel (Pa = 0.3048 kg/(ft s2))
			foreach (FamilyInstance steel in new[] { (FamilyInstance)doc.GetElement(new ElementId(410)), added }) {
				Material m = (Material)doc.GetElement(steel.StructuralMaterialId);
				// 210e9 Pa × 0.3048 = 6.4008e10 in Revit's units.
				Assert.Equal(210e9 * 0.3048, ((PropertySetElement)doc.GetElement(m.StructuralAssetId)).GetStructuralAsset().YoungModulus.X, 0);
			}
			// the beam with a deleted element is re-made of the others
			Assert.Null(doc.GetElement(new ElementId(411)));
			List<FamilyInstance> pieces = members.Where(m => m.Location is LocationCurve lc && near(lc.Curve.GetEndPoint(0), new XYZ(lc.Curve.GetEndPoint(0).X, 20, 12))
				&& near(lc.Curve.GetEndPoint(1), new XYZ(lc.Curve.GetEndPoint(1).X, 20, 12))).ToList();
			Assert.Equal(gen("411", "element").Length - 1, pieces.Count);
			// The pieces must add up to the 24 ft beam less the deleted element.
			Assert.Equal(24 - goneLength, pieces.Sum(p => ((LocationCurve)p.Location).Curve.Length), 6);
			// the girder is re-made of its elements, in the type the Section Mapping made for the new section
			List<FamilyInstance> girder = members.Where(m => m.Location is LocationCurve lc && near(lc.Curve.GetEndPoint(0), new XYZ(24, lc.Curve.GetEndPoint(0).Y, 6))
				&& near(lc.Curve.GetEndPoint(1), new XYZ(24, lc.Curve.GetEndPoint(1).Y, 6))).ToList();
			Assert.Null(doc.GetElement(new ElementId(416)));
			// One member per element of the girder.
			Assert.Equal(gen("416", "element").Length, girder.Count);
			foreach (FamilyInstance piece in girder) {
				Assert.Equal("NORBEVIA Civil USER H Frame", piece.Symbol.Family.Name);
				Assert.Equal(0.40 / 0.3048, piece.Symbol.LookupParameter("H").AsDouble(), 6);
			}
			Assert.Equal(0.25 / 0.3048, ((FloorType)doc.GetElement(new ElementId(500))).GetCompoundStructure().GetWidth(), 6);

			string text = File.ReadAllText(log);
			// Added members are the re-made pieces, the re-made girder and the one new beam.
			foreach (string count in new[] { "Thicknesses edited: 1", "Sections edited: 2", "Materials edited: 1", "Members deleted: 1", "Members added: " + (pieces.Count + girder.Count + 1), "0 with the default section", "1 by end points" })
				Assert.Contains(count, text);
		}

		// the revised concrete, under the name of the Revit material, changes that material's asset; a column of one element
		// (both files: its elements joined, as a coarser element size gives) turns to its new beta angle
		[Fact]
		public void ARevitMaterialAndAColumnTakeTheRevisedValues()
		{
			string dir = HostRun.TempDir(), mct = Path.Combine(dir, "revised.mct"), log = Path.Combine(dir, "update.log"), saved = Path.Combine(dir, "out.json");
			string rmg = Path.Combine(dir, "original.rmg");
			// Joins the first MEMBER's elements into its first one: that element takes the last
			// element's end node and the given angle. The other rows and the MEMBER line are
			// removed from the bottom up, so the indices still to be removed stay valid.
			Func<string, string, string[]> oneElement = (file, angle) => {
				List<string> lines = File.ReadAllLines(file).ToList();
				KeyValuePair<int, string[]> member = Rows(lines.ToArray(), "MEMBER").First();
				List<KeyValuePair<int, string[]>> elems = Rows(lines.ToArray(), "ELEMENT").Where(r => r.Value[0] == member.Value[1] || member.Value.Skip(3).Contains(r.Value[0])).ToList();
				elems[0].Value[5] = elems.Last().Value[5];
				elems[0].Value[6] = angle;
				lines[elems[0].Key] = " " + string.Join(", ", elems[0].Value);
				foreach (int i in elems.Skip(1).Select(r => r.Key).Concat(new[] { member.Key }).OrderByDescending(i => i))
					lines.RemoveAt(i);
				return lines.ToArray();
			};
			// The original gets angle 90 and the revised 30, so the angle differs between the two
			// files.
			File.WriteAllLines(rmg, oneElement(Path.ChangeExtension(exported.Mct, ".rmg"), "90"));
			string[] revised = oneElement(exported.Mct, "30");
			KeyValuePair<int, string[]> conc = Rows(revised, "MATERIAL").Single(r => r.Value[1] == "CONC");
			revised[conc.Key] = " " + conc.Value[0] + ", CONC, Concrete C30/37, 0, 0, , C, NO, 0, 2, 33000000, 0.2, 1E-05, 24, 0";
			File.WriteAllLines(mct, revised);

			Assert.Equal(0, Import(mct, log, saved, rmg));
			Document doc = Document.Open(saved);
			Assert.Equal(33e9 * 0.3048, ((PropertySetElement)doc.GetElement(new ElementId(200))).GetStructuralAsset().YoungModulus.X, 0);
			// PlaceColumn's convention: a column of beta angle b stands turned by b - 90 degrees
			double turned = ((LocationPoint)doc.GetElement(new ElementId(400)).Location).Rotation - (30 - 90) * Math.PI / 180;
			Assert.Equal(0, Math.Sin(turned), 9);
			Assert.Equal(1, Math.Cos(turned), 9);
		}

		// a new beam and a new brace take the section of the concrete columns: each gets a type of the shipped framing family,
		// or the Revit type picked in its row of the Section Mapping
		[Theory]
		[InlineData(null), InlineData("Pipe : P216.3x8.2")]
		public void ABeamAndABraceOfAColumnSectionTakeAFramingType(string picked)
		{
			string dir = HostRun.TempDir(), mct = Path.Combine(dir, "revised.mct"), log = Path.Combine(dir, "update.log"), saved = Path.Combine(dir, "out.json");
			List<string> lines = File.ReadAllLines(exported.Mct).ToList();
			Func<double, double, double, string> node = (x, y, z) => Rows(lines.ToArray(), "NODE").Single(r => r.Value.Skip(1).Select(double.Parse).SequenceEqual(new[] { x, y, z })).Value[0];
			// The first BEAM element with section 1; its material field is reused.
			KeyValuePair<int, string[]> column = Rows(lines.ToArray(), "ELEMENT").First(r => r.Value[1] == "BEAM" && r.Value[3] == "1");
			List<KeyValuePair<int, string[]>> elems = Rows(lines.ToArray(), "ELEMENT");
			int next = elems.Max(e => int.Parse(e.Value[0])) + 1;
			// Both new elements end at (24, 20, 12) ft. This one starts at (0, 0, 12) ft and is
			// level, so it becomes the beam.
			lines.Insert(elems.Last().Key + 1, string.Format(" {0}, BEAM, {1}, 1, {2}, {3}, 0", next, column.Value[2], node(0, 0, 3.6576), node(7.3152, 6.096, 3.6576)));
			// This one rises from (0, 0, 0) and becomes the brace. Key + 2 puts it after the line
			// inserted just above, since elems holds the indices from before that insert.
			lines.Insert(elems.Last().Key + 2, string.Format(" {0}, BEAM, {1}, 1, {2}, {3}, 0", next + 1, column.Value[2], node(0, 0, 0), node(7.3152, 6.096, 3.6576)));
			File.WriteAllLines(mct, lines);

			Assert.Equal(0, Import(mct, log, saved, null, picked == null ? (Action<DataGridView>)null : grid => {
				// Column 5 takes the picked Revit type in every row.
				foreach (DataGridViewRow row in grid.Rows) row.Cells[5].Value = picked;
			}));
			Document doc = Document.Open(saved);
			List<FamilyInstance> added = new FilteredElementCollector(doc).OfClass(typeof(FamilyInstance)).Cast<FamilyInstance>()
				.Where(m => m.Location is LocationCurve lc && lc.Curve.GetEndPoint(1).DistanceTo(new XYZ(24, 20, 12)) < 1e-6 && lc.Curve.GetEndPoint(0).X + lc.Curve.GetEndPoint(0).Y < 1e-6).ToList();
			Assert.Equal(new[] { StructuralType.Beam, StructuralType.Brace }, added.Select(m => m.StructuralType).OrderBy(t => t).ToArray());
			foreach (FamilyInstance m in added)
				Assert.Equal(picked ?? "NORBEVIA Civil USER SB Frame", picked == null ? m.Symbol.Family.Name : m.Symbol.Family.Name + " : " + m.Symbol.Name);
		}

		[Fact]
		public void AMissingRevisedModelFailsAndLeavesTheModel()
		{
			string dir = HostRun.TempDir(), log = Path.Combine(dir, "update.log"), saved = Path.Combine(dir, "out.json");
			Assert.Equal(1, Import(Path.Combine(dir, "missing.mct"), log, saved));
			Assert.Contains("FileNotFoundException", File.ReadAllText(log));
			Func<string, int> count = model => new FilteredElementCollector(Document.Open(model)).OfClass(typeof(FamilyInstance)).GetElementCount();
			// A failed update still saves the model, with the same instance count.
			Assert.Equal(count(HostRun.Example("frame.json")), count(saved));
		}

		// a row that cannot be read, in the revised model or in the original, fails the update as a missing file does
		[Theory]
		[InlineData("ELEMENT", false), InlineData("SECTION", false), InlineData("MATERIAL", false), InlineData("THICKNESS", false), InlineData("ELEMENT", true)]
		public void AnUnreadableRowFailsAndLeavesTheModel(string cmd, bool inOriginal)
		{
			string dir = HostRun.TempDir(), log = Path.Combine(dir, "update.log"), saved = Path.Combine(dir, "out.json");
			string mct = Path.Combine(dir, "revised.mct"), rmg = Path.Combine(dir, "original.rmg");
			File.Copy(exported.Mct, mct);
			File.Copy(Path.ChangeExtension(exported.Mct, ".rmg"), rmg);
			string[] lines = File.ReadAllLines(inOriginal ? rmg : mct);
			int bad = Rows(lines, cmd).First().Key;
			// The leading "x" makes the row's first field unreadable as a number.
			lines[bad] = " x" + lines[bad].Trim();
			File.WriteAllLines(inOriginal ? rmg : mct, lines);

			Assert.Equal(1, Import(mct, log, saved, rmg));
			Assert.Contains("FormatException", File.ReadAllText(log));
			Func<string, int> count = model => new FilteredElementCollector(Document.Open(model)).OfClass(typeof(FamilyInstance)).GetElementCount();
			Assert.Equal(count(HostRun.Example("frame.json")), count(saved));
		}
	}
}
