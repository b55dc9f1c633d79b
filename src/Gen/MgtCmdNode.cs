/*
 * Keeps the model's nodes in a SortedList keyed by position, merging points that lie within a
 * tolerance, and writes them as a numbered node table. MGTNode compares positions using the static
 * PRECISION, which the MgtCmdNode constructor resets from a unit ratio. addNode first checks a KD
 * tree for an exact match, then lets the SortedList reject a key that is equal within tolerance,
 * so each distinct point gets one number, counting up from 1. Lookups from number to point use
 * either a linear search or a map built once all nodes exist.
 */
using System;
using System.Text;
using System.Collections;
using System.Globalization;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.REX.Framework;
using System.Collections.Generic;
using KDTreeDLL;
using DALVITIX;


namespace Gen
{
    /// <summary>
    /// iNo takes no part in Equals or CompareTo, so nodes at one point with different numbers count
    /// as one key. The copy constructor resets the flag to Original instead of copying it.
    /// </summary>
    public struct MGTNode : IComparable
    {
        public Int32 iNo;
        public double cx;
        public double cy;
        public double cz;
        MemberStatus m_flag;
        public static double PRECISION = 0.001;
        public MGTNode(Int32 iNo, double cx, double cy, double cz)
        {
            this.iNo = iNo;
            this.cx = cx;
            this.cy = cy;
            this.cz = cz;
            m_flag = MemberStatus.Original;
        }

        public MGTNode(MGTNode nd)
        {
            this.iNo = nd.iNo;
            this.cx = nd.cx;
            this.cy = nd.cy;
            this.cz = nd.cz;
            m_flag = MemberStatus.Original;
        }

        public MemberStatus Flag { get => m_flag; set => m_flag = value; }

        /// <summary>
        /// Equal when the distance is within PRECISION: with 0.001, (0,0,0) and (0.0006,0.0006,0)
        /// are about 0.00085 apart and match. The cast throws for null or any other type.
        /// </summary>
        public override bool Equals(object obj)
        {
            MGTNode nd = (MGTNode)obj;

            double dis = Math.Sqrt(Math.Pow(this.cx - nd.cx, 2) + Math.Pow(this.cy - nd.cy, 2) + Math.Pow(this.cz - nd.cz, 2));

            if (dis <= MGTNode.PRECISION)
            {
                return true;
            }
            else
            {
                return false;
            }

        }

        public override int GetHashCode()
        {
            // Equals takes nodes within PRECISION as equal: only a hash equal for all nodes keeps every such pair together
            return 83;
        }

        public string toString()
        {
            return "[" + this.iNo.ToString() + "] {" + this.cx.ToString() + "," + this.cy.ToString() + "," + this.cz.ToString() + "}";
        }

        /// <summary>
        /// Orders by x, then y, then z, and treats each difference within PRECISION as a tie. With
        /// 0.001, (0.0005, 5, 0) against (0, 0, 0) ties on x and returns 1 on y. This order sorts
        /// the SortedList keys and decides whether addNode sees a duplicate.
        /// </summary>
        public Int32 CompareTo(object obj)
        {
            MGTNode nd = (MGTNode)obj;

            double value1 = this.cx - nd.cx;
            double value2 = this.cy - nd.cy;
            double value3 = this.cz - nd.cz;

            if (value1 > MGTNode.PRECISION)
                return 1;
            if (value1 < -MGTNode.PRECISION)
                return -1;

            if (value2 > MGTNode.PRECISION)
                return 1;
            if (value2 < -MGTNode.PRECISION)
                return -1;

            if (value3 > MGTNode.PRECISION)
                return 1;
            if (value3 < -MGTNode.PRECISION)
                return -1;
            else
                return 0;
        }
    }//  End of struct MGTNode

    public class MgtCmdNode : MgtCmdBase
    {

        protected SortedList m_cmdData;
        protected KDTree m_KdTree;
        protected Dictionary<int, int> m_nmap;

        public MgtCmdNode(string cmdName, string cmdComment, string cmdDesc) : base(cmdName, cmdComment, cmdDesc)
        {
            m_cmdData = new SortedList();
            m_KdTree = new KDTree(3);
            m_nmap = new Dictionary<int, int>();

            // PRECISION is static, so building any MgtCmdNode resets the tolerance for every node;
            // a LengthRatio of 2 would make it 0.0005.
            DALVITIX.UnitConvFactors unitConv = new DALVITIX.UnitConvFactors("m", "kn");
            MGTNode.PRECISION = 1e-3 / unitConv.LengthRatio;
        }

        public int Count()
        {
            return m_cmdData.Count;
        }

        /// <summary>
        /// Numbers are Count + 1, taken before insertion, and Count grows only on a successful add,
        /// so new nodes get 1, 2, 3 and so on.
        /// </summary>
        public int addNode(double cx, double cy, double cz)
        {
            int nNo = m_cmdData.Count + 1;

            MGTNode nd = new MGTNode(nNo, cx, cy, cz);

            double[] posdata = new double[3];
            posdata[0] = cx;
            posdata[1] = cy;
            posdata[2] = cz;

            KDTreeNode[] res = m_KdTree.search(posdata);
            KDTreeNodeList nres = m_KdTree.nearest(posdata);

            // An exact-position hit in the KD tree returns the stored node's number without
            // touching the sorted list.
            Object dup = m_KdTree.find_duplicate(posdata);

            if (dup == null)
            {
                try
                {
                    // SortedList.Add throws when a key compares equal within PRECISION, so a point
                    // near, but not exactly on, an existing node reuses that node's number.
                    m_cmdData.Add(nd, nNo);
                }
                catch (System.Exception)
                {
                    return (int)m_cmdData[nd];
                }

                // Only nodes that entered the sorted list go into the KD tree, which keeps the two
                // collections in step.
                m_KdTree.insert(posdata, nd);
                return nNo;
            }
            else
            {
                return ((MGTNode)dup).iNo;
            }
        }

        /// <summary>
        /// Must run after all nodes are added: later additions shift the sorted indices, and a
        /// second call throws because Dictionary.Add rejects repeated numbers.
        /// </summary>
        public void CreateNodeNumberDictionary()
        {
            foreach(DictionaryEntry de in m_cmdData)
            {
                int value = (int)de.Value;
                int pos = m_cmdData.IndexOfValue(value);
                m_nmap.Add(value, pos);
            }
        }

        public XYZ getPointByNodeNumberFromDictionary(int iNode)
        {
            int pos = m_nmap[iNode];
            MGTNode node = (MGTNode)m_cmdData.GetKey(pos);
            return new XYZ(node.cx, node.cy, node.cz);
        }

        /// <summary>
        /// IndexOfValue scans every value; for an unknown number it returns -1, and GetKey then
        /// throws.
        /// </summary>
        public XYZ getPointByNodeNumber(int iNode)
        {
            int pos = m_cmdData.IndexOfValue(iNode);
            MGTNode node = (MGTNode)m_cmdData.GetKey(pos);
            return new XYZ(node.cx, node.cy, node.cz);
        }

        /// <summary>
        /// node를 z 좌표별로 구분하여 반환한다.
        /// </summary>
        /// <returns></returns>
        public Dictionary<double, List<MGTNode>> getNodeList()
        {
            Dictionary<double, List<MGTNode>> ID_Node = new Dictionary<double, List<MGTNode>>();

            IDictionaryEnumerator numer = m_cmdData.GetEnumerator();

            // Re-keying the nodes by number makes each z group list its nodes in ascending number
            // order.
            SortedList _allNodeSL = new SortedList();
            while (numer.MoveNext())
            {
                _allNodeSL.Add(numer.Value, numer.Key);
            }

            //소팅
            IList items = _allNodeSL.GetValueList();
            for (int i = 0; i < items.Count; i++)
            {
                // Level 별로 sort된 Node
                MGTNode iNode = (MGTNode)items[i];

                List<MGTNode> nodeArr = new List<MGTNode>();
                nodeArr.Add(iNode);

                // Rounding to 7 decimals lets z values that differ only past that digit share a
                // group; for example, 3.00000001 and 3.00000004 both become 3.
                double cz = Math.Round(iNode.cz, 7);

                if (ID_Node.ContainsKey(cz))
                {
                    ID_Node[cz].Add(iNode);
                }
                else
                {
                    ID_Node.Add(cz, nodeArr);

                }
            }

            return ID_Node;
        }

        /// <summary>
        /// CompareTo ignores the probe's number 0, so the lookup matches any stored node within
        /// PRECISION of the point; if none matches, the result is -1.
        /// </summary>
        public int getNodeNumber(double cx, double cy, double cz)
        {
            object num = m_cmdData[new MGTNode(0, cx, cy, cz)];
            if (num != null)
                return (int)num;
            else return -1;
        }

        void convertRevitNodeToDisplayUnit(ref MGTNode nd)
        {
            nd.cx = nd.cx * DALVITIX.ExCmdRvt2DALVITIX.UnitFactor.LengthRatio;
            nd.cy = nd.cy * DALVITIX.ExCmdRvt2DALVITIX.UnitFactor.LengthRatio;
            nd.cz = nd.cz * DALVITIX.ExCmdRvt2DALVITIX.UnitFactor.LengthRatio;

        }

        #region override functions
        /// <summary>
        /// Nodes arrive only through addNode, for example from MgtCmdSpring, so nothing is gathered
        /// here.
        /// </summary>
        public override void Convert()
        {
        }

        /// <summary>
        /// write command
        /// </summary>
        /// <param name="sb"></param>
        public override void writeCmd(ref StringBuilder sb)
        {
            if (m_cmdData.Count == 0) return;

            // en-US formatting keeps '.' as the decimal separator whatever the machine's locale.
            CultureInfo culture = new CultureInfo("en-US");

            sb.AppendFormat(culture, "*{0}  ; {1}\n", m_cmdName, m_cmdComment);
            sb.Append(m_cmdDesc + "\n");

            IDictionaryEnumerator numer = m_cmdData.GetEnumerator();

            SortedList _allNodeSL = new SortedList();
            while (numer.MoveNext())
            {
                _allNodeSL.Add(numer.Value, numer.Key);
            }

            //소팅
            IList items = _allNodeSL.GetValueList();
            for (int i = 0; i < items.Count; i++)
            {
                // Level 별로 sort된 Node
                MGTNode iNode = (MGTNode)items[i];
                // iNode is an unboxed copy of the stored key, so the scaling never alters
                // m_cmdData and repeated writes do not compound it.
                convertRevitNodeToDisplayUnit(ref iNode);
                sb.AppendFormat(new CultureInfo("en-US"), "   {0},  {1},  {2},  {3}\n", iNode.iNo, iNode.cx, iNode.cy, iNode.cz);
            }
            sb.Append("\n");
        }
        #endregion

    } // End of class MgtCmdNode
} // End of namespace
