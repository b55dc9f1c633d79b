using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Gen;
using Xunit;

namespace DALVITIX.Tests
{
	// the export's writers of levels, grids, supports, links, releases, load cases, loads and combinations on examples/frame.json
	public class WriterTests
	{
		// every data row of the file: its command, the load case it is written under (*USE-STLD) and its fields
		static List<Tuple<string, string, string[]>> Rows(string file)
		{
			var rows = new List<Tuple<string, string, string[]>>();
			string cmd = "", lc = "";
			// Blank lines and ';' comments are skipped. A load case from *USE-STLD holds for every
			// later row until the next *USE-STLD, even across commands.
			foreach (string l in File.ReadAllLines(file).Where(l => l.Trim() != "" && !l.StartsWith(";"))) {
				if (l.StartsWith("*USE-STLD"))
					lc = l.Split(',')[1].Trim();
				else if (l.StartsWith("*"))
					cmd = l.Split(' ')[0].Substring(1);
				else
					rows.Add(Tuple.Create(cmd, lc, l.Split(',').Select(s => s.Trim()).ToArray()));
			}
			return rows;
		}

		// the rows of the export of examples/frame.json after the given text replacements (old, new, ...)
		static List<Tuple<string, string, string[]>> ExportEdited(params string[] edits)
		{
			string dir = HostRun.TempDir(), model = Path.Combine(dir, "model.json"), mct = Path.Combine(dir, "model.mct");
			string json = File.ReadAllText(HostRun.Example("frame.json"));
			// Edits come in pairs, so an odd count throws. A search text that is not found leaves
			// the model unchanged without error.
			for (int i = 0; i < edits.Length; i += 2)
				json = json.Replace(edits[i], edits[i + 1]);
			File.WriteAllText(model, json);
			Assert.Equal(0, ExportTests.Export(mct, new List<string>(), model));
			return Rows(mct);
		}

		[Fact]
		public void EachCommandHasTheRowsTheModelImplies()
		{
			string mct = Path.Combine(HostRun.TempDir(), "frame.mct");
			Assert.Equal(0, ExportTests.Export(mct, new List<string>()));
			var all = Rows(mct);
			Func<string, string[][]> of = cmd => all.Where(r => r.Item1 == cmd).Select(r => r.Item3).ToArray();
			Func<string, string, string[][]> under = (cmd, lc) => all.Where(r => r.Item1 == cmd && r.Item2 == lc).Select(r => r.Item3).ToArray();
			// nodes in feet as in the model; the elements of a Revit element from the id map
			Dictionary<string, double[]> nodes = of("NODE").ToDictionary(r => r[0], r => r.Skip(1).Select(v => double.Parse(v) / 0.3048).ToArray());
			// The coordinate differences summed must be under 1e-6 ft. Single throws when no node
			// or more than one node lies there.
			Func<double, double, double, string> at = (x, y, z) => nodes.Single(n => Math.Abs(n.Value[0] - x) + Math.Abs(n.Value[1] - y) + Math.Abs(n.Value[2] - z) < 1e-6).Key;
			var map = Rows(Path.ChangeExtension(mct, ".rmg")).Where(r => r.Item1 == "REVITMGTMAP").Select(r => r.Item3).ToArray();
			// Map row fields: Revit id, then element number, then kind.
			Func<string, string[]> elems = id => map.Where(r => r[0] == id && r[2] == "element").Select(r => r[1]).ToArray();

			Assert.Equal(new[] { "Level 1|0|NO", "Level 2|3.6576|NO" }, of("STORY").Select(r => string.Join("|", r)));
			Assert.Equal(new[] { "Name=default", "X=", "0|", "7.3152", "Y=", "0|", "6.096" }, of("GRIDLINE").Select(r => string.Join("|", r)));

			// the wall's fixed base line and the fixed column bases; the pinned base at the wall's end merged with the wall's fixity
			Assert.Equal(nodes.Where(n => n.Value[0] == 0 && n.Value[2] == 0).Select(n => n.Key).Concat(new[] { at(24, 0, 0) }).OrderBy(n => n),
				of("CONSTRAINT").Where(r => r[1] == "111111").Select(r => r[0]).OrderBy(n => n));
			// Every constraint row is fully fixed, so no partial support was written.
			Assert.Equal(of("CONSTRAINT").Length, of("CONSTRAINT").Count(r => r[1] == "111111"));
			// the spring base: 1000 kN/m vertically, rigid in the fixed directions
			Assert.Equal(new[] { at(24, 20, 0), "LINEAR", "100000000000000", "100000000000000", "1000" }, of("SPRING").Single().Take(5));
			Assert.Equal(new[] { "1", at(12, 0, 12), at(12, -2, 12), "GEN" }, of("ELASTICLINK").Single().Take(4));

			// the beam pinned at both ends: its first element released at i, its last at j; the member lists its elements
			string[] beam = elems("414");
			string[][] rls = of("FRAME-RLS");
			// Each release takes two rows: element, flag and i-end values, then the j-end values.
			Assert.Equal(new[] { beam.First(), "NO", "000111" }, rls[0].Take(3));
			Assert.Equal("000000", rls[1][0]);
			Assert.Equal(new[] { beam.Last(), "NO", "000000" }, rls[2].Take(3));
			Assert.Equal("000111", rls[3][0]);
			// The member row gives the first element in field 1 and the rest from field 3 on.
			Assert.Contains(of("MEMBER"), r => r[1] == beam[0] && r.Skip(3).SequenceEqual(beam.Skip(1)));

			// loads in kN and m under their load cases
			Assert.Equal(new[] { "DL|D|Dead", "LL|L|Live", "WL|W|Wind" }, of("STLDCASE").Select(r => string.Join("|", r)));
			string[] pl = under("CONLOAD", "LL").Single(), wl = under("CONLOAD", "WL").Single();
			Assert.Equal(at(12, 20, 12), pl[0]);
			Assert.Equal(-10, double.Parse(pl[3]), 6);
			Assert.Equal(at(0, 20, 12), wl[0]);
			Assert.Equal(5, double.Parse(wl[1]), 6);
			Assert.Equal(elems("410").OrderBy(e => e), under("BEAMLOAD", "DL").Select(r => r[0]).OrderBy(e => e));
			Assert.All(under("BEAMLOAD", "DL"), r => Assert.Equal(new[] { "LINE", "UNILOAD", "GZ", "NO", "NO", "", "", "", "", "0", "-5", "1", "-5" }, r.Skip(1).Take(13)));
			Assert.Equal(elems("501").OrderBy(e => e), under("PRESSURE", "LL").Select(r => r[0]).OrderBy(e => e));
			Assert.All(under("PRESSURE", "LL"), r => Assert.Equal(new[] { "PRES", "PLATE", "FACE", "GZ", "0", "0", "0", "NO", "-3" }, r.Skip(1).Take(9)));

			// the floor load on the bay framed by beams, whose edges are split at every joint
			Assert.Equal(new[] { "DL", "-1.5", "NO" }, of("FLOADTYPE")[1]);
			Assert.Equal(new[] { of("FLOADTYPE")[0][0], "4", "GZ", "NO", "", "", at(0, 0, 12), at(12, 0, 12), at(12, 20, 12), at(0, 20, 12) }, of("FLOORLOAD").Single());

			// combinations: a sum (iTYPE 0) of the load cases with their factors
			string[][] comb = of("LOADCOMB");
			Assert.Equal(new[] { "NAME=gLCB1", "GEN", "INACTIVE", "0", "0" }, comb[0].Take(5));
			Assert.Equal(new[] { "ST", "DL", "1.35", "ST", "LL", "1.5" }, comb[1]);
			Assert.Equal(new[] { "ST", "DL", "1.35", "ST", "LL", "1.05", "ST", "WL", "1.5" }, comb[3]);
		}

		[Fact]
		public void EdgePressuresFollowTheNonUniformLineLoadAlongTheEdges()
		{
			// a line load on the slab's edge from x = 0 to x = 18 ft: -1 kN/m at its start, -4 kN/m at its end
			var all = ExportEdited("{ \"id\": 900,", "{ \"id\": 705, \"class\": \"LineLoad\", \"loadCase\": 611, \"host\": 470, \"curve\": [[0, 0, 12], [18, 0, 12]], " +
				"\"force1\": [0, 0, -1000], \"force2\": [0, 0, -4000], \"moment1\": [0, 0, 0], \"moment2\": [0, 0, 0] },\n{ \"id\": 900,");
			Dictionary<string, double> x = all.Where(r => r.Item1 == "NODE").ToDictionary(r => r.Item3[0], r => double.Parse(r.Item3[1]) / 0.3048);
			var edges = all.Where(r => r.Item1 == "PRESSURE" && r.Item3[3] == "EDGE").Select(r => r.Item3).ToArray();
			Assert.NotEmpty(edges);
			foreach (string[] r in edges) {
				// Fields 4 to 7 are the element's nodes. A "0" marks no fourth node, so a triangle
				// keeps three.
				string[] n = all.Single(e => e.Item1 == "ELEMENT" && e.Item3[0] == r[0]).Item3.Skip(4).Take(4).Where(v => v != "0").ToArray();
				// The edge number in field 4 counts from 1. Edge k runs from node k to the next
				// node, wrapping round to the first.
				int k = int.Parse(r[4]) - 1;
				// The load runs linearly from -1 at x = 0 to -4 at x = 18, e.g. x = 9 ft gives
				// -2.5.
				Assert.Equal(-1 - 3 * x[n[k]] / 18, double.Parse(r[10]), 6);
				Assert.Equal(-1 - 3 * x[n[(k + 1) % n.Length]] / 18, double.Parse(r[11]), 6);
			}
		}

		[Fact]
		public void SteelCombinationsTakeTheSteelStatesAndAreCopiedOnce()
		{
			// SLS1 for general and steel design; SC1 and SC2 (steel) both refer to ULS1, which is only a general combination
			var all = ExportEdited("{ \"id\": 910,", "{ \"id\": 901, \"class\": \"LoadUsage\", \"name\": \"Steel\" },\n" +
				"{ \"id\": 912, \"class\": \"LoadCombination\", \"name\": \"SLS1\", \"state\": \"Serviceability\", \"usages\": [900, 901], \"components\": [[610, 1.0], [611, 1.0]] },\n" +
				"{ \"id\": 913, \"class\": \"LoadCombination\", \"name\": \"SC1\", \"state\": \"Ultimate\", \"usages\": [901], \"components\": [[910, 1.0]] },\n" +
				"{ \"id\": 914, \"class\": \"LoadCombination\", \"name\": \"SC2\", \"state\": \"Ultimate\", \"usages\": [901], \"components\": [[910, 0.5], [612, 1.0]] },\n{ \"id\": 910,");
			string[][] heads = all.Where(r => r.Item1 == "LOADCOMB" && r.Item3[0].StartsWith("NAME=")).Select(r => r.Item3).ToArray();
			// The description in field 5 starts with the combination's name and a colon.
			Func<string, string, string[]> states = (type, name) => heads.Where(h => h[1] == type && h[5].StartsWith(name + ":")).Select(h => h[2]).ToArray();
			Assert.Equal(new[] { "ACTIVE" }, states("GEN", "SLS1"));
			Assert.Equal(new[] { "SERVICE" }, states("STEEL", "SLS1"));
			// SC1 and SC2 both refer to ULS1, yet a single steel copy of it is expected.
			Assert.Equal(new[] { "STRENGTH" }, states("STEEL", "ULS1"));
		}

		[Fact]
		public void LineSpringsAreWrittenInTheirOwnUnits()
		{
			// the wall's base line on springs: 1000 kN/m/m vertically, 1 kN*m/rad/m about the line
			var all = ExportEdited("\"host\": 471, \"curve\": [[0, 0, 0], [0, 20, 0]] }", "\"host\": 471, \"curve\": [[0, 0, 0], [0, 20, 0]], \"params\": { " +
				"\"BOUNDARY_DIRECTION_Z\": 2, \"BOUNDARY_LINEAR_RESTRAINT_Z\": 304800.0, \"BOUNDARY_DIRECTION_ROT_X\": 2, \"BOUNDARY_LINEAR_RESTRAINT_ROT_X\": 3280.84 } }");
			// The wall's base line: nodes at x = 0 and z = 0.
			var nodes = all.Where(r => r.Item1 == "NODE").Where(r => double.Parse(r.Item3[1]) == 0 && double.Parse(r.Item3[3]) == 0).Select(r => r.Item3[0]);
			string[][] springs = all.Where(r => r.Item1 == "SPRING" && nodes.Contains(r.Item3[0])).Select(r => r.Item3).ToArray();
			Assert.NotEmpty(springs);
			// Every base-line node carries exactly one spring.
			Assert.Equal(nodes.Count(), springs.Length);
			Assert.All(springs, r => {
				Assert.Equal(1000, double.Parse(r[4]), 6);
				Assert.All(r.Skip(5).Take(3), v => Assert.Equal(1, double.Parse(v), 4));
			});
		}

		[Fact]
		public void FloorLoadTypesKeepEveryLoadCase()
		{
			ExptDatabase.instance.Initialize();
			ExCmdRvt2DALVITIX.UnitFactor = new UnitConvFactors("m", "kN");
			// Multiplying by the area load ratio turns these values back into -1.5 and -3 in the
			// file.
			double perPa = 1 / ExCmdRvt2DALVITIX.UnitFactor.AreaLoadRatio;
			ExptDatabase.cmdFloadType.addFloadType("F1", "", "DL", -1.5 * perPa, false, "LL", -3 * perPa, true, "", 0, false, "", 0, false);
			StringBuilder sb = new StringBuilder();
			ExptDatabase.cmdFloadType.writeCmd(ref sb);
			// The fifth line of the output is the data row.
			Assert.Equal("DL|-1.5|NO|LL|-3|YES", string.Join("|", sb.ToString().Split('\n')[4].Split(',').Select(v => v.Trim())));
		}

		[Fact]
		public void WritersUseTheDecimalPointUnderACommaCulture()
		{
			ExptDatabase.instance.Initialize();
			ExCmdRvt2DALVITIX.UnitFactor = new UnitConvFactors("m", "kN");
			ExptDatabase.cmdLoadComb.addLoadComb(new LoadComb { sName = "gLCB1", active = "ACTIVE", sDesc = "ULS1", arsAnals = new[] { "ST" }, arsLCNames = new[] { "DL" }, ardFactors = new[] { 1.35 } });
			Gen.Material conc = new Gen.Material(0, MaterialType.CONC, "C24", 0, 0, false, "KS", "C24");
			// Set so that the written strength is 2.5 in the file's stress units.
			conc.fc = 2.5 / ExCmdRvt2DALVITIX.UnitFactor.StressRatio;
			ExptDatabase.cmdMaterial.addMaterial(conc);
			StringBuilder sb = new StringBuilder();
			MemoryStream dgn = new MemoryStream();
			StreamWriter sw = new StreamWriter(dgn);
			CultureInfo was = Thread.CurrentThread.CurrentCulture;
			// German formatting uses a decimal comma. Written that way, 1.35 would become "1,35"
			// and add a field to each comma-separated row.
			Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
			try {
				ExptDatabase.cmdLoadComb.writeCmd(ref sb);
				ExptDatabase.cmdMaterial.writeDgnMatlCmd(sw);
				sw.Flush();
			}
			finally {
				// The culture is put back even when a writer throws, so later tests on this thread
				// are not affected.
				Thread.CurrentThread.CurrentCulture = was;
			}
			Assert.Contains("NAME=gLCB1,  GEN,  ACTIVE,  0,   0,  ULS1:   1.35DL\n", sb.ToString());
			string[] row = Encoding.UTF8.GetString(dgn.ToArray()).Split('\n').Single(l => l.StartsWith(" 1,")).Split(',');
			// A decimal comma anywhere in the row would raise this count above 16.
			Assert.Equal(16, row.Length);
			Assert.Equal(2.5, double.Parse(row[12], CultureInfo.InvariantCulture), 6);
		}
	}
}
