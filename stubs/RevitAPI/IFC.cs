// Stand-in for Revit's RevitAPIIFC (Autodesk.Revit.DB.IFC): sorting planar curve loops into outer loops and their holes.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB.IFC
{
	public static class ExporterIFCUtils
	{
		// one group per outer loop: the outer loop first, then the loops directly inside it (holes)
		public static IList<IList<CurveLoop>> SortCurveLoops(IList<CurveLoop> loops)
		{
			List<List<XYZ>> pts = loops.Select(l => l.Select(c => c.GetEndPoint(0)).ToList()).ToList();
			XYZ n = pts.Select(PlanarFace.Newell).OrderByDescending(v => v.GetLength()).First().Normalize();
			XYZ x = (n.CrossProduct(XYZ.BasisZ).GetLength() > 1e-6 ? n.CrossProduct(XYZ.BasisZ) : XYZ.BasisX).Normalize();
			XYZ y = n.CrossProduct(x);
			List<List<UV>> polys = pts.Select(l => l.Select(p => new UV(p.DotProduct(x), p.DotProduct(y))).ToList()).ToList();
			List<double> areas = pts.Select(l => PlanarFace.Newell(l).GetLength()).ToList();

			// containers of each loop, tested with a vertex not on the container's boundary
			List<List<int>> containers = new List<List<int>>();
			for (int i = 0; i < loops.Count; i++)
				containers.Add(Enumerable.Range(0, loops.Count).Where(j => j != i && areas[j] > areas[i] &&
					polys[i].Any(p => !PlanarFace.OnPolygon(polys[j], p) && PlanarFace.InPolygon(polys[j], p))).ToList());

			List<IList<CurveLoop>> groups = new List<IList<CurveLoop>>();
			Dictionary<int, List<CurveLoop>> byOuter = new Dictionary<int, List<CurveLoop>>();
			for (int i = 0; i < loops.Count; i++)
				if (containers[i].Count % 2 == 0)
				{
					byOuter[i] = new List<CurveLoop> { loops[i] };
					groups.Add(byOuter[i]);
				}
			for (int i = 0; i < loops.Count; i++)
				if (containers[i].Count % 2 == 1)
					byOuter[containers[i].OrderBy(j => areas[j]).First()].Add(loops[i]);
			return groups;
		}
	}
}
