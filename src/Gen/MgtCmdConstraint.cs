/*
 * Turns the Revit document's boundary-condition elements into node support constraints and writes
 * them as one command block. Convert passes each BoundaryConditions element to
 * getBoundaryConditions. That method reads the fixity of each axis, finds the affected node
 * numbers through the node table, the element table and the member list, and calls addConstraint
 * once per node. addConstraint keeps one entry per matching key in a SortedList and merges the
 * fixed flags when a match already exists. writeCmd then prints the header and every entry in key
 * order, so the node, element and member data must already be filled before Convert runs.
 */
using Autodesk.Revit.DB;
using DALVITIX;
using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Text;

namespace Gen
{
    class MgtCmdConstraint : MgtCmdBase
    {
        /// <summary>
        /// Keys are Constraint objects, ordered and matched by their own comparison. Values are
        /// sequence numbers handed out by addConstraint.
        /// </summary>
        protected SortedList m_cmdData;

        public MgtCmdConstraint(string cmdName, string cmdComment, string cmdDesc)
            : base(cmdName, cmdComment, cmdDesc)
        {
            m_cmdData = new SortedList();
        }

        public void addConstraint(int iNo, int Dx, int Dy, int Dz, int Rx, int Ry, int Rz, string group)
        {
            Constraint t1 = new Constraint(iNo, Dx, Dy, Dz, Rx, Ry, Rz,group);
            // A matching key is merged rather than duplicated. Each flag passed as 1 turns its
            // position in the six-character string from '0' to '1', and nothing turns a '1' back
            // to '0'. For example, "100000" merged with Dz = 1 becomes "101000".
            if (m_cmdData.ContainsKey(t1))
            {
                int i = m_cmdData.IndexOfKey(t1);
                Constraint t2 = (Constraint)m_cmdData.GetKey(i);
                StringBuilder con = new StringBuilder(t2.constraint);
                if (Dx == 1) { con.Replace('0', '1', 0, 1); }
                if (Dy == 1) { con.Replace('0', '1', 1, 1); }
                if (Dz == 1) { con.Replace('0', '1', 2, 1); }
                if (Rx == 1) { con.Replace('0', '1', 3, 1); }
                if (Ry == 1) { con.Replace('0', '1', 4, 1); }
                if (Rz == 1) { con.Replace('0', '1', 5, 1); }
                t2.constraint = con.ToString();
                // The entry is removed and added again under the updated key, and it keeps its old
                // value, so its sequence number does not change.
                object iValue = m_cmdData.GetByIndex(i);
                m_cmdData.RemoveAt(i);
                m_cmdData.Add(t2, iValue);
            }
            else
            {
                // New entries are numbered from the current count, so the first entry gets 1.
                int iValue = m_cmdData.Count + 1;
                m_cmdData.Add(t1, iValue);
            }
        }


        public override void Convert()
        {
            // Collects every BoundaryConditions element in the document. The as-cast below skips
            // anything that is not one.
            var fec = new FilteredElementCollector (ExCmdRvt2DALVITIX.RvtDoc);
            foreach (Element e in fec
                .OfClass(typeof(Autodesk.Revit.DB.Structure.BoundaryConditions))
                .ToElements())
            {
                Autodesk.Revit.DB.Structure.BoundaryConditions bc = e as Autodesk.Revit.DB.Structure.BoundaryConditions;
                if (null != bc) { getBoundaryConditions(bc); }
            }
            return;
        }

        private void getBoundaryConditions(Autodesk.Revit.DB.Structure.BoundaryConditions bc)
        {
            try
            {

                BCFixity bcTRX, bcTRY, bcTRZ, bcRTX, bcRTY, bcRTZ;

                // The type decides which parameters are read. A Point reads all six. A Line reads
                // only the X rotation and copies it to Y and Z. Any other type reads the
                // translations and treats all rotations as Fixed.
                BCType bcType =
                    (BCType)Rvt.Query.Parameter.Get(bc, BuiltInParameter.STRUCTURAL_BC_TYPE_PARAM, GroupTypeId.StructuralAnalysis);

                if (bcType == BCType.Point)
                {
                    bcTRX = (BCFixity)Rvt.Query.Parameter.Get(bc, BuiltInParameter.STRUCTURAL_BC_TRANS_X, GroupTypeId.TranslationIn);
                    bcTRY = (BCFixity)Rvt.Query.Parameter.Get(bc, BuiltInParameter.STRUCTURAL_BC_TRANS_Y, GroupTypeId.TranslationIn);
                    bcTRZ = (BCFixity)Rvt.Query.Parameter.Get(bc, BuiltInParameter.STRUCTURAL_BC_TRANS_Z, GroupTypeId.TranslationIn);
                    bcRTX = (BCFixity)Rvt.Query.Parameter.Get(bc, BuiltInParameter.STRUCTURAL_BC_ROT_X, GroupTypeId.RotationAbout);
                    bcRTY = (BCFixity)Rvt.Query.Parameter.Get(bc, BuiltInParameter.STRUCTURAL_BC_ROT_Y, GroupTypeId.RotationAbout);
                    bcRTZ = (BCFixity)Rvt.Query.Parameter.Get(bc, BuiltInParameter.STRUCTURAL_BC_ROT_Z, GroupTypeId.RotationAbout);
                }
                else if (bcType == BCType.Line)
                {
                    bcTRX = (BCFixity)Rvt.Query.Parameter.Get(bc, BuiltInParameter.STRUCTURAL_BC_TRANS_X, GroupTypeId.TranslationIn);
                    bcTRY = (BCFixity)Rvt.Query.Parameter.Get(bc, BuiltInParameter.STRUCTURAL_BC_TRANS_Y, GroupTypeId.TranslationIn);
                    bcTRZ = (BCFixity)Rvt.Query.Parameter.Get(bc, BuiltInParameter.STRUCTURAL_BC_TRANS_Z, GroupTypeId.TranslationIn);
                    bcRTX = (BCFixity)Rvt.Query.Parameter.Get(bc, BuiltInParameter.STRUCTURAL_BC_ROT_X, GroupTypeId.RotationAbout);
                    bcRTY = bcRTX;
                    bcRTZ = bcRTX;
                }
                else
                {
                    bcTRX = (BCFixity)Rvt.Query.Parameter.Get(bc, BuiltInParameter.STRUCTURAL_BC_TRANS_X, GroupTypeId.TranslationIn);
                    bcTRY = (BCFixity)Rvt.Query.Parameter.Get(bc, BuiltInParameter.STRUCTURAL_BC_TRANS_Y, GroupTypeId.TranslationIn);
                    bcTRZ = (BCFixity)Rvt.Query.Parameter.Get(bc, BuiltInParameter.STRUCTURAL_BC_TRANS_Z, GroupTypeId.TranslationIn);
                    bcRTX = BCFixity.Fixed;
                    bcRTY = BCFixity.Fixed;
                    bcRTZ = BCFixity.Fixed;
                }

                // If any axis is a Spring, the whole element is skipped and adds no constraint.
                if (bcTRX == BCFixity.Spring || bcTRY == BCFixity.Spring || bcTRZ == BCFixity.Spring || bcRTX == BCFixity.Spring || bcRTY == BCFixity.Spring || bcRTZ == BCFixity.Spring)
                { return; }

                System.Collections.Generic.List<int> conNode = new System.Collections.Generic.List<int>();
                if (bcType == BCType.Point)
                {
                    // A point support adds a node at its coordinates, and the node number that
                    // addNode returns becomes the single constrained node.
                    int node = ExptDatabase.cmdNode.addNode(bc.Point.X, bc.Point.Y, bc.Point.Z);
                        conNode.Add(node);
                } else if (bcType == BCType.Line) {
                    // The host member is found by matching its AMID to the boundary condition's
                    // host element id. If no member matches, hostMember stays null and the else
                    // branch below also finds nothing, so no node is added.
                    Member hostMember = null;
                    foreach (Member m in ExCmdRvt2DALVITIX.ListMember)
                    {
                        if (m.AMID == bc.HostElementId.Value)
                        {
                            hostMember = m;
                            break;
                        }
                    }
                    // For a line on a surface member, each curve of each loop is tested against
                    // every free edge of the member's elements.
                    if (hostMember != null && hostMember.IsSurface)
                    {
                        Member2D m = hostMember as Member2D;

                        System.Collections.Generic.IList<CurveLoop> cves = bc.GetLoops();
                        foreach (CurveLoop cve in cves) {
                            CurveLoopIterator ite = cve.GetCurveLoopIterator();
                            while (ite.MoveNext()){
                                Curve current = ite.Current;
                                foreach (Tuple<int,int> elemNodes in m.myFreeEdgeElemList )
                                {
                                    MGTElement mgtElem = ExptDatabase.cmdElement.getElement(elemNodes.Item1);
                                    int[] nodes = new int[4] { mgtElem.iN1, mgtElem.iN2, mgtElem.iN3, mgtElem.iN4 };
                                    // Item2 is the local index of the edge's first node, and the
                                    // edge runs to the next local node, wrapping back to 0. A
                                    // triangle (iN4 == 0) has indices 0 to 2, so Item2 = 2 gives
                                    // nodes[2] and nodes[0]. A quad has indices 0 to 3, so Item2 =
                                    // 3 gives nodes[3] and nodes[0].
                                    int iLocalNodeID1 = elemNodes.Item2;
                                    int iLocalNodeID2 = elemNodes.Item2 + 1;
                                    if (mgtElem.iN4 == 0) {
                                        if (iLocalNodeID1 > 2) { iLocalNodeID1 = 0; }
                                        if (iLocalNodeID2 > 2) { iLocalNodeID2 = 0; }
                                    } else {
                                        if (iLocalNodeID1 > 3) { iLocalNodeID1 = 0; }
                                        if (iLocalNodeID2 > 3) { iLocalNodeID2 = 0; }
                                    }
                                    int nodeNumber1 = nodes[iLocalNodeID1];
                                    int nodeNumber2 = nodes[iLocalNodeID2];
                                    var p1 = ExptDatabase.cmdNode.getPointByNodeNumber(nodeNumber1);
                                    var p2 = ExptDatabase.cmdNode.getPointByNodeNumber(nodeNumber2);
                                    double d1 = -1, d2 = -1;
                                    // An edge counts only when both of its end nodes touch the
                                    // current curve, and then both nodes are added.
                                    if (Rvt.Query.Geom.Touch(p1, current, ref d1) && Rvt.Query.Geom.Touch(p2, current, ref d2)) {
                                        conNode.Add(nodeNumber1);
                                        conNode.Add(nodeNumber2);
                                    }
                                }
                                
                            }
                        }
                        // Edges next to each other share end nodes, so duplicates are removed
                        // before the constraints are added.
                        conNode = conNode.Distinct().ToList();
                    } else {
                        foreach (Member m in ExCmdRvt2DALVITIX.ListMember)
                        {
                            if (m.AMID == bc.HostElementId.Value)
                            {
                                var nodes = m.Nodes.Distinct().ToList();
                                conNode.AddRange(nodes);
                                break;
                            }
                        }
                    }
                }
                else
                {
                    // Any other support type also constrains every distinct node of its host
                    // member.
                    foreach (Member m in ExCmdRvt2DALVITIX.ListMember)
                    {
                        if (m.AMID == bc.HostElementId.Value)
                        {
                            var nodes = m.Nodes.Distinct().ToList();
                            conNode.AddRange(nodes);
                            break;
                        }
                    }
                }

                // Only Fixed maps to 1, and every other fixity maps to 0.
                int Dx = bcTRX == BCFixity.Fixed ? 1 : 0;
                int Dy = bcTRY == BCFixity.Fixed ? 1 : 0;
                int Dz = bcTRZ == BCFixity.Fixed ? 1 : 0;
                int Rx = bcRTX == BCFixity.Fixed ? 1 : 0;
                int Ry = bcRTY == BCFixity.Fixed ? 1 : 0;
                int Rz = bcRTZ == BCFixity.Fixed ? 1 : 0;

                foreach (int node in conNode)
                {
                    // Each node gets an empty group, and repeated nodes are merged by
                    // addConstraint.
                    this.addConstraint(node, Dx, Dy, Dz, Rx, Ry, Rz, "");
                }
            }
            catch (Exception ex)
            {
                // 이 경계조건의 구속을 쓰지 못한 까닭을 내보내기 로그에 남김
                System.Diagnostics.Trace.WriteLine(string.Format("{0:G} *{1} {2}: {3}", DateTime.Now, CommandName, bc.Id.Value, ex));
            }
            return;
        }



        public override void writeCmd(ref StringBuilder sb)
        {
            // With no entries, nothing is written, not even the header.
            if (m_cmdData.Count == 0) return;

            // The en-US culture keeps the formatting the same whatever the machine's locale is.
            CultureInfo culture = new CultureInfo("en-US");

            // Writes a header such as "*NAME  ; comment" and then the description line.
            sb.AppendFormat(culture, "*{0}  ; {1}\n", m_cmdName, m_cmdComment);
            sb.Append(m_cmdDesc + '\n');

            IDictionaryEnumerator enumerator = m_cmdData.GetEnumerator();
            while (enumerator.MoveNext())
            {
                Constraint key = (Constraint)enumerator.Key;
                // Writes one line per entry, such as "   12,  111000,  ", in SortedList key order,
                // followed by the group text.
                sb.AppendFormat(culture, "   {0},  {1},  {2}\n", key.iNo, key.constraint, key.group);
                
            }

            sb.Append("\n");
        }
    }
}
