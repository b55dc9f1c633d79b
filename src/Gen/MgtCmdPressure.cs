/*
 * Turns hosted Revit line and area loads on surface members into plate pressure rows and writes
 * them as MGT text grouped by load case. Convert visits every LineLoad first, then every AreaLoad.
 * Each load is matched to a member through its host id and AMID, and only surface members that are
 * Member2D are used. Line loads become EDGE rows on the free element edges whose two nodes touch
 * the load line, with values interpolated along the line. Area loads become FACE rows on every
 * element of the host. writeCmd sorts the rows by load-case name and converts units on copies
 * while printing.
 */
namespace Gen
{
    using Autodesk.Revit.DB;
    using Autodesk.Revit.DB.Structure;
    using DALVITIX;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Text;

    /// <summary>
    /// 部材荷重コマンドを定義するための構造体。
    /// </summary>
    internal struct Pressure : IComparable
    {
        public int iEl;
        public string cmd;
        public string eType;
        public string lType;
        public string dir;
        public int iEdge;
        public bool bProj;
        /// <summary>
        /// Vx, Vy and Vz are printed as they stand; nothing in this file assigns them, so rows
        /// built here carry 0.
        /// </summary>
        public double Vx, Vy, Vz;
        public double PU;
        /// <summary>
        /// PU holds a uniform value, while P1 and P2 hold start and end values for a varying edge
        /// load; whichever is not used stays 0.
        /// </summary>
        public double P1, P2;
        public string lcName;
        /// <summary>
        /// group is never assigned when rows are built here, so it stays null, and AppendFormat
        /// prints it as an empty field.
        /// </summary>
        public string group;

        public Pressure(Pressure pre)
        {
            iEl = pre.iEl;
            cmd = pre.cmd;
            eType = pre.eType;
            lType = pre.lType;
            dir = pre.dir;
            iEdge = pre.iEdge;
            bProj = pre.bProj;
            Vx = pre.Vx; Vy = pre.Vy; Vz = pre.Vz;
            PU = pre.PU;
            P1 = pre.P1; P2 = pre.P2;
            lcName = pre.lcName;
            group = pre.group;
        }

        /// <summary>
        /// Orders rows by lcName alone so that writeCmd can group them. ArrayList.Sort is not
        /// stable, so rows that share a name have no fixed order among themselves.
        /// </summary>
        public int CompareTo(object obj)
        {
            Pressure pre = (Pressure)obj;
            return lcName.CompareTo(pre.lcName);
        }
    }

    /// <summary>
    /// 部材荷重コマンドクラス
    /// </summary>
    class MgtCmdPressure : MgtCmdBase
    {
        protected System.Collections.ArrayList m_cmdData;

        public MgtCmdPressure(string cmdName, string cmdComment, string cmdDesc)
            : base(cmdName, cmdComment, cmdDesc)
        {
            m_cmdData = new System.Collections.ArrayList();
        }

        /// <summary>
        /// 部材荷重を追加します。 
        /// </summary>
        public void addPressure(Pressure pre)
        {
            // Stores a fresh copy, so callers can keep changing pre between calls.
            m_cmdData.Add(new Pressure(pre));
        }

        /// <summary>
        /// Revit梁要素の分布荷重データ（Revit内部単位系:SI内部単位で保存されている）からMGT用データ形式（SI）へ変換します。 
        /// </summary>
        private void convertRevitPressureToDisplayUnit(ref Pressure pre)
        {
            // EDGE rows use the line-load force ratio and every other type uses the area-load
            // ratio. PU, P1 and P2 are all scaled, so the unused zeros stay zero.
            if (pre.lType == "EDGE")
            {
                //辺面荷重 [force/length]
                pre.PU = pre.PU * DALVITIX.ExCmdRvt2DALVITIX.UnitFactor.LineLoadForceRatio;
                pre.P1 = pre.P1 * DALVITIX.ExCmdRvt2DALVITIX.UnitFactor.LineLoadForceRatio;
                pre.P2 = pre.P2 * DALVITIX.ExCmdRvt2DALVITIX.UnitFactor.LineLoadForceRatio;
            }
            else
            {
                //一方向面荷重 [force/square length]
                pre.PU = pre.PU * DALVITIX.ExCmdRvt2DALVITIX.UnitFactor.AreaLoadForceRatio;
                pre.P1 = pre.P1 * DALVITIX.ExCmdRvt2DALVITIX.UnitFactor.AreaLoadForceRatio;
                pre.P2 = pre.P2 * DALVITIX.ExCmdRvt2DALVITIX.UnitFactor.AreaLoadForceRatio;
            }

        }

        /// <summary>
        /// RevitデータからMGT入力データ形式へ変換します。 
        /// </summary>
        public override void Convert()
        {
            //Surface Load
            FilteredElementCollector fec = new FilteredElementCollector(DALVITIX.ExCmdRvt2DALVITIX.RvtDoc);
            foreach (Autodesk.Revit.DB.Element elem in fec.OfClass(typeof(Autodesk.Revit.DB.Structure.LineLoad)).ToElements())
            {
                Autodesk.Revit.DB.Structure.LineLoad ll = elem as Autodesk.Revit.DB.Structure.LineLoad;
                if (ll != null)
                {
                    getLineLoad(ll);
                }
            }

            // A second collector is needed because OfClass narrows the collector it is called on;
            // reusing fec would return no area loads.
            FilteredElementCollector fec2 = new FilteredElementCollector(DALVITIX.ExCmdRvt2DALVITIX.RvtDoc);
            foreach (Autodesk.Revit.DB.Element elem in fec2.OfClass(typeof(Autodesk.Revit.DB.Structure.AreaLoad)).ToElements())
            {
                Autodesk.Revit.DB.Structure.AreaLoad al = elem as Autodesk.Revit.DB.Structure.AreaLoad;
                if (al != null)
                {
                    getAreaLoad(al);
                }
            }

        }

        /// <summary>
        /// Revit要素からライン荷重を取り出して構造体を構築する。 
        /// </summary>
        private void getLineLoad(LineLoad ll)
        {
            // Only hosted loads on surface members are used here; curve hosts are turned into beam
            // loads by MgtCmdBeamLoad.
            if (!ll.IsHosted) return;

            //部材リストから部材線に保存されているIDを検索する。

            DALVITIX.Member mem = null;
            foreach (DALVITIX.Member m in DALVITIX.ExCmdRvt2DALVITIX.ListMember)
            {
                if (m.AMID == ll.HostElementId.Value)
                {
                    mem = m;
                    break;
                }
            }

            if (mem == null) return;

            //面材の場合は、辺面荷重を設定するのでここに来る。
            if (mem.IsSurface)
            {
                //面材の場合は、辺面荷重を設定する。
                DALVITIX.Member2D mem2D = mem as DALVITIX.Member2D;
                if (mem2D != null)
                {
                    addEdgePressure(ll, mem2D);
                }
            }

        }

        /// <summary>
        /// 面材の辺面荷重の設定を行う。
        /// </summary>
        private void addEdgePressure(LineLoad lload, DALVITIX.Member2D host)
        {
            Autodesk.Revit.DB.Element hostElem = DALVITIX.ExCmdRvt2DALVITIX.RvtDoc.GetElement(lload.HostElementId);

            Autodesk.Revit.DB.Curve line = lload.GetCurve();

            //線荷重に接する面材の辺を取得する。
            SortedList<double, Tuple<int, int, double, double>> pressureEdges = new SortedList<double, Tuple<int, int, double, double>>();
            // Keys are the smaller of the two touch parameters, so edges come out ordered along
            // the load line. Keys must be distinct, because SortedList.Add throws
            // ArgumentException on a repeated key.
            pressureEdges.Clear();

            //面材の自由辺をすべて取得する。
            foreach (Tuple<int, int> edge in host.myFreeEdgeElemList)
            {
                //面材の辺を取得する
                MGTElement elem = ExptDatabase.cmdElement.getElement(edge.Item1);
                // Item1 is the element number and Item2 the zero-based edge index. Edge k runs
                // from node k to node k+1, wrapping to node 0, and iN4 == 0 marks a three-node
                // element. So edge 2 of a triangle is iN3-iN1, and edge 3 of a quad is iN4-iN1.
                int[] iN = new int[4] { elem.iN1, elem.iN2, elem.iN3, elem.iN4 };
                
                int index0 = edge.Item2;
                int index1 = edge.Item2 + 1;
                if (elem.iN4 == 0)
                {
                    //３節点要素
                    if (index0 > 2) index0 = 0;
                    if (index1 > 2) index1 = 0;
                }
                else
                {
                    //４節点要素
                    if (index0 > 3) index0 = 0;
                    if (index1 > 3) index1 = 0;
                }

                //辺の節点番号を取得する
                int n1 = iN[index0];
                int n2 = iN[index1];
                //辺の節点座標
                XYZ p1 = ExptDatabase.cmdNode.getPointByNodeNumber(n1);
                XYZ p2 = ExptDatabase.cmdNode.getPointByNodeNumber(n2);

                // Both start at -1 and are filled by Touch with each node's raw parameter on the
                // load curve; an edge counts only when both of its nodes touch the line.
                double t1 = -1;
                double t2 = -1;
                //線荷重の線と辺が接しているか調べる
                if (Rvt.Query.Geom.Touch(p1, line, ref t1) && Rvt.Query.Geom.Touch(p2, line, ref t2) )
                {
                    //たとえばlバー位置が(0.2,0.8)だと0.2を追加。
                    double p = t1 < t2 ? t1 : t2;
                    // Stores normalized parameters, 0 at the curve start and 1 at its end, for n1
                    // in Item3 and n2 in Item4, so the interpolation later works in fractions of
                    // the load length.
                    pressureEdges.Add(p, new Tuple<int, int, double, double>(edge.Item1, edge.Item2, line.ComputeNormalizedParameter(t1), line.ComputeNormalizedParameter(t2)));
                }
            }

            // If no edge touches the line, the load adds no rows and no mapping.
            if (pressureEdges.Count == 0)
                return;

            //線荷重に対応する辺面荷重を追加する。
            Pressure pre = new Pressure();
            pre.bProj = lload.IsProjected;
            pre.cmd = "PRES";
            pre.eType = "PLATE";
            pre.lType = "EDGE";
            pre.lcName = lload.LoadCaseName;

            // Only the force vectors are read; the line load's moment vectors are not converted
            // here.
            var P1 = lload.ForceVector1;
            var P2 = lload.ForceVector2;
            string[] dir_cnd = new string[] { "GX", "GY", "GZ" };
            double[] V1 = new double[] { P1.X, P1.Y, P1.Z };
            double[] V2 = new double[] { P2.X, P2.Y, P2.Z };
            double[] diff = new double[] { P2.X - P1.X, P2.Y - P1.Y, P2.Z - P1.Z };

            foreach (KeyValuePair<double, Tuple<int, int, double, double>> pair in pressureEdges)
            {
                Tuple<int, int, double, double> tuple = pair.Value;
                for (int j = 0; j < 3; j++)
                {
                    // A global component produces a row only if either end exceeds 1e-08 in
                    // magnitude.
                    if (Math.Abs(V1[j]) > 1e-08 || Math.Abs(V2[j]) > 1e-08)
                    {
                        pre.iEl = tuple.Item1;
                        pre.iEdge = tuple.Item2;
                        pre.dir = dir_cnd[j];
                        // A uniform load sets PU to the start value and leaves P1 and P2 at 0. A
                        // varying load sets P1 and P2 and leaves PU at 0. Example: with Z going
                        // from 2 to 10 and edge nodes at 0.25 and 0.75 of the line, P1=4 and P2=8.
                        // P1 follows the edge's first node n1 even when that node lies further
                        // along the line. IsUniform is fixed for the whole call, so reusing pre
                        // never mixes the two cases.
                        if (lload.IsUniform)
                        {
                            pre.PU = V1[j];
                        }
                        else
                        {
                            //辺の始点・終点の線荷重上の位置で補間する
                            pre.P1 = V1[j] + diff[j] * tuple.Item3;
                            pre.P2 = V1[j] + diff[j] * tuple.Item4;
                        }

                        addPressure(pre);
                    }
                }

                // The mapping tag is "beamload" for edge pressure, not "pressure". One entry is
                // added per touching edge, even when no component passed the threshold.
                DALVITIX.Utils.AddMappingRvtGen(lload.Id, tuple.Item1, "beamload");
            }
        }

        /// <summary>
        /// Revit要素からエリア荷重を取り出して構造体を構築する。 
        /// </summary>
        private void getAreaLoad(AreaLoad al)
        {
            // Only hosted area loads are used here; unhosted ones become floor loads in
            // MgtCmdFloorLoad.
            if (!al.IsHosted) return;

            //部材リストから部材線に保存されているIDを検索する。

            DALVITIX.Member mem = null;
            foreach (DALVITIX.Member m in DALVITIX.ExCmdRvt2DALVITIX.ListMember)
            {
                if (m.AMID == al.HostElementId.Value)
                {
                    mem = m;
                    break;
                }
            }

            if (mem == null) return;

            //面材の場合は、面荷重を設定するのでここに来る。
            if (mem.IsSurface)
            {
                //面材の場合は、面荷重を設定する。
                DALVITIX.Member2D mem2D = mem as DALVITIX.Member2D;
                if (mem2D != null)
                {
                    addFacePressure(al, mem2D);
                }
            }

        }

        /// <summary>
        /// 面材の面荷重の設定を行う。
        /// </summary>
        private void addFacePressure(AreaLoad aload, DALVITIX.Member2D host)
        {
            //面荷重を追加する。
            Pressure pre = new Pressure();
            // FACE rows keep P1 and P2 at 0 and carry the value in PU. bProj is left at its
            // default, false.
            pre.cmd = "PRES";
            pre.eType = "PLATE";
            pre.lType = "FACE";
            pre.lcName = aload.LoadCaseName;
            pre.P1 = 0;
            pre.P2 = 0;

            // Only ForceVector1 is read. Each element of the host gets one row per component above
            // 1e-08, so a (0, 0, -3) load on a host with ten elements yields ten GZ rows.
            var P1 = aload.ForceVector1;
            string[] dir_cnd = new string[] { "GX", "GY", "GZ" };
            double[] V1 = new double[] { P1.X, P1.Y, P1.Z};

            foreach (int item in host.myElemList)
            {
                for (int j = 0; j < 3; j++)
                {
                    if (Math.Abs(V1[j]) > 1e-08)
                    {
                        pre.iEl = item;
                        pre.dir = dir_cnd[j];
                        pre.PU = V1[j];
                        addPressure(pre);
                    }
                }
                // Records the mapping for every host element, including one that received no row.
                DALVITIX.Utils.AddMappingRvtGen(aload.Id, item, "pressure");
            }
        }

        /// <summary>
        /// MGT形式でデータを出力します。 
        /// </summary>        
        public override void writeCmd(ref StringBuilder sb)
        {
            // With no rows, nothing is written, not even a header.
            if (m_cmdData.Count == 0)
                return;

            System.Globalization.CultureInfo culture = new System.Globalization.CultureInfo("en-US");
            string currentLoadCase = "";
            m_cmdData.Sort();//ソートを行い、USE-STLDでまとめて出力できるようにする

            IEnumerator ie = m_cmdData.GetEnumerator();
            while (ie.MoveNext())
            {
                // pre is an unboxed copy, so the unit conversion leaves the stored row unchanged,
                // and a second writeCmd call does not scale it twice.
                Pressure pre = (Pressure)ie.Current;
                // Because the rows are sorted, each distinct lcName normally gets one block: a
                // blank line, the *USE-STLD line, a blank line, then the command name with its
                // comment and the description line.
                if (currentLoadCase == "" || currentLoadCase != pre.lcName)
                {
                    if (currentLoadCase != pre.lcName)
                    {
                        sb.Append("\n");
                    }
                    sb.AppendFormat(culture, "*USE-STLD,  {0}\n", pre.lcName);
                    sb.Append("\n");
                    currentLoadCase = pre.lcName;

                    sb.AppendFormat(culture, "*{0}  ; {1}\n", m_cmdName, m_cmdComment);
                    sb.Append(m_cmdDesc + "\n");
                }
                //Revitから取得する値は内部単位系で値が入っているためMGTの単位系での出力が必要
                convertRevitPressureToDisplayUnit(ref pre);
                // EDGE rows write iEdge + 1, turning the zero-based index into a one-based edge
                // number, followed by Vx, Vy, Vz, PU, P1, P2 and the group.
                if (pre.lType == "EDGE")
                {
                    sb.AppendFormat(culture, "   {0},  {1},  {2},  {3},   {4},  {5},  {6},  {7},  {8},  {9},  {10},  {11},  {12}\n",
                                    pre.iEl, pre.cmd, pre.eType, pre.lType,
                                    pre.iEdge + 1, pre.dir, pre.Vx, pre.Vy, pre.Vz, pre.PU, pre.P1, pre.P2, pre.group);
                }
                else if (pre.lType == "FACE")
                {
                    // FACE rows add a fixed NO after the vector and two 0 fields after P2. A row
                    // with any other lType prints no line, though its load-case header may already
                    // have been written.
                    sb.AppendFormat(culture, "   {0},  {1},  {2},  {3},   {4},  {5},  {6},  {7},  {8},  {9},  {10},  {11},  {12},  {13},  {14}\n",
                                    pre.iEl, pre.cmd, pre.eType, pre.lType,
                                    pre.dir, pre.Vx, pre.Vy, pre.Vz,
                                    "NO",
                                    pre.PU, pre.P1, pre.P2, 0, 0, pre.group);
                }
            }

            // A trailing blank line separates this block from the next command.
            sb.Append("\n");
        }
    }
}
