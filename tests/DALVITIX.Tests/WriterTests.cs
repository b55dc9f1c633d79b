using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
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
			for (int i = 0; i < edits.Length; i += 2)
				json = json.Replace(edits[i], edits[i + 1]);
			File.WriteAllText(model, json);
			MethodInfo answer = typeof(ExportTests).GetMethod("Answer", BindingFlags.NonPublic | BindingFlags.Static);
			Assert.Equal(0, HostRun.Run(new[] { model, "DALVITIX.ExCmdRvt2DALVITIX" }, f => (bool)answer.Invoke(null, new object[] { f, mct, new List<string>() })));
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
			Func<double, double, double, string> at = (x, y, z) => nodes.Single(n => Math.Abs(n.Value[0] - x) + Math.Abs(n.Value[1] - y) + Math.Abs(n.Value[2] - z) < 1e-6).Key;
			var map = Rows(Path.ChangeExtension(mct, ".rmg")).Where(r => r.Item1 == "REVITMGTMAP").Select(r => r.Item3).ToArray();
			Func<string, string[]> elems = id => map.Where(r => r[0] == id && r[2] == "element").Select(r => r[1]).ToArray();

			Assert.Equal(new[] { "Level 1|0|NO", "Level 2|3.6576|NO" }, of("STORY").Select(r => string.Join("|", r)));
			Assert.Equal(new[] { "Name=default", "X=", "0|", "7.3152", "Y=", "0|", "6.096" }, of("GRIDLINE").Select(r => string.Join("|", r)));

			// the wall's fixed base line and the fixed column bases; the pinned base at the wall's end merged with the wall's fixity
			Assert.Equal(nodes.Where(n => n.Value[0] == 0 && n.Value[2] == 0).Select(n => n.Key).Concat(new[] { at(24, 0, 0) }).OrderBy(n => n),
				of("CONSTRAINT").Where(r => r[1] == "111111").Select(r => r[0]).OrderBy(n => n));
			Assert.Equal(of("CONSTRAINT").Length, of("CONSTRAINT").Count(r => r[1] == "111111"));
			// the spring base: 1000 kN/m vertically, rigid in the fixed directions
			Assert.Equal(new[] { at(24, 20, 0), "LINEAR", "100000000000000", "100000000000000", "1000" }, of("SPRING").Single().Take(5));
			Assert.Equal(new[] { "1", at(12, 0, 12), at(12, -2, 12), "GEN" }, of("ELASTICLINK").Single().Take(4));

			// the beam pinned at both ends: its first element released at i, its last at j; the member lists its elements
			string[] beam = elems("414");
			string[][] rls = of("FRAME-RLS");
			Assert.Equal(new[] { beam.First(), "NO", "000111" }, rls[0].Take(3));
			Assert.Equal("000000", rls[1][0]);
			Assert.Equal(new[] { beam.Last(), "NO", "000000" }, rls[2].Take(3));
			Assert.Equal("000111", rls[3][0]);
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
				string[] n = all.Single(e => e.Item1 == "ELEMENT" && e.Item3[0] == r[0]).Item3.Skip(4).Take(4).Where(v => v != "0").ToArray();
				int k = int.Parse(r[4]) - 1;
				Assert.Equal(-1 - 3 * x[n[k]] / 18, double.Parse(r[10]), 6);
				Assert.Equal(-1 - 3 * x[n[(k + 1) % n.Length]] / 18, double.Parse(r[11]), 6);
			}
		}
	}
}
