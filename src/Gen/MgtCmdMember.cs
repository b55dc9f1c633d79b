/*
 * Writes two blocks of the text export from model data: curved members, and rigid links built from
 * Revit analytical links. MgtCmdMember reads the shared member list and node table. It writes only
 * curved members whose elements no earlier member has claimed and whose beam nodes all lie at one
 * height. MgtCmdRigidLink needs Convert to run before writeCmd. Convert turns each analytical link
 * into two node numbers and a stiffness set, and stores it once per node pair. writeCmd then
 * numbers the stored links from 1 in insertion order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Globalization;
using DALVITIX;

namespace Gen
{
    /// <summary>
    /// command MEMB : 일반 구조물 부재를 입력하거나 수정
    /// </summary>
    internal class MgtCmdMember : MgtCmdBase
    {
        #region member variables

        protected ArrayList m_cmdData;

        #endregion

        public MgtCmdMember(string cmdName, string cmdComment, string cmdDesc)
            : base(cmdName, cmdComment, cmdDesc)
        {
            m_cmdData = new ArrayList();
        }

        public override void Convert()
        {
            
        }

        /// <summary>
        /// Accepts a member unless it is a beam whose distinct nodes do not all share the Z of its
        /// first node within 1e-6. Non-beams and beams with no nodes pass. For example, nodes at Z
        /// 3.0 and 3.0000005 differ by 5e-7 and pass, while 3.0 and 3.01 fail at the second node.
        /// </summary>
        private bool checkMember(Member1D mb)
        {
            if (mb.eElemType == ElementType.BEAM && mb.Nodes.Count > 0)
            {
                // Repeated node numbers are looked up only once.
                List<int> node_lst=mb.Nodes.Distinct().ToList();
                double zz = ExptDatabase.cmdNode.getPointByNodeNumber(mb.Nodes[0]).Z;
                foreach (int n in node_lst)
                    if (Math.Abs(ExptDatabase.cmdNode.getPointByNodeNumber(n).Z - zz) > 0.000001)
                        return false;
            }
            return true;
        }

        /// <summary>
        /// MGT 파일에 MEMB 커맨드에 해당하는 텍스트 입력
        /// </summary>
        /// <param name="sb">StringBuilder 객체의 Ref</param>

        public override void writeCmd(ref StringBuilder sb)
        {
            // First pass: the block, header included, is written only if at least one curved
            // member spans more than one element. Otherwise writeCmd leaves sb untouched.
            bool foundCurvedBeam = false;
            foreach (Member m in ExCmdRvt2DALVITIX.ListMember)
            {
                if (m.IsCurve && m.myElemList.Count > 1)
                {
                    foundCurvedBeam = true;
                    break;
                }
            }
            if (!foundCurvedBeam)
                return;

            sb.AppendFormat(new CultureInfo("en-US"),
                "*{0}  ; {1}\n", m_cmdName, m_cmdComment);
            sb.Append("; iKey, ELEM, bREVERSE, AELEM1, AELEM2, ...\n");

            // Holds element IDs already claimed by an earlier curved member. A member that reuses
            // any of them is skipped, so each element appears in at most one written member.
            var member_memo = new HashSet<int>();
            for (int index = 0; index < ExCmdRvt2DALVITIX.ListMember.Count;index++)
            {
                Member m = ExCmdRvt2DALVITIX.ListMember[index];
                // Unlike the first pass, this does not require more than one element, so a
                // single-element curved member is also written once the header exists.
                if (m.IsCurve)
                {
                    bool foundSegment = true;
                    foreach (int membID in m.myElemList)
                    {
                        // Stopping at the first repeat leaves this member's earlier IDs in the
                        // memo. Example: A with {4,5} then B with {5,6}. A is written, B stops at
                        // 5 and 6 is never recorded, so a later member with {6,7} can still be
                        // written.
                        if (member_memo.Contains(membID))
                        {
                            foundSegment = false;
                            break;
                        }
                        else
                            member_memo.Add(membID);
                    }

                    if (foundSegment)
                    {
                        // WriteMember receives the member's position in the shared list as its
                        // first argument, not an element ID.
                        var m1d = ExCmdRvt2DALVITIX.ListMember[index] as Member1D;
                        if(checkMember(m1d))
                            m1d.WriteMember(index, ref sb);
                    }
                    
                }
            }

            sb.Append("\n");
        }
    }

    /// <summary>
    /// One rigid link between nodes iN1 and iN2. It carries six stiffness values, SDx to SDz for
    /// translations and SRx to SRz for rotations, plus a group name written as the row's last
    /// field.
    /// </summary>
    internal class RigidLink
    {
        public int iN1;
        public int iN2;
        public double SDx;
        public double SDy;
        public double SDz;
        public double SRx;
        public double SRy;
        public double SRz;
        public string sGroup;

        /// <summary>
        /// This constructor leaves the obsolete fields at their defaults, and writeCmd does not
        /// read them.
        /// </summary>
        [Obsolete("Use property SDx, SDy, SDz, SRx, SRy, SRz")]
        public string sDOF;
        [Obsolete("Use property iN1 and iN2")]
        public int iMNode = -1;
        [Obsolete("Use property iN1 and iN2")]
        public ArrayList iArrSNode;

        /// <summary>
        /// Each fixed direction of the Revit link type becomes stiffness 1e14, and any other fixity
        /// state becomes 0. For a type fixed only in X translation and Z rotation, SDx and SRz are
        /// 1e14 and the other four are 0. The group starts empty.
        /// </summary>
        public RigidLink(int iN1, int iN2, Autodesk.Revit.DB.Structure.AnalyticalLinkType LinkType)
        {
            if (LinkType.TranslationX == Autodesk.Revit.DB.Structure.AnalyticalFixityState.Fixed)
                SDx = 1e14;
            else
                SDx = 0;
            if (LinkType.TranslationY == Autodesk.Revit.DB.Structure.AnalyticalFixityState.Fixed)
                SDy = 1e14;
            else
                SDy = 0;
            if (LinkType.TranslationZ == Autodesk.Revit.DB.Structure.AnalyticalFixityState.Fixed)
                SDz = 1e14;
            else
                SDz = 0;
            if (LinkType.RotationX == Autodesk.Revit.DB.Structure.AnalyticalFixityState.Fixed)
                SRx = 1e14;
            else
                SRx = 0;
            if (LinkType.RotationY == Autodesk.Revit.DB.Structure.AnalyticalFixityState.Fixed)
                SRy = 1e14;
            else
                SRy = 0;
            if (LinkType.RotationZ == Autodesk.Revit.DB.Structure.AnalyticalFixityState.Fixed)
                SRz = 1e14;
            else
                SRz = 0;
            this.iN1 = iN1;
            this.iN2 = iN2;
            sGroup = "";
        }

    }

    /// <summary>
    /// command RGDLINK : 일반 구조물 강체를 입력하거나 수정
    /// </summary>
    internal class MgtCmdRigidLink : MgtCmdBase
    {
        #region member variables

        protected ArrayList m_cmdData;

        #endregion

        public MgtCmdRigidLink(string cmdName, string cmdComment, string cmdDesc)
            : base(cmdName, cmdComment, cmdDesc)
        {
            m_cmdData = new ArrayList();
        }

        /// <summary>
        /// data by user
        /// </summary>
        /// <param name="iN1">Number of 1st node</param>
        /// <param name="iN2">Number of 2nd node</param>
        public void addRigidLink(int iN1, int iN2, Autodesk.Revit.DB.Structure.AnalyticalLinkType LinkType)
        {
            // Rejects a pair that is already stored in either direction. With (5,3) stored, adding
            // (3,5) or (5,3) returns without adding. The check scans every stored link.
            foreach (RigidLink rl in m_cmdData)
            {
                bool b1 = ((iN1 == rl.iN1) || (iN1 == rl.iN2));
                bool b2 = ((iN2 == rl.iN1) || (iN2 == rl.iN2));
                if (b1 && b2)
                    return;
            }
            m_cmdData.Add(new RigidLink(iN1, iN2, LinkType));
        }

        /// <summary>
        /// Returns the id of the first hub that has a connector referencing a connector owned by
        /// hostId. Returns InvalidElementId when no hub matches.
        /// </summary>
        private Autodesk.Revit.DB.ElementId GetHub(Autodesk.Revit.DB.ElementId hostId, 
            ICollection<Autodesk.Revit.DB.Element> allHubs)
        {
            foreach (Autodesk.Revit.DB.Element ex in allHubs)
            {
                Autodesk.Revit.DB.Structure.Hub hub = ex as Autodesk.Revit.DB.Structure.Hub;
                Autodesk.Revit.DB.ConnectorSet cset = hub.GetHubConnectorManager().Connectors;
                foreach (Autodesk.Revit.DB.Connector conn in cset)
                {
                    Autodesk.Revit.DB.ConnectorSet refSet = conn.AllRefs;
                    foreach (Autodesk.Revit.DB.Connector hostConnr in refSet)
                    {
                        if (hostConnr.Owner.Id == hostId)
                            return hub.Id;
                    }

                }
            }
            return Autodesk.Revit.DB.ElementId.InvalidElementId;
        }

        /// <summary>
        /// Revit to Norbevia
        /// </summary>
        public override void Convert()
        {
            // Link types are collected once and then searched by name for each link.
            var lktypes = new Autodesk.Revit.DB.FilteredElementCollector(ExCmdRvt2DALVITIX.RvtDoc).OfClass(typeof(Autodesk.Revit.DB.Structure.AnalyticalLinkType));
            var llnks = new Autodesk.Revit.DB.FilteredElementCollector(ExCmdRvt2DALVITIX.RvtDoc);
            var linkelems = llnks.OfClass(typeof(Autodesk.Revit.DB.Structure.AnalyticalLink)).ToElements();
            
            foreach (Autodesk.Revit.DB.Structure.AnalyticalLink link in linkelems)
            {
                var id1 = link.IsAutoGenerated();
                
                // Both endpoint coordinates go to the shared node table, which returns a node
                // number for each end.
                int iN1 = ExptDatabase.cmdNode.addNode(link.Start.X, link.Start.Y, link.Start.Z);
                int iN2 = ExptDatabase.cmdNode.addNode(link.End.X, link.End.Y, link.End.Z);
                Autodesk.Revit.DB.Structure.AnalyticalLinkType linktype=null;
                // The first link type whose Name equals the link's Name is used.
                foreach (Autodesk.Revit.DB.Structure.AnalyticalLinkType lt in lktypes)
                    if (lt.Name == link.Name)
                    {
                        linktype = lt;
                        break;
                    }
                // Links with no matching type, or whose two ends map to the same node, are
                // dropped.
                if (linktype!=null && iN1!=iN2) addRigidLink(iN1, iN2, linktype);
            }

            return;
        }

        /// <summary>
        /// MGT 파일에 RGDLINK 커맨드에 해당하는 텍스트 입력
        /// </summary>
        /// <param name="sb">StringBuilder 객체의 Ref</param>
        public override void writeCmd(ref StringBuilder sb)
        {
            if (m_cmdData.Count == 0)
                return;

            // The en-US culture keeps a period as the decimal separator in the 0.5 and stiffness
            // fields, whatever the machine locale.
            CultureInfo ci = new CultureInfo("en-US");

            sb.AppendFormat(ci, "*{0}  ; {1}\n", m_cmdName, m_cmdComment);
            sb.Append(m_cmdDesc + "\n");

            // Link numbers are assigned here, counting from 1 in storage order, and are not kept
            // on RigidLink.
            int cnt = 1;
            IEnumerator rlIt = m_cmdData.GetEnumerator();
            while (rlIt.MoveNext())
            {
                RigidLink rl = (RigidLink)rlIt.Current;
                // Each row holds the number, the two nodes, the literal GEN and 0, the six
                // stiffnesses, then NO, 0.5, 0.5 and the group name.
                sb.AppendFormat(ci, "   {0}, {1}, {2}, {3}, {4}, ",
                    cnt++, rl.iN1, rl.iN2, "GEN", 0);
                sb.AppendFormat(ci, "{0}, {1}, {2}, {3}, {4}, {5}, ",
                    rl.SDx, rl.SDy, rl.SDz, rl.SRx, rl.SRy, rl.SRz);
                sb.AppendFormat(ci, "{0}, {1}, {2}, {3}\n",
                    "NO", 0.5, 0.5, rl.sGroup);
            }

            sb.Append("\n");
        }
    }
}
