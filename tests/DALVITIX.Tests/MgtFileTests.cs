/*
 * Checks that a model built in the export database and written by ExptDatabase.Export reads back
 * through the import database with its nodes, elements, section, thickness, material and Revit id
 * map intact. The output paths and unit factor are set as static fields of ExCmdRvt2DALVITIX
 * before Export, and the files are read back from those same paths. Also checks that story
 * comparison finds no change between identical rows and that unit factors ignore letter case.
 */
using System.Collections.Generic;
using System.IO;
using ElementId = Autodesk.Revit.DB.ElementId;
using DALVITIX;
using Gen;
using Xunit;

namespace DALVITIX.Tests
{
	// the export's MGT writer and the import's MGT reader agree on one file
	public class MgtFileTests
	{
		[Fact]
		public void ExportedModelIsReadBackWithItsIdMap()
		{
			// A fresh random directory keeps the written files of separate runs apart.
			string dir = Path.Combine(Path.GetTempPath(), "dalvitix-mgt-" + Path.GetRandomFileName());
			Directory.CreateDirectory(dir);
			ExptDatabase.instance.Initialize();
			ExCmdRvt2DALVITIX.UnitFactor = new UnitConvFactors("m", "kN");
			ExCmdRvt2DALVITIX.ListMember = new List<Member>();
			ExCmdRvt2DALVITIX.MgtFileName = Path.Combine(dir, "m.mct");
			ExCmdRvt2DALVITIX.RmgFileName = Path.Combine(dir, "m.rmg");
			ExCmdRvt2DALVITIX.LogFileName = Path.Combine(dir, "m.log");

			int n1 = ExptDatabase.cmdNode.addNode(0, 0, 0);
			int n2 = ExptDatabase.cmdNode.addNode(10, 0, 0);
			int n3 = ExptDatabase.cmdNode.addNode(10, 10, 0);
			int n4 = ExptDatabase.cmdNode.addNode(0, 10, 0);
			int iMat = ExptDatabase.cmdMaterial.addMaterial(new Gen.Material(0, MaterialType.STEEL, "SS275", 0, 0, false, "KS", "SS275"));
			int iSec = ExptDatabase.cmdSection.addSection(new Section(0, SectionType.DBUSER, "H300", "CC", true, "H", "KS", "H 300x300x10/15"));
			int iThk = ExptDatabase.cmdThickness.addThickness(new Thickness(0, "VALUE", true, 0.5, 0));
			int beam = ExptDatabase.cmdElement.addElement(ElementType.BEAM, iMat, iSec, n1, n2, 0.0);
			int plate = ExptDatabase.cmdElement.addElement(ElementType.PLATE, iMat, iThk, n1, n2, n3, n4, 1, 0);
			ExptDatabase.IDs.Add(new IDMAP(new ElementId(345), beam, "element"));
			ExptDatabase.IDs.Add(new IDMAP(new ElementId(346), plate, "element"));
			ExptDatabase.IDs.Add(new IDMAP(new ElementId(77), iSec, "section"));
			ExptDatabase.Export();

			// The id map rows stay out of the .mct, so the import reads the .rmg file to recover
			// them.
			Assert.DoesNotContain("*REVITMGTMAP", File.ReadAllText(ExCmdRvt2DALVITIX.MgtFileName));
			ImptDatabase.instance.Initialize();
			Assert.True(ImptDatabase.instance.ReadMgtOriginal(ExCmdRvt2DALVITIX.RmgFileName));

			Assert.Equal(4, ImptDatabase.Nodes.Originals.Count);
			MGTNode node = (MGTNode)ImptDatabase.Nodes.Originals[n3];
			// Node n3 was added at (10, 10, 0) in feet, and 10 × 0.3048 gives 3.048 m.
			Assert.Equal(3.048, node.cx, 6);
			Assert.Equal(3.048, node.cy, 6);
			MGTElement b = (MGTElement)ImptDatabase.Elems.Originals[beam];
			Assert.Equal(ElementType.BEAM, b.type);
			Assert.Equal(new[] { iMat, iSec, n1, n2 }, new[] { b.iMAT, b.iPRO, b.iN1, b.iN2 });
			MGTElement p = (MGTElement)ImptDatabase.Elems.Originals[plate];
			Assert.Equal(new[] { n1, n2, n3, n4 }, new[] { p.iN1, p.iN2, p.iN3, p.iN4 });
			Assert.Equal("H 300x300x10/15", ImptDatabase.OriginalSections[iSec].name);
			// The thickness of 0.5 ft reads back as 0.5 × 0.3048 = 0.1524 m.
			Assert.Equal(0.5 * 0.3048, ImptDatabase.OriginalThicknesses[iThk].dTHIK_IN, 6);
			Assert.Single(ImptDatabase.Materials.Originals);
			Assert.Equal(345, IDMAP.GetRevitID(beam, "element").IntegerValue);
			Assert.Equal(77, IDMAP.GetRevitID(iSec, "section").IntegerValue);
			// The plate was mapped only as "element", so a lookup under "section" gives the
			// invalid id because ids are keyed by their kind.
			Assert.Equal(ElementId.InvalidElementId, IDMAP.GetRevitID(plate, "section"));
		}

		// the example's upper story stands at 12 ft = 3.6576 m: the same story in both files is no change
		[Fact]
		public void AStoryOffAWholeMetreIsMatched()
		{
			// The same rows serve as both the original and the revised file, so every story is
			// compared with itself.
			string[] rows = { "*STORY  ; Story", " Level 1, 0, NO", " Level 2, 3.6576, NO" };
			G2R.MgtCompareStory stories = new G2R.MgtCompareStory();
			stories.ReadMgtOriginal(ref rows);
			stories.ReadMgtRevised(ref rows);
			Assert.Empty(stories.FindChanges());
		}

		[Fact]
		public void UnitFactorsIgnoreTheCaseOfUnitNames()
		{
			UnitConvFactors mixed = new UnitConvFactors("Mm", "kN");
			UnitConvFactors upper = new UnitConvFactors("MM", "KN");
			// A foot is 304.8 mm, whatever the case of "Mm".
			Assert.Equal(304.8, mixed.LengthRatio, 9);
			Assert.Equal(upper.StressRatio, mixed.StressRatio, 12);
			// 1 N/m2 is 0.3048 kg/(ft s2) in Revit's internal units; in kN/mm2 that is 1e-9
			Assert.Equal(1e-9, mixed.StressRatio * 0.3048, 15);
		}
	}
}
