// Stand-in for the cm2 2D mesher wrapper (cm2wrapper): a constrained Delaunay triangulation of the given boundary edges
// and hard nodes, clipped to the bounded domain (holes excluded), with interior nodes added (appended to the node list)
// so that the triangle size follows the boundary spacing.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace cm2wrapper
{
	public class UVPoint
	{
		public double u, v;

		public UVPoint(double u, double v) { this.u = u; this.v = v; }
	}

	public class Mesher
	{
		const double Eps = 1e-12;

		int id;
		List<UVPoint> nodes;
		List<XYZ> nodes3D;
		List<Tuple<int, int>> boundaries;
		List<int> innerNodes;
		List<Tuple<int, int, int, int>> elems;
		List<Tuple<int, int>> freeEdgeElems;

		// working triangulation in coordinates scaled to the unit box; vertices 0..2 are the super triangle
		readonly List<double> X = new List<double>(), Y = new List<double>();
		readonly List<int[]> tris = new List<int[]>();
		readonly List<bool> alive = new List<bool>(), inside = new List<bool>();
		readonly Dictionary<long, int> edgeTri = new Dictionary<long, int>();
		readonly HashSet<long> fixedEdges = new HashSet<long>();

		public void Initialize(int id) { this.id = id; }
		public void SetNodes(List<UVPoint> nodes) { this.nodes = nodes; }
		public void SetNodes3D(List<XYZ> nodes) { nodes3D = nodes; }
		public void SetBoundaries(List<Tuple<int, int>> edges) { boundaries = edges; }
		public void SetInnerNodes(List<int> nodeIndices) { innerNodes = nodeIndices; }
		public void SetElems(List<Tuple<int, int, int, int>> elements) { elems = elements; }
		public void SetFreeEdgeElems(List<Tuple<int, int>> edges) { freeEdgeElems = edges; }

		static long Key(int a, int b) => ((long)a << 32) | (uint)b;
		static long Undirected(int a, int b) => a < b ? Key(a, b) : Key(b, a);
		double Orient(int a, int b, int c) => (X[b] - X[a]) * (Y[c] - Y[a]) - (Y[b] - Y[a]) * (X[c] - X[a]);

		double InCircle(int[] t, int d)
		{
			double ax = X[t[0]] - X[d], ay = Y[t[0]] - Y[d], bx = X[t[1]] - X[d], by = Y[t[1]] - Y[d], cx = X[t[2]] - X[d], cy = Y[t[2]] - Y[d];
			return (ax * ax + ay * ay) * (bx * cy - cx * by) - (bx * bx + by * by) * (ax * cy - cx * ay) + (cx * cx + cy * cy) * (ax * by - bx * ay);
		}

		int AddTri(int a, int b, int c, bool isInside)
		{
			int t = tris.Count;
			tris.Add(new[] { a, b, c });
			alive.Add(true);
			inside.Add(isInside);
			edgeTri[Key(a, b)] = t; edgeTri[Key(b, c)] = t; edgeTri[Key(c, a)] = t;
			return t;
		}

		void Kill(int t)
		{
			alive[t] = false;
			for (int i = 0; i < 3; i++)
			{
				long k = Key(tris[t][i], tris[t][(i + 1) % 3]);
				if (edgeTri.TryGetValue(k, out int o) && o == t)
					edgeTri.Remove(k);
			}
		}

		int Neighbor(int a, int b) => edgeTri.TryGetValue(Key(b, a), out int t) ? t : -1;

		bool Contains(int t, int p) => Orient(tris[t][0], tris[t][1], p) >= -Eps && Orient(tris[t][1], tris[t][2], p) >= -Eps && Orient(tris[t][2], tris[t][0], p) >= -Eps;

		// walk from the newest triangle towards p; a scan when the walk leaves the triangulation
		int Locate(int p)
		{
			int t = tris.Count - 1;
			while (!alive[t]) t--;
			for (int steps = 0; steps < tris.Count; steps++)
			{
				int next = -1;
				for (int i = 0; i < 3 && next < 0; i++)
					if (Orient(tris[t][i], tris[t][(i + 1) % 3], p) < -Eps)
						next = Neighbor(tris[t][i], tris[t][(i + 1) % 3]);
				if (next < 0)
					break;
				t = next;
			}
			if (Contains(t, p))
				return t;
			for (t = 0; t < tris.Count; t++)
				if (alive[t] && Contains(t, p))
					return t;
			return -1;
		}

		// Bowyer-Watson insertion; the cavity does not cross fixed edges. Returns the vertex (an existing one when p coincides).
		int Insert(double x, double y, bool onlyInside)
		{
			X.Add(x); Y.Add(y);
			int p = X.Count - 1;
			int t0 = Locate(p);
			if (t0 >= 0 && onlyInside && !inside[t0])
				t0 = -1;
			// a vertex at the same place (vertex 0 of the super triangle never is)
			int same = t0 < 0 ? 0 : Array.Find(tris[t0], v => Math.Abs(X[v] - x) < 1e-10 && Math.Abs(Y[v] - y) < 1e-10);
			if (t0 < 0 || same > 0)
			{
				X.RemoveAt(p); Y.RemoveAt(p);
				return t0 < 0 ? -1 : same;
			}
			HashSet<int> cavity = new HashSet<int> { t0 };
			Stack<int> todo = new Stack<int>();
			todo.Push(t0);
			while (todo.Count > 0)
			{
				int[] t = tris[todo.Pop()];
				for (int i = 0; i < 3; i++)
				{
					int a = t[i], b = t[(i + 1) % 3], n = Neighbor(a, b);
					if (n >= 0 && !cavity.Contains(n) && !fixedEdges.Contains(Undirected(a, b)) && InCircle(tris[n], p) > Eps)
					{
						cavity.Add(n);
						todo.Push(n);
					}
				}
			}
			// keep the cavity star-shaped from p
			List<int[]> rim;
			while (true)
			{
				rim = new List<int[]>();
				int bad = -1;
				foreach (int c in cavity)
					for (int i = 0; i < 3; i++)
					{
						int a = tris[c][i], b = tris[c][(i + 1) % 3];
						if (cavity.Contains(Neighbor(a, b)))
							continue;
						rim.Add(new[] { a, b });
						if (Orient(a, b, p) <= Eps && c != t0)
							bad = c;
					}
				if (bad < 0)
					break;
				cavity.Remove(bad);
			}
			bool isInside = inside[t0];
			foreach (int c in cavity)
				Kill(c);
			foreach (int[] e in rim)
				AddTri(e[0], e[1], p, isInside);
			return p;
		}

		// flip the edge a-b shared by triangles (a,b,c) and (b,a,d) into c-d when their quad is convex
		bool Flip(int a, int b, out int c, out int d)
		{
			int t1 = edgeTri[Key(a, b)], t2 = edgeTri[Key(b, a)];
			c = tris[t1].First(v => v != a && v != b);
			d = tris[t2].First(v => v != a && v != b);
			if (Orient(a, d, c) <= Eps || Orient(d, b, c) <= Eps)
				return false;
			bool isInside = inside[t1];
			Kill(t1); Kill(t2);
			AddTri(a, d, c, isInside);
			AddTri(d, b, c, isInside);
			return true;
		}

		bool Crosses(int a, int b, int p, int q)
		{
			if (a == p || a == q || b == p || b == q)
				return false;
			return Orient(a, b, p) * Orient(a, b, q) < 0 && Orient(p, q, a) * Orient(p, q, b) < 0;
		}

		// Sloan's edge recovery by flips
		void Enforce(int a, int b)
		{
			if (edgeTri.ContainsKey(Key(a, b)) || edgeTri.ContainsKey(Key(b, a)))
			{
				fixedEdges.Add(Undirected(a, b));
				return;
			}
			Queue<int[]> crossing = new Queue<int[]>();
			for (int t = 0; t < tris.Count; t++)
				if (alive[t])
					for (int i = 0; i < 3; i++)
					{
						int p = tris[t][i], q = tris[t][(i + 1) % 3];
						if (p < q && Crosses(a, b, p, q))
						{
							if (fixedEdges.Contains(Undirected(p, q)))
								return;
							crossing.Enqueue(new[] { p, q });
						}
					}
			for (int guard = 0; crossing.Count > 0 && guard < 100000; guard++)
			{
				int[] e = crossing.Dequeue();
				if (!Flip(e[0], e[1], out int c, out int d))
					crossing.Enqueue(e);
				else if (Crosses(a, b, c, d))
					crossing.Enqueue(new[] { c, d });
			}
			if (crossing.Count == 0)
				fixedEdges.Add(Undirected(a, b));
		}

		// Lawson flips of the free edges until every one is locally Delaunay
		void Delaunay()
		{
			for (bool flipped = true; flipped;)
			{
				flipped = false;
				for (int t = 0; t < tris.Count; t++)
					for (int i = 0; i < 3 && alive[t]; i++)
					{
						int a = tris[t][i], b = tris[t][(i + 1) % 3], n = Neighbor(a, b);
						if (n >= 0 && !fixedEdges.Contains(Undirected(a, b)) && InCircle(tris[t], tris[n].First(v => v != a && v != b)) > Eps)
							flipped |= Flip(a, b, out int c, out int d);
					}
			}
		}

		// regions reached from the super triangle crossing an even number of boundary edges are outside (or holes)
		void Classify()
		{
			int[] depth = Enumerable.Repeat(int.MaxValue, tris.Count).ToArray();
			LinkedList<int> deque = new LinkedList<int>();
			for (int t = 0; t < tris.Count; t++)
				if (alive[t] && tris[t].Any(v => v < 3))
				{
					depth[t] = 0;
					deque.AddLast(t);
				}
			while (deque.Count > 0)
			{
				int t = deque.First.Value;
				deque.RemoveFirst();
				for (int i = 0; i < 3; i++)
				{
					int a = tris[t][i], b = tris[t][(i + 1) % 3], n = Neighbor(a, b);
					if (n < 0)
						continue;
					bool wall = fixedEdges.Contains(Undirected(a, b));
					if (depth[t] + (wall ? 1 : 0) < depth[n])
					{
						depth[n] = depth[t] + (wall ? 1 : 0);
						if (wall) deque.AddLast(n); else deque.AddFirst(n);
					}
				}
			}
			for (int t = 0; t < tris.Count; t++)
				inside[t] = alive[t] && depth[t] % 2 == 1 && depth[t] != int.MaxValue;
		}

		double SegmentDistance(int a, int b, double x, double y)
		{
			double dx = X[b] - X[a], dy = Y[b] - Y[a];
			double t = Math.Max(0, Math.Min(1, ((x - X[a]) * dx + (y - Y[a]) * dy) / (dx * dx + dy * dy)));
			return Math.Sqrt((X[a] + t * dx - x) * (X[a] + t * dx - x) + (Y[a] + t * dy - y) * (Y[a] + t * dy - y));
		}

		public bool Run()
		{
			List<int> used = boundaries.SelectMany(b => new[] { b.Item1, b.Item2 }).Concat(innerNodes).Distinct().ToList();
			if (used.Count < 3)
				return false;
			double minU = used.Min(i => nodes[i].u), minV = used.Min(i => nodes[i].v);
			double scale = Math.Max(used.Max(i => nodes[i].u) - minU, used.Max(i => nodes[i].v) - minV);
			X.Add(-10); Y.Add(-10); X.Add(20); Y.Add(-10); X.Add(-10); Y.Add(20);
			AddTri(0, 1, 2, false);

			Dictionary<int, int> vertexOf = new Dictionary<int, int>();
			foreach (int i in used)
				vertexOf[i] = Insert((nodes[i].u - minU) / scale, (nodes[i].v - minV) / scale, false);
			Dictionary<int, int> nodeOf = new Dictionary<int, int>();
			foreach (KeyValuePair<int, int> kv in vertexOf)
				if (!nodeOf.ContainsKey(kv.Value))
					nodeOf[kv.Value] = kv.Key;

			// boundary edges, split where another vertex lies on them
			List<int[]> fixes = new List<int[]>();
			foreach (Tuple<int, int> b in boundaries)
			{
				int a = vertexOf[b.Item1], c = vertexOf[b.Item2];
				if (a == c)
					continue;
				List<int> on = nodeOf.Keys.Where(v => v != a && v != c && SegmentDistance(a, c, X[v], Y[v]) < 1e-10)
					.OrderBy(v => (X[v] - X[a]) * (X[c] - X[a]) + (Y[v] - Y[a]) * (Y[c] - Y[a])).ToList();
				on.Insert(0, a);
				on.Add(c);
				for (int i = 0; i + 1 < on.Count; i++)
					fixes.Add(new[] { on[i], on[i + 1] });
			}
			foreach (int[] f in fixes)
				Enforce(f[0], f[1]);
			Delaunay();
			Classify();

			// interior nodes on a triangular lattice with the median boundary edge length as spacing
			List<double> lengths = fixes.Select(f => Math.Sqrt((X[f[1]] - X[f[0]]) * (X[f[1]] - X[f[0]]) + (Y[f[1]] - Y[f[0]]) * (Y[f[1]] - Y[f[0]]))).OrderBy(l => l).ToList();
			List<int> added = new List<int>();
			if (lengths.Count > 0)
			{
				double h = lengths[lengths.Count / 2];
				List<int> inVerts = Enumerable.Range(0, tris.Count).Where(t => inside[t]).SelectMany(t => tris[t]).Distinct().ToList();
				double x0 = inVerts.Min(v => X[v]), x1 = inVerts.Max(v => X[v]), y0 = inVerts.Min(v => Y[v]), y1 = inVerts.Max(v => Y[v]);
				int row = 0;
				for (double y = y0 + h * 0.5; y < y1; y += h * Math.Sqrt(0.75), row++)
					for (double x = x0 + (row % 2 == 0 ? h * 0.5 : h); x < x1; x += h)
					{
						if (fixes.Any(f => SegmentDistance(f[0], f[1], x, y) < 0.55 * h))
							continue;
						if (Enumerable.Range(3, X.Count - 3).Any(v => (X[v] - x) * (X[v] - x) + (Y[v] - y) * (Y[v] - y) < 0.3 * h * h))
							continue;
						int p = Insert(x, y, true);
						if (p == X.Count - 1 && !nodeOf.ContainsKey(p))
							added.Add(p);
					}
				Smooth(added);
				Delaunay();
			}

			// new nodes are appended to the caller's list
			foreach (int p in added)
			{
				nodeOf[p] = nodes.Count;
				nodes.Add(new UVPoint(minU + X[p] * scale, minV + Y[p] * scale));
			}
			Dictionary<long, int> edgeUse = new Dictionary<long, int>();
			for (int t = 0; t < tris.Count; t++)
				if (alive[t] && inside[t])
				{
					int[] v = tris[t];
					elems.Add(new Tuple<int, int, int, int>(nodeOf[v[0]], nodeOf[v[1]], nodeOf[v[2]], -1));
					for (int i = 0; i < 3; i++)
					{
						long k = Undirected(v[i], v[(i + 1) % 3]);
						edgeUse[k] = edgeUse.TryGetValue(k, out int n) ? n + 1 : 1;
					}
				}
			int e = 0;
			for (int t = 0; t < tris.Count; t++)
				if (alive[t] && inside[t])
				{
					for (int i = 0; i < 3; i++)
						if (edgeUse[Undirected(tris[t][i], tris[t][(i + 1) % 3])] == 1)
							freeEdgeElems.Add(new Tuple<int, int>(e, i));
					e++;
				}
			return elems.Count > 0;
		}

		// Laplacian smoothing of the added nodes, a move kept only while every triangle around the node stays valid
		void Smooth(List<int> movable)
		{
			for (int pass = 0; pass < 3; pass++)
			{
				Dictionary<int, List<int>> around = movable.ToDictionary(v => v, v => new List<int>());
				for (int t = 0; t < tris.Count; t++)
					if (alive[t])
						foreach (int v in tris[t])
							if (around.ContainsKey(v))
								around[v].Add(t);
				foreach (int v in movable)
				{
					List<int> ring = around[v].SelectMany(t => tris[t]).Where(w => w != v).Distinct().ToList();
					double ox = X[v], oy = Y[v];
					X[v] = ring.Average(w => X[w]);
					Y[v] = ring.Average(w => Y[w]);
					if (around[v].Any(t => Orient(tris[t][0], tris[t][1], tris[t][2]) <= Eps))
					{
						X[v] = ox;
						Y[v] = oy;
					}
				}
			}
		}
	}
}
