/*
 * Collects concentrated loads from the Revit model and writes them, along with floor load type
 * definitions, as text command blocks. MgtCmdConLoad.Convert gathers the PointLoad elements of the
 * current document, keeps the unhosted ones whose location resolves to a node number, and stores
 * them as ConLoad records. Its writeCmd later sorts those records by load case name and writes one
 * block per case, scaling values to display units only at output. MgtCmdFloadType reads nothing in
 * Convert and is filled only through addFloadType before writeCmd runs. FloorLoad holds one floor
 * load assignment with its own copy of the node list.
 */
using System;
using System.Text;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB.Structure;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

using DALVITIX;

namespace Gen
{

    /// <summary>
    /// Point Load
    /// </summary>
    internal struct ConLoad : IComparable
    {
        /// <summary>
        /// Node number returned by cmdNode.getNodeNumber for the load point; it is written as the
        /// first column of each output row.
        /// </summary>
        public int iNo;
        /// <summary>
        /// Force and moment components stay in Revit internal units until writeCmd scales a copy of
        /// the record.
        /// </summary>
        public double Fx;
        public double Fy;
        public double Fz;
        public double Mx;
        public double My;
        public double Mz;
        /// <summary>
        /// Load case name, the only sort key, so sorting the list groups records by case.
        /// </summary>
        public string lcName;

        public ConLoad(int iNo, double Fx, double Fy, double Fz, double Mx, double My, double Mz, string lcName)
        {
            this.iNo = iNo;
            this.Fx = Fx;
            this.Fy = Fy;
            this.Fz = Fz;
            this.Mx = Mx;
            this.My = My;
            this.Mz = Mz;
            this.lcName = lcName;
        }
        /// <summary>
        /// Compares lcName alone with a culture-sensitive string comparison; node and values are
        /// ignored, and since ArrayList.Sort is not stable, rows inside one case need not keep
        /// their insertion order. obj must be a boxed ConLoad or the cast throws.
        /// </summary>
        public int CompareTo(object obj)
        {
            ConLoad cData = (ConLoad)obj;
            return lcName.CompareTo(cData.lcName);
        }
    }
    /// <summary>
    /// Point load command: Convert fills m_cmdData from the model and writeCmd turns it into text,
    /// so Convert must run first or nothing is written.
    /// </summary>
    internal class MgtCmdConLoad : MgtCmdBase
    {
        /// <summary>
        /// Holds boxed ConLoad values; any other type added here would make the casts in CompareTo
        /// and writeCmd throw.
        /// </summary>
        protected ArrayList m_cmdData;
        public MgtCmdConLoad(string cmdName, string cmdComment, string cmdDesc)
            : base(cmdName, cmdComment, cmdDesc)
        {
            m_cmdData = new ArrayList();
        }
        public void addConLoad(int iNo, double Fx, double Fy, double Fz, double Mx, double My, double Mz, string lcName)
        {
            m_cmdData.Add(new ConLoad(iNo, Fx, Fy, Fz, Mx, My, Mz, lcName));
        }
        /// <summary>
        /// Multiplies forces by PointLoadRatio and moments by PointLoadMomentRatio in place; e.g.
        /// Fx 2.0 with a ratio of 10 becomes 20.0.
        /// </summary>
        private void convertRevitPointLoadToDisplayUnit(ref ConLoad pLoad)
        {
            pLoad.Fx = pLoad.Fx * DALVITIX.ExCmdRvt2DALVITIX.UnitFactor.PointLoadRatio;
            pLoad.Fy = pLoad.Fy * DALVITIX.ExCmdRvt2DALVITIX.UnitFactor.PointLoadRatio;
            pLoad.Fz = pLoad.Fz * DALVITIX.ExCmdRvt2DALVITIX.UnitFactor.PointLoadRatio;

            pLoad.Mx = pLoad.Mx * DALVITIX.ExCmdRvt2DALVITIX.UnitFactor.PointLoadMomentRatio;
            pLoad.My = pLoad.My * DALVITIX.ExCmdRvt2DALVITIX.UnitFactor.PointLoadMomentRatio;
            pLoad.Mz = pLoad.Mz * DALVITIX.ExCmdRvt2DALVITIX.UnitFactor.PointLoadMomentRatio;
        }
        public override void Convert()
        {
            // Calling Convert twice appends a second set of records, because m_cmdData is never
            // cleared here.
            Document doc = DALVITIX.ExCmdRvt2DALVITIX.RvtDoc;
            FilteredElementCollector fec = new FilteredElementCollector(doc);

            IList<Element> elems;
            elems = fec.OfClass(typeof(Autodesk.Revit.DB.Structure.PointLoad)).ToElements();

            foreach (Element e in elems)
            {
                // OfClass already limits the elements to PointLoad, so the null check only guards
                // the cast.
                PointLoad pl = e as PointLoad;
                if (null != pl)
                {
                    getPointLoad(pl);
                }
            }
        }
        /// <summary>
        /// 주어진 한개의 포인트 로드 정보를 얻어낸다.
        /// </summary>
        /// <param name="pl"></param>
        private void getPointLoad(PointLoad pl)
        {
            // 만약 다른 엘리먼트에 호스트되어 있으면 export 하지 않는다
            if (pl.IsHosted)
                return;

            // The raw XYZ of the load point is looked up; -1 means no node at that position, and
            // such a load is dropped with no record and no mapping.
            XYZ xyz = pl.Point;
            int iNode = ExptDatabase.cmdNode.getNodeNumber(xyz.X, xyz.Y, xyz.Z);
            if (iNode != -1)
            {
                string lcName = pl.LoadCaseName;
                addConLoad(iNode, pl.ForceVector.X, pl.ForceVector.Y, pl.ForceVector.Z, pl.MomentVector.X, pl.MomentVector.Y, pl.MomentVector.Z, lcName);

                // Records the Revit element id against the node number under the "conload" tag,
                // only for loads that were stored.
                DALVITIX.Utils.AddMappingRvtGen(pl.Id, iNode, "conload");
            }
        }
        public override void writeCmd(ref StringBuilder sb)
        {
            // An empty list writes no block at all, not even the command header.
            if (m_cmdData.Count == 0)
                return;
            string lcname = "";
            // Sorting groups records by load case so each *USE-STLD header is written once per
            // case.
            m_cmdData.Sort();
            // en-US formatting fixes the decimal separator to a point regardless of the user's
            // locale.
            CultureInfo cul = new CultureInfo("en-US");
            IEnumerator myEnum = m_cmdData.GetEnumerator();
            while (myEnum.MoveNext())
            {
                // Unboxing yields a copy, so the unit conversion below changes only this local
                // value and m_cmdData keeps internal units; a second writeCmd call does not scale
                // twice.
                ConLoad cLoad = (ConLoad)myEnum.Current;
                // A header block starts whenever the case name changes. Trace: cases DL, LL, DL
                // sort to DL, DL, LL, giving a DL header with two rows, then an LL header with one
                // row. A record with an empty lcName leaves lcname empty, so each such record gets
                // its own header.
                if (lcname == "" || lcname != cLoad.lcName)
                {
                    if (lcname != cLoad.lcName) // 첫 레코드가 아니라면
                        sb.Append("");
                    sb.AppendFormat(cul, "*USE-STLD,  {0}\n", cLoad.lcName);
                    sb.Append("\n");
                    lcname = cLoad.lcName;
                    // The command name line and description line repeat under every load case
                    // header.
                    sb.AppendFormat(cul, "*{0}  ; {1}\n", m_cmdName, m_cmdComment);
                    sb.Append(m_cmdDesc + "\n");
                }
                convertRevitPointLoadToDisplayUnit(ref cLoad);
                sb.AppendFormat(cul, "   {0},  {1},  {2},  {3},   {4},  {5},  {6} \n", cLoad.iNo, cLoad.Fx, cLoad.Fy, cLoad.Fz, cLoad.Mx, cLoad.My, cLoad.Mz);
            }
            // A final blank line separates this command from whatever is written to sb next.
            sb.Append("\n");
        }
    }
    /// <summary>
    /// Area Load
    /// </summary>
    internal struct FloadType
    {
        public string name;
        public string desc;
        /// <summary>
        /// Up to four load case slots; each pairs a case name with a load value and a flag written
        /// as YES or NO.
        /// </summary>
        public string lcName1;
        public string lcName2;
        public string lcName3;
        public string lcName4;
        public double fLoad1;
        public double fLoad2;
        public double fLoad3;
        public double fLoad4;
        public bool bSBU1;
        public bool bSBU2;
        public bool bSBU3;
        public bool bSBU4;
        public FloadType(string name, string desc, string lcName1, double fLoad1, bool bSBU1, string lcName2, double fLoad2, bool bSBU2, string lcName3, double fLoad3, bool bSBU3, string lcName4, double fLoad4, bool bSBU4)
        {
            this.name = name;
            this.desc = desc;
            this.lcName1 = lcName1;
            this.fLoad1 = fLoad1;
            this.bSBU1 = bSBU1;
            this.lcName2 = lcName2;
            this.fLoad2 = fLoad2;
            this.bSBU2 = bSBU2;
            this.lcName3 = lcName3;
            this.fLoad3 = fLoad3;
            this.bSBU3 = bSBU3;
            this.lcName4 = lcName4;
            this.fLoad4 = fLoad4;
            this.bSBU4 = bSBU4;
        }
    }
    /// <summary>
    /// Floor load type command; Convert is empty, so records come only from addFloadType calls, and
    /// they are written in insertion order.
    /// </summary>
    internal class MgtCmdFloadType : MgtCmdBase
    {
        protected ArrayList m_cmdData;
        public MgtCmdFloadType(string cmdName, string cmdComment, string cmdDesc)
            : base(cmdName, cmdComment, cmdDesc)
        {
            m_cmdData = new ArrayList();
        }
        public void addFloadType(string name, string desc, string lcName1, double fLoad1, bool bSBU1, string lcName2, double fLoad2, bool bSBU2, string lcName3, double fLoad3, bool bSBU3, string lcName4, double fLoad4, bool bSBU4)
        {
            m_cmdData.Add(new FloadType(name, desc, lcName1, fLoad1, bSBU1, lcName2, fLoad2, bSBU2, lcName3, fLoad3, bSBU3, lcName4, fLoad4, bSBU4));
        }
        public override void Convert()
        {
        }
        public override void writeCmd(ref StringBuilder sb)
        {
            if (m_cmdData.Count == 0)
                return;
            // Unlike the point load command, one header covers all types, written only when at
            // least one type exists.
            sb.AppendFormat(new CultureInfo("en-US"), "*{0}  ; {1}\n", m_cmdName, m_cmdComment);
            sb.Append(m_cmdDesc + "\n");
            IEnumerator myEnum = m_cmdData.GetEnumerator();
            while (myEnum.MoveNext())
            {
                FloadType fType = (FloadType)myEnum.Current;
                // Each type produces two lines: its name and description, then its load case
                // entries.
                sb.AppendFormat(new CultureInfo("en-US"), "   {0},  {1}\n", fType.name, fType.desc);              
                // Slot 1 is written even when its name is empty; its value is scaled by
                // AreaLoadRatio, e.g. 3.0 with a ratio of 2 prints 6, and bSBU1 prints as YES or
                // NO.
                sb.AppendFormat(new CultureInfo("en-US"), "   {0},  {1},  {2}", fType.lcName1, fType.fLoad1 * DALVITIX.ExCmdRvt2DALVITIX.UnitFactor.AreaLoadRatio, fType.bSBU1 ? "YES" : "NO");                
                //2~4번째 하중 케이스는 이름이 있을 때 같은 줄에 이어서 쓴다
                if (!string.IsNullOrEmpty(fType.lcName2)) sb.AppendFormat(new CultureInfo("en-US"), ",  {0},  {1},  {2}", fType.lcName2, fType.fLoad2 * DALVITIX.ExCmdRvt2DALVITIX.UnitFactor.AreaLoadRatio, fType.bSBU2 ? "YES" : "NO");
                if (!string.IsNullOrEmpty(fType.lcName3)) sb.AppendFormat(new CultureInfo("en-US"), ",  {0},  {1},  {2}", fType.lcName3, fType.fLoad3 * DALVITIX.ExCmdRvt2DALVITIX.UnitFactor.AreaLoadRatio, fType.bSBU3 ? "YES" : "NO");
                if (!string.IsNullOrEmpty(fType.lcName4)) sb.AppendFormat(new CultureInfo("en-US"), ",  {0},  {1},  {2}", fType.lcName4, fType.fLoad4 * DALVITIX.ExCmdRvt2DALVITIX.UnitFactor.AreaLoadRatio, fType.bSBU4 ? "YES" : "NO");
                sb.Append("\n");
            }
            sb.Append("\n");
        }
    }
    /// <summary>
    /// AreaLoad
    /// </summary>
    internal struct FloorLoad
    {
        public string sLTName;
        public int iDist;
        public double angle;
        public int iSBeam;
        public double SBang;
        public double SBuw;
        public string dir;
        public bool bProj;
        public string desc;
        public string group;
        public int[] node;

        public FloorLoad(string sLTName, int iDist, double angle, int iSBeam, double SBang, double SBuw, string dir, bool bProj, string desc, string group, ref int[] node)
        {
            this.sLTName = sLTName;
            this.iDist = iDist;
            this.angle = angle;
            this.iSBeam = iSBeam;
            this.SBang = SBang;
            this.SBuw = SBuw;
            this.dir = dir;
            this.bProj = bProj;
            this.desc = desc;
            this.group = group;
            // The node array is copied, so later changes to the caller's array don't reach this
            // record; a null array throws on GetLength.
            this.node = new int[node.GetLength(0)];
            node.CopyTo(this.node, 0);
        }
    }
}
