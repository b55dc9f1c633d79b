/*
 * Turns hosted Revit line loads on curve members into beam-load rows and writes them as MGT text
 * grouped by load case. Convert walks every LineLoad in the document. getLineLoad matches the
 * load's host id against the AMID of the members in ExCmdRvt2DALVITIX.ListMember, and addBeamLoad
 * spreads the load over the host's element list as one row per element and nonzero component.
 * writeCmd sorts the rows by load-case name, starts a *USE-STLD block at each new name, and
 * converts from Revit internal units only while formatting. Convert has to run before writeCmd, or
 * nothing is written.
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
    internal struct BeamLoad : IComparable
    {
        public int iEl;
        public string cmd;
        public LoadType type;
        public string dir;
        public bool bProj;
        /// <summary>
        /// D1 to D4 are written alternately with P1 to P4 in the output row; rows built from line
        /// loads use D1=0, D2=1 and zero for the third and fourth pairs.
        /// </summary>
        public double D1, D2, D3, D4;
        public double P1, P2, P3, P4;
        public string lcName;
        public string group;

        public BeamLoad(int iEl, string cmd, LoadType type, string dir, bool bProj,
                        double D1, double P1, double D2, double P2, double D3, double P3, double D4, double P4,
                        string lcName, string group)
        {
            this.iEl = iEl;
            this.cmd = cmd;
            this.type = type;
            this.dir = dir;
            this.bProj = bProj;
            this.D1 = D1; this.D2 = D2; this.D3 = D3; this.D4 = D4;
            this.P1 = P1; this.P2 = P2; this.P3 = P3; this.P4 = P4;
            this.lcName = lcName;
            this.group = group;
        }

        public BeamLoad(BeamLoad bl)
        {
            iEl = bl.iEl;
            cmd = bl.cmd;
            type = bl.type;
            dir = bl.dir;
            bProj = bl.bProj;
            D1 = bl.D1; D2 = bl.D2; D3 = bl.D3; D4 = bl.D4;
            P1 = bl.P1; P2 = bl.P2; P3 = bl.P3; P4 = bl.P4;
            lcName = bl.lcName;
            group = bl.group;
        }

        /// <summary>
        /// Orders rows by lcName alone, using culture-sensitive string comparison, so that writeCmd
        /// can group them by load case. ArrayList.Sort is not stable, so rows that share a name
        /// have no defined order among themselves.
        /// </summary>
        public int CompareTo(object obj)
        {
            BeamLoad pre = (BeamLoad)obj;
            return lcName.CompareTo(pre.lcName);
        }
    }

    /// <summary>
    /// 部材荷重コマンドクラス
    /// </summary>
    class MgtCmdBeamLoad : MgtCmdBase
    {
        /// <summary>
        /// Holds BeamLoad values boxed in an ArrayList; each Add stores its own copy, so a caller
        /// may keep changing the struct it passed.
        /// </summary>
        protected System.Collections.ArrayList m_cmdData;
        public MgtCmdBeamLoad(string cmdName, string cmdComment, string cmdDesc)
            : base(cmdName, cmdComment, cmdDesc)
        {
            m_cmdData = new System.Collections.ArrayList();
        }

        /// <summary>
        /// 部材荷重を追加します。 
        /// </summary>
        public void addBeamLoad(int iEl, string cmd, LoadType type, string dir, bool bProj,
                        double D1, double P1, double D2, double P2, double D3, double P3, double D4, double P4,
                        string lcName, string group)
        {
            m_cmdData.Add(new BeamLoad(iEl, cmd, type, dir, bProj,
                                        D1, P1, D2, P2, D3, P3, D4, P4, lcName, group));
        }

        /// <summary>
        /// Revit梁要素の分布荷重データ（Revit内部単位系:SI内部単位で保存されている）からMGT用データ形式（SI）へ変換します。 
        /// </summary>
        private void convertRevitBeamLoadLineToDisplayUnit(ref BeamLoad bl)
        {
            // Scales the load values by the UnitFactor ratio for the load type: the distributed
            // types scale all four values, the concentrated ones only P1, and any other type is
            // left as is. The positions D1 to D4 are never scaled.
            if (bl.type == LoadType.UNIMOMENT)
            {
                //等分布モーメント [forcelength/length]
                bl.P1 = bl.P1 * DALVITIX.ExCmdRvt2DALVITIX.UnitFactor.LineLoadMomentRatio;
                bl.P2 = bl.P2 * DALVITIX.ExCmdRvt2DALVITIX.UnitFactor.LineLoadMomentRatio;
                bl.P3 = bl.P3 * DALVITIX.ExCmdRvt2DALVITIX.UnitFactor.LineLoadMomentRatio;
                bl.P4 = bl.P4 * DALVITIX.ExCmdRvt2DALVITIX.UnitFactor.LineLoadMomentRatio;
            }
            else if (bl.type == LoadType.UNILOAD)
            {
                //等分布荷重 [force/length]
                bl.P1 = bl.P1 * DALVITIX.ExCmdRvt2DALVITIX.UnitFactor.LineLoadForceRatio;
                bl.P2 = bl.P2 * DALVITIX.ExCmdRvt2DALVITIX.UnitFactor.LineLoadForceRatio;
                bl.P3 = bl.P3 * DALVITIX.ExCmdRvt2DALVITIX.UnitFactor.LineLoadForceRatio;
                bl.P4 = bl.P4 * DALVITIX.ExCmdRvt2DALVITIX.UnitFactor.LineLoadForceRatio;
            }
            else if (bl.type == LoadType.CONMOMENT)
            {
                //集中モーメント [forcelength]
                bl.P1 = bl.P1 * DALVITIX.ExCmdRvt2DALVITIX.UnitFactor.PointLoadMomentRatio;

            }
            else if (bl.type == LoadType.CONLOAD)
            {
                //集中力 [force]
                bl.P1 = bl.P1 * DALVITIX.ExCmdRvt2DALVITIX.UnitFactor.PointLoadRatio;
            }
        }

        /// <summary>
        /// RevitデータからMGT入力データ形式へ変換します。 
        /// </summary>
        public override void Convert()
        {
            FilteredElementCollector fec = new FilteredElementCollector(DALVITIX.ExCmdRvt2DALVITIX.RvtDoc);
            foreach (Autodesk.Revit.DB.Element elem in fec.OfClass(typeof(LineLoad)).ToElements())
            {
                LineLoad ll = elem as LineLoad;
                if (ll != null)
                {
                    getLineLoad(ll);
                }
            }
        }

        /// <summary>
        /// Revit要素からライン荷重を取り出して構造体を構築する。 
        /// </summary>
        private void getLineLoad(LineLoad ll)
        {
            // Only hosted loads are used. Of those, this class keeps hosts that are curve members,
            // and MgtCmdPressure takes the surface hosts.
            if (!ll.IsHosted) return;

            //部材リストから部材線に保存されているIDを検索する。

            DALVITIX.Member mem = null;
            // Linear search for the member whose AMID equals the host element id's Value; the
            // first match wins, and if nothing matches the load is dropped without a message.
            foreach (DALVITIX.Member m in DALVITIX.ExCmdRvt2DALVITIX.ListMember)
            {
                if (m.AMID == ll.HostElementId.Value)
                {
                    mem = m;
                    break;
                }
            }

            if (mem == null) return;

            //部材線の場合は、部材荷重を設定するのでここに来る。
            if (mem.IsCurve)
            {
                //部材線の場合は、部材荷重を設定する。
                DALVITIX.Member1D mem1D = mem as DALVITIX.Member1D;
                if (mem1D != null)
                {
                    addBeamLoad(ll, mem1D);
                }   
            }

        }

        /// <summary>
        /// 部材線の部材荷重の設定を行う。
        /// </summary>
        private void addBeamLoad(LineLoad lload, DALVITIX.Member1D host)
        {
            XYZ P1, P2, M1, M2;
            P1 = null; P2 = null; M1 = null; M2 = null;

            //線荷重に対応する部材荷重を追加する。
            BeamLoad bl = new BeamLoad();
            bl.bProj = lload.IsProjected;
            bl.lcName = lload.LoadCaseName;
            bl.group = string.Empty;
            bl.cmd = "LINE";
            // Every row spans D1=0 to D2=1 with its P1 and P2 values; the third and fourth
            // distance/value pairs are zero.
            bl.D1 = 0;
            bl.D2 = 1;
            bl.D3 = 0;
            bl.D4 = 0;
            P1 = lload.ForceVector1;
            P2 = lload.ForceVector2;
            M1 = lload.MomentVector1;
            M2 = lload.MomentVector2;
            string[] dir_cnd = new string[] { "GX", "GY", "GZ", "GX", "GY", "GZ" };
            double[] V1 = new double[] { P1.X, P1.Y, P1.Z, M1.X, M1.Y, M1.Z };
            double[] V2 = new double[] { P2.X, P2.Y, P2.Z, M2.X, M2.Y, M2.Z };
            double[] diff = new double[] { P2.X - P1.X, P2.Y - P1.Y, P2.Z - P1.Z, M2.X - M1.X, M2.Y - M1.Y, M2.Z - M1.Z };
            // Splits the change from start to end evenly over the host's elements in list order.
            // Example: a Z force going from 0 to 6 over 3 elements gives inc 2, so the rows carry
            // 0→2, 2→4 and 4→6. With no elements the division gives infinity or NaN without
            // throwing, but the loop below then never runs.
            double[] inc = new double[] { diff[0] / host.myElemList.Count, diff[1] / host.myElemList.Count, diff[2] / host.myElemList.Count, diff[3] / host.myElemList.Count, diff[4] / host.myElemList.Count, diff[5] / host.myElemList.Count };
            // A uniform load keeps the start value V1 on every element, so V2 plays no part in the
            // row values.
            if (lload.IsUniform)
            {
                inc[0] = 0;
                inc[1] = 0;
                inc[2] = 0;
                inc[3] = 0;
                inc[4] = 0;
                inc[5] = 0;
            }

            for (int i = 0; i < host.myElemList.Count; i++)
            {
                int item = host.myElemList[i];
                for (int j = 0; j < 6; j++)
                {
                    if (j < 3)
                    {
                        // Indices 0 to 2 are force components and 3 to 5 are moment components,
                        // each in the global axes GX, GY, GZ.
                        bl.type = LoadType.UNILOAD;
                    }
                    else
                    {
                        bl.type = LoadType.UNIMOMENT;
                    }
                    // A component is written only if either end exceeds 1e-08 in magnitude, so a
                    // pure Z force yields one row per element instead of six.
                    if (Math.Abs(V1[j]) > 1e-08 || Math.Abs(V2[j]) > 1e-08)
                    {
                        bl.iEl = item;
                        bl.dir = dir_cnd[j];
                        bl.P1 = V1[j] + inc[j] * i;
                        bl.P2 = V1[j] + inc[j] * (i + 1);
                        bl.P3 = 0;
                        bl.P4 = 0;
                        // bl is reused on every pass; the add boxes a copy, so rows added earlier
                        // keep their own values.
                        m_cmdData.Add(bl);
                    }
                }
                // Records the Revit-to-element mapping for every element, including one that
                // received no row.
                DALVITIX.Utils.AddMappingRvtGen(lload.Id, item, "beamload");
            }
        }

        /// <summary>
        /// MGT形式でデータを出力します。 
        /// </summary>        
        public override void writeCmd(ref StringBuilder sb)
        {
            // With no rows, nothing is written, not even the header.
            if (m_cmdData.Count == 0)
                return;

            // en-US formatting keeps a dot as the decimal separator whatever the machine culture
            // is.
            System.Globalization.CultureInfo culture = new System.Globalization.CultureInfo("en-US");
            string currentLoadCase = "";
            m_cmdData.Sort();//ソートを行い、USE-STLDでまとめて出力できるようにする

            IEnumerator ie = m_cmdData.GetEnumerator();
            while (ie.MoveNext())
            {
                // bl is an unboxed copy, so the unit scaling below leaves the stored row in
                // internal units, and a second writeCmd call does not scale it twice.
                BeamLoad bl = (BeamLoad)ie.Current;
                // Because the rows are sorted, each distinct lcName normally gets one block: a
                // blank line, the *USE-STLD line, a blank line, then the command name with its
                // comment and the description line.
                if (currentLoadCase == "" || currentLoadCase != bl.lcName)
                {
                    if (currentLoadCase != bl.lcName)
                    {
                        sb.Append("\n");
                    }
                    sb.AppendFormat(culture, "*USE-STLD,  {0}\n", bl.lcName);
                    sb.Append("\n");
                    currentLoadCase = bl.lcName;

                    sb.AppendFormat(culture, "*{0}  ; {1}\n", m_cmdName, m_cmdComment);
                    sb.Append(m_cmdDesc + "\n");
                }
                //Revitから取得する値は内部単位系で値が入っているためMGTの単位系での出力が必要
                convertRevitBeamLoadLineToDisplayUnit(ref bl);
                // Fields in order: element, cmd, type, dir, projected flag, a fixed NO, four empty
                // fields, then D1,P1 through D4,P4 and the group.
                sb.AppendFormat(culture, "   {0},  {1},  {2},  {3},   {4},  {5}, , , , , {6},  {7},  {8},  {9}, {10}, {11}, {12}, {13}, {14}\n",
                            bl.iEl, bl.cmd, bl.type.ToString(), bl.dir,
                            bl.bProj ? "YES" : "NO", "NO", bl.D1, bl.P1, bl.D2, bl.P2, bl.D3, bl.P3, bl.D4, bl.P4, bl.group);

            }

            sb.Append("\n");
        }
    }
}
