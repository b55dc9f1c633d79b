/*
 * Base class for one structural member being meshed. It links the physical and analytical platform
 * elements and collects node numbers, virtual edges and node parameters along each boundary curve;
 * subclasses implement MakeMesh. AddNodeOnEdge records where known nodes lie on an edge.
 * FilterParams and DivideParamInterval then turn those parameters into a sorted list of division
 * points spaced by MeshSize. Two members count as equal when they share the same analytical
 * element.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Analysis;
using Autodesk.Revit.DB.Structure;

namespace DALVITIX
{
    abstract class Member
    {
		/// <summary>
		/// Largest distance from a curve at which AddNodeOnEdge still counts a node as lying on
		/// that curve.
		/// </summary>
		public static double ZERO_TOL = 1e-8;

        public int AMID { get; set; }                     // Analytical Model ID
        public int PMID { get; set; }                     // Physical Model ID
        public bool IsSurface { get; private set; }
        public bool IsCurve { get; private set; }
		public Autodesk.Revit.DB.Element pe { get; set; }
		public AnalyticalElement ae { get; set; }        
		public Autodesk.Revit.DB.Element SourceElement => pe ?? ae;   // the physical element, or the analytical one when it has none
        public AnalyticalPanel ams { get; set; }
        public IList<Curve> amCurves { get; set; }
        public Face amFace { get; set; }
		public List<int> myElemList;
		public List<Tuple<int, int>> myFreeEdgeElemList;								// for hole

        internal List<int> Nodes { get; set; }		
        internal List<Tuple<int, int>> VEdges { get; set; }		
        /// <summary>
        /// For each boundary curve, the normalized parameters of the nodes found on it; filled by
        /// AddNodeOnEdge.
        /// </summary>
        public Dictionary<Curve, List<double>> DictPointsOnEdge { get; set; }	
		public Dictionary<Curve, IList<XYZ>> DictCurveTessel { get; set; }	
        public Gen.ElementType eElemType { get; set; }
        public int iMatl { get; set; }                               
        public int iSect { get; set; }							            
        public int iThik { get; set; }
        public double MeshSize { get; set; }
        public bool bMeshSuccess { get; set; }

		public Member()
        {
			Nodes = new List<int>();
            VEdges = new List<Tuple<int, int>>();
            DictPointsOnEdge = new Dictionary<Curve, List<double>>();
			DictCurveTessel = new Dictionary<Curve, IList<XYZ>>();

			myElemList = new List<int>();
			myFreeEdgeElemList = new List<Tuple<int, int>>();

            // -1 marks material, section and thickness as not yet assigned.
            iMatl = -1;
            iSect = -1;
            iThik = -1;
            bMeshSuccess = false;
		}        

        public void SetAsCurve()
        {
            IsSurface = false;
            IsCurve = true;
        }

        public void SetAsSurface()
        {
            IsSurface = true;
            IsCurve = false;
        }

        public override bool Equals(object obj)
        {
            Member member = obj as Member;
            return this.ae == member.ae;
        }        

        /// <summary>
        /// Matches Equals by hashing the analytical element's id, so both methods need ae to be
        /// set.
        /// </summary>
        public override int GetHashCode()
        {
            return (int)this.ae.Id.Value;
        }

		public abstract bool MakeMesh(List<XYZ> points, List<Curve> edges);

        public void AddNode(int NodeIndex)
        {
            this.Nodes.Add(NodeIndex);
        }

        /// <summary>
        /// Stores each undirected edge once: self-loops are ignored, and (a,b) counts as a
        /// duplicate of (b,a).
        /// </summary>
        public void AddVirtualEdge(ref Tuple<int, int> edge)
        {
            if (edge.Item1 == edge.Item2)
                return;

            foreach (var v in this.VEdges)
            {
                if (v.Item1 == edge.Item1 && v.Item2 == edge.Item2)
                    return;
                if (v.Item1 == edge.Item2 && v.Item2 == edge.Item1)
                    return;
            }

            this.VEdges.Add(edge);
        }

        public bool AddNodeOnEdge(Curve cv, int NodeIndex)
        {
            IntersectionResult cr = null;
            try
            {
                // Looks up the node's coordinates in the export database. A failed lookup or
                // projection makes the method return false instead of throwing.
                XYZ pt = Gen.ExptDatabase.cmdNode.getPointByNodeNumber(NodeIndex);
                cr = cv.Project(pt);
            }
            catch (System.Exception)
            {
                return false;
            }

			// A node farther than ZERO_TOL from its closest point on the curve is not on this
			// edge.
			if (cr.Distance > ZERO_TOL)
			{
				return false;
			}

			if (this.DictPointsOnEdge.ContainsKey(cv))
            {
			    // Stored as a normalized parameter, so 0 and 1 are the curve's ends whatever its
			    // raw parameter range is.
			    this.DictPointsOnEdge[cv].Add(cv.ComputeNormalizedParameter(cr.Parameter));
            }
            else
            {
                List<double> parameters = new List<double>();
                parameters.Add(cv.ComputeNormalizedParameter(cr.Parameter));
                this.DictPointsOnEdge.Add(cv, parameters);
            }

            return true;
        }

		/// <summary>
		/// Drops parameters outside [0, 1] and makes sure both ends are present; duplicates are
		/// kept. It iterates over a copy so that removing from the list is allowed.
		/// </summary>
		protected void FilterParams( List<double> parameters)
		{
			bool have0 = false;
			bool have1 = false;

            foreach (var param in parameters.ToList())
			{
				if (param < 0 || param > 1)
					parameters.Remove(param);
				
				if (param == 0)
					have0 = true;				
				
				if (param == 1)
					have1 = true;
			}

			if (!have0)
				parameters.Add(0.0);
			
			if (!have1)
				parameters.Add(1.0);
		}

		/// <summary>
		/// Splits each gap between consecutive parameters into pieces about MeshSize long, measured
		/// as the straight distance between the two evaluated points. Example: end points 2.5 apart
		/// with MeshSize 1 give iMulti 2, so one parameter is added at the midpoint.
		/// </summary>
		protected void  DivideParamInterval(List<double> parameters, Curve cv)
		{
			parameters.Sort();

			int num = parameters.Count - 1;
			// num is fixed before the loop and new values are appended at the end, so indices 0
			// through num still address the original sorted entries; the final sort merges
			// everything.
			for (int ii = 0; ii < num; ++ii)
			{					
                double p1 = parameters[ii];
				XYZ p1xyz = cv.Evaluate(p1, true);
                double p2 = parameters[ii + 1];
				XYZ p2xyz = cv.Evaluate(p2, true);
				int iMulti = (int)(p1xyz.DistanceTo(p2xyz) / MeshSize);
				// Cyclic curves get a minimum number of pieces so an arc is not reduced to a
				// single chord: 4 for an unbound curve, 3 for a gap of at least 0.75, and 2 for at
				// least 0.5.
				if (cv.IsCyclic)
				{
						double fInterval = p2 - p1;

					if (iMulti < 4 && (!cv.IsBound))
						iMulti = 4;
					if (iMulti < 3 && fInterval >= 0.75)
						iMulti = 3;
					if (iMulti < 2 && fInterval >= 0.5)
						iMulti = 2;
				}

				if (iMulti < 1) iMulti = 1;     //must be at least 1 division

 			    if (iMulti > 1)     // Divide Arc Curve ///
				{
					double fInterval = (p2 - p1) / iMulti;
					for (int jj = 1; jj < iMulti; ++jj)
					{
						parameters.Add(p1 + fInterval * jj);
					}
				}
			}

			parameters.Sort();

		}
    }
}
