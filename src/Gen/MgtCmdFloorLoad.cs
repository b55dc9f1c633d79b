/*
 * Turns unhosted Revit area loads into MGT floor-load rows. The boundary of each row is a closed
 * ring of model nodes, and every edge of the ring must be backed by a beam. Convert visits every
 * AreaLoad. getAreaLoad maps the boundary curves to node numbers through ExptDatabase.cmdNode and
 * checks each edge against ExCmdRvt2DALVITIX.ListMember. For each nonzero global component of
 * ForceVector1 it then registers a load type with ExptDatabase.cmdFloadType and adds a floor-load
 * row that refers to that type by name. writeCmd prints one header, then one line per row with its
 * node list appended.
 */
namespace Gen
{
    using Autodesk.Revit.DB;
    using Autodesk.Revit.DB.Structure;
    using DALVITIX;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Text;

    /// <summary>
    /// 床荷重コマンドクラス。
    /// </summary>
    class MgtCmdFloorLoad : MgtCmdBase
    {
        /// <summary>
        /// Holds the floor-load entries in insertion order; writeCmd does not sort them.
        /// </summary>
        protected System.Collections.ArrayList m_cmdData;

        public MgtCmdFloorLoad(string cmdName, string cmdComment, string cmdDesc)
            : base(cmdName, cmdComment, cmdDesc)
        {
            m_cmdData = new System.Collections.ArrayList();
        }

        /// <summary>
        /// 床荷重を追加します。 
        /// </summary>
        public void addFloorLoad(string sLTName,
                                   int iDist,
                                   double angle,
                                   int iSBeam,
                                   double SBang,
                                   double SBuw,
                                   string dir,
                                   bool bProj,
                                   string desc,
                                   string group,
                                   ref int[] node)
        {
            // node is passed by ref into FloorLoad, and getAreaLoad hands over the same array for
            // each direction of one area load.
            m_cmdData.Add(new FloorLoad(sLTName,
                                        iDist,
                                        angle,
                                        iSBeam,
                                        SBang,
                                        SBuw,
                                        dir,
                                        bProj,
                                        desc,
                                        group,
                                        ref node));
        }

        /// <summary>
        /// RevitデータからMGT入力データ形式へ変換します。 
        /// </summary>
        public override void Convert()
        {
            FilteredElementCollector fec = new FilteredElementCollector(DALVITIX.ExCmdRvt2DALVITIX.RvtDoc);
            foreach (Autodesk.Revit.DB.Element elem in fec.OfClass(typeof(AreaLoad)).ToElements())
            {
                AreaLoad al = elem as AreaLoad;
                if (al != null)
                {
                    getAreaLoad(al);
                }
            }
        }

        /// <summary>
        /// Revit要素からエリア荷重を取り出して床荷重を構築する。
        /// </summary>
        private void getAreaLoad(AreaLoad al)
        {
            // Only unhosted area loads are used here; hosted ones are turned into face pressure by
            // MgtCmdPressure.
            if (al.IsHosted) return;

            //境界線をすべて取り出す
            // get the edges in all curve loops
            ArrayList list = new ArrayList();
            // Curves from all loops go into one flat list, loop by loop and in iterator order
            // within each loop.
            IList<CurveLoop> loops = al.GetLoops();
            foreach (CurveLoop curves in loops)
            {
                CurveLoopIterator ite = curves.GetCurveLoopIterator();
                while (ite.MoveNext())
                {
                    list.Add(ite.Current);
                }
            }

            //パネルに隣接する節点番号を特定する。

            int[] node = new int[list.Count];
            // node[k] receives the start node of edge k. The array has one slot per edge, so a
            // closed ring of n edges yields n corner numbers.
            int iN1, iN2;

            // Walks the edges as a chain. Edge 0 looks up its start point, every edge but the last
            // looks up its end point into the next slot, and the last edge closes back to node[0].
            // For four edges the pairs are node[0]-node[1], node[1]-node[2], node[2]-node[3] and
            // node[3]-node[0]. This needs each curve to end where the next begins; with several
            // loops, the chain links the end of one loop to the next loop.
            for (int i = 0; i < list.Count; i++)
            {
                Curve c = (Curve)list[i];
                if (i == 0)
                {
                    iN1 = ExptDatabase.cmdNode.getNodeNumber(c.GetEndPoint(0).X, c.GetEndPoint(0).Y, c.GetEndPoint(0).Z);
                    // getNodeNumber returns -1 when no node matches the point. The trace names the
                    // point and the area-load id, and no type or row is added for this load.
                    if (iN1 == -1)
                    {
                        System.Diagnostics.Trace.WriteLine(String.Format(DALVITIX.RevitMgtText.NotFoundSupportPointForAreaload,
                                                                         c.GetEndPoint(0).X, c.GetEndPoint(0).Y, c.GetEndPoint(0).Z,
                                                                         al.Id.Value.ToString()));
                        return;
                    }
                    node[i] = iN1;

                }
                else
                {
                    iN1 = node[i];
                }

                if (i + 1 == list.Count)
                {
                    iN2 = node[0];
                }
                else
                {
                    iN2 = ExptDatabase.cmdNode.getNodeNumber(c.GetEndPoint(1).X, c.GetEndPoint(1).Y, c.GetEndPoint(1).Z);
                    if (iN2 == -1)
                    {
                        System.Diagnostics.Trace.WriteLine(String.Format(DALVITIX.RevitMgtText.NotFoundSupportPointForAreaload,
                                                                         c.GetEndPoint(1).X, c.GetEndPoint(1).Y, c.GetEndPoint(1).Z,
                                                                         al.Id.Value.ToString()));
                        return;
                    }
                    node[i + 1] = iN2;
                }

                //辺に対応する梁が存在するか確認する
                // beams are split at every joint: one beam member holds both corner nodes
                if (!ExCmdRvt2DALVITIX.ListMember.Exists(m => m.eElemType == ElementType.BEAM && m.Nodes.Contains(iN1) && m.Nodes.Contains(iN2)))
                {
                    // An edge is accepted only if some BEAM member lists both of its end nodes.
                    // The first failing edge is traced and the whole area load is dropped, even if
                    // earlier edges passed.
                    System.Diagnostics.Trace.WriteLine(String.Format(DALVITIX.RevitMgtText.NotFoundSupportBeamForAreaload,
                                                                     iN1, iN2, al.Id.Value.ToString()));
                    return;
                }
            }


            // Each nonzero component of ForceVector1 becomes its own load type, named
            // FlType-{id}-Z, -Y or -X and carrying that component's value, plus a row in direction
            // GZ, GY or GX. Only ForceVector1 is read, and each component is compared with exact
            // zero. A force of (0, 0, -5) yields only the -Z type.
            if (al.ForceVector1.Z != 0.0)
            {
                string sLTName = String.Format("FlType-{0}-Z", al.Id.Value.ToString());
                // Passes the raw component as read from Revit together with the load-case name;
                // every other argument is the same for every area load.
                ExptDatabase.cmdFloadType.addFloadType(sLTName,
                                                       "",
                                                       al.LoadCaseName,
                                                       al.ForceVector1.Z,
                                                       false,
                                                       "", 0.0,
                                                       false, "", 0.0,
                                                       false, "", 0.0,
                                                       false);


                // 2014/06/09: get the containing group
                Autodesk.Revit.DB.Group group = DALVITIX.ExCmdRvt2DALVITIX.RvtDoc.GetElement(al.GroupId) as Autodesk.Revit.DB.Group;

                // The group name comes from the Revit group that contains the area load, or is
                // empty when GetElement does not return a Group.
                addFloorLoad(sLTName,
                             4,
                             0.0,
                             0,
                             0.0,
                             0.0,
                             "GZ",
                             false,
                             "",
                             group == null ? "" : group.Name,
                             ref node);
            }


            // Same as the Z block, using the Y component and direction GY. The blocks run in the
            // order Z, Y, X, so rows from one area load appear in that order.
            if (al.ForceVector1.Y != 0.0)
            {
                string sLTName = String.Format("FlType-{0}-Y", al.Id.Value.ToString());
                ExptDatabase.cmdFloadType.addFloadType(sLTName,
                                                       "",
                                                       al.LoadCaseName,
                                                       al.ForceVector1.Y,
                                                       false,
                                                       "", 0.0,
                                                       false, "", 0.0,
                                                       false, "", 0.0,
                                                       false);


                // 2014/06/09: get the containing group
                Autodesk.Revit.DB.Group group = DALVITIX.ExCmdRvt2DALVITIX.RvtDoc.GetElement(al.GroupId) as Autodesk.Revit.DB.Group;

                addFloorLoad(sLTName,
                             4,
                             0.0,
                             0,
                             0.0,
                             0.0,
                             "GY",
                             false,
                             "",
                             group == null ? "" : group.Name,
                             ref node);
            }


            if (al.ForceVector1.X != 0.0)
            {
                string sLTName = String.Format("FlType-{0}-X", al.Id.Value.ToString());
                ExptDatabase.cmdFloadType.addFloadType(sLTName,
                                                       "",
                                                       al.LoadCaseName,
                                                       al.ForceVector1.X,
                                                       false,
                                                       "", 0.0,
                                                       false, "", 0.0,
                                                       false, "", 0.0,
                                                       false);


                // 2014/06/09: get the containing group
                Autodesk.Revit.DB.Group group = DALVITIX.ExCmdRvt2DALVITIX.RvtDoc.GetElement(al.GroupId) as Autodesk.Revit.DB.Group;

                addFloorLoad(sLTName,
                             4,
                             0.0,
                             0,
                             0.0,
                             0.0,
                             "GX",
                             false,
                             "",
                             group == null ? "" : group.Name,
                             ref node);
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

            // The header and description are written once for all rows; unlike the beam and
            // pressure commands, there is no grouping by load case.
            sb.AppendFormat(new System.Globalization.CultureInfo("en-US"), "*{0}  ; {1}\n", m_cmdName, m_cmdComment);
            sb.Append(m_cmdDesc + "\n");

            IEnumerator ie = m_cmdData.GetEnumerator();
            while (ie.MoveNext())
            {
                FloorLoad fl = (FloorLoad)ie.Current;
                // Writes the six fixed fields, then appends each node number with a leading comma,
                // so a four-edge boundary ends with ", n1, n2, n3, n4". The list is as long as the
                // boundary has edges.
                sb.AppendFormat(new System.Globalization.CultureInfo("en-US"),
                                "   {0},  {1},  {2},  {3},   {4},  {5}",
                                fl.sLTName, fl.iDist, fl.dir, fl.bProj ? "YES" : "NO", fl.desc, fl.group);

                IEnumerator en = fl.node.GetEnumerator();
                while (en.MoveNext())
                {
                    sb.AppendFormat(new System.Globalization.CultureInfo("en-US"),
                                                 ", {0}", (int)en.Current);
                }
                sb.Append("\n");
            }

            // A trailing blank line separates this block from the next command.
            sb.Append("\n");
        }
    }
}
