/*
 * Turns Revit boundary conditions that have at least one spring direction into per-node spring
 * supports and writes them as a spring table. Convert visits every BoundaryConditions element.
 * getBoundaryConditions reads the six fixities according to whether the condition is a point, line
 * or area, and resolves the analysis nodes it acts on. It then reads spring values for spring
 * directions and substitutes constants for fixed and free ones. One Spring record is stored per
 * node with no merging across conditions, and writeCmd scales the values to output units as it
 * writes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Globalization;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.REX.Framework;

namespace Gen
{
    class MgtCmdSpring : MgtCmdBase
	{
        /// <summary>
        /// Spring records in the order they were added; the same node can appear more than once if
        /// several conditions reach it.
        /// </summary>
        protected ArrayList m_cmdData;
        public MgtCmdSpring(string cmdName, string cmdComment, string cmdDesc) : base(cmdName, cmdComment, cmdDesc)
        {
            m_cmdData = new ArrayList();
        }

        #region public functions
        /// <summary>
        /// Stores the values as given, with no unit conversion and no check for an existing spring
        /// on the node.
        /// </summary>
        public void addSpring(int iNo, double SDx, double SDy, double SDz, double SRx, double SRy, double SRz, string group)
        {
            m_cmdData.Add(new Spring(iNo, SDx, SDy, SDz, SRx, SRy, SRz, group));
        }

        /// <summary>
        /// Translational stiffness is scaled by PointSpringRatio and rotational stiffness by
        /// RotationalPointSpringRatio; the large constants used for fixed directions are scaled
        /// too.
        /// </summary>
        void convertRevitSpringToDisplayUnit(ref Spring spr)
        {
            spr.SDx = spr.SDx * DALVITIX.ExCmdRvt2DALVITIX.UnitFactor.PointSpringRatio;
            spr.SDy = spr.SDy * DALVITIX.ExCmdRvt2DALVITIX.UnitFactor.PointSpringRatio;
            spr.SDz = spr.SDz * DALVITIX.ExCmdRvt2DALVITIX.UnitFactor.PointSpringRatio;
            spr.SRx = spr.SRx * DALVITIX.ExCmdRvt2DALVITIX.UnitFactor.RotationalPointSpringRatio;
            spr.SRy = spr.SRy * DALVITIX.ExCmdRvt2DALVITIX.UnitFactor.RotationalPointSpringRatio;
            spr.SRz = spr.SRz * DALVITIX.ExCmdRvt2DALVITIX.UnitFactor.RotationalPointSpringRatio;
        }


        #region override functions
        /// <summary>
        /// Each condition is handled, and any failure logged, on its own, so one bad condition does
        /// not stop the others.
        /// </summary>
        public override void Convert()
		{
            FilteredElementCollector collector = new FilteredElementCollector(DALVITIX.ExCmdRvt2DALVITIX.RvtDoc);
            IList<Element> bcList = collector.OfClass(typeof(Autodesk.Revit.DB.Structure.BoundaryConditions)).ToElements();
            foreach (Element e in bcList)
            {
                BoundaryConditions bc = e as BoundaryConditions;
                if (bc != null)
                {  
                    getBoundaryConditions(bc);
                }
            }          
		}

        void getBoundaryConditions(BoundaryConditions bc)
        {
            // Any exception skips the rest of this condition. A node already added for a point
            // condition stays in the node table, while springs are added only in the final loop.
            try
            {
                //BoundaryConditionsType
                BCType conditionsType = Rvt.Query.Parameter.Get<BCType>(bc, BuiltInParameter.BOUNDARY_CONDITIONS_TYPE, GroupTypeId.StructuralAnalysis);

                BCFixity x_Trans;
                BCFixity y_Trans;
                BCFixity z_Trans;
                BCFixity x_Rot;
                BCFixity y_Rot;
                BCFixity z_Rot;
                if (conditionsType == BCType.Point)
                {
                    // Point conditions read all six fixities from separate parameters.
                    x_Trans = Rvt.Query.Parameter.Get<BCFixity>(bc, BuiltInParameter.BOUNDARY_DIRECTION_X, GroupTypeId.TranslationIn);
                    y_Trans = Rvt.Query.Parameter.Get<BCFixity>(bc, BuiltInParameter.BOUNDARY_DIRECTION_Y, GroupTypeId.TranslationIn);
                    z_Trans = Rvt.Query.Parameter.Get<BCFixity>(bc, BuiltInParameter.BOUNDARY_DIRECTION_Z, GroupTypeId.TranslationIn);
                    x_Rot = Rvt.Query.Parameter.Get<BCFixity>(bc, BuiltInParameter.BOUNDARY_DIRECTION_ROT_X, GroupTypeId.RotationAbout);
                    y_Rot = Rvt.Query.Parameter.Get<BCFixity>(bc, BuiltInParameter.BOUNDARY_DIRECTION_ROT_Y, GroupTypeId.RotationAbout);
                    z_Rot = Rvt.Query.Parameter.Get<BCFixity>(bc, BuiltInParameter.BOUNDARY_DIRECTION_ROT_Z, GroupTypeId.RotationAbout);
                }
                else if (conditionsType == BCType.Line)
                {
                    x_Trans = Rvt.Query.Parameter.Get<BCFixity>(bc, BuiltInParameter.BOUNDARY_DIRECTION_X, GroupTypeId.TranslationIn);
                    y_Trans = Rvt.Query.Parameter.Get<BCFixity>(bc, BuiltInParameter.BOUNDARY_DIRECTION_Y, GroupTypeId.TranslationIn);
                    z_Trans = Rvt.Query.Parameter.Get<BCFixity>(bc, BuiltInParameter.BOUNDARY_DIRECTION_Z, GroupTypeId.TranslationIn);
                    x_Rot = Rvt.Query.Parameter.Get<BCFixity>(bc, BuiltInParameter.BOUNDARY_DIRECTION_ROT_X, GroupTypeId.RotationAbout);
                    // A line condition has only one rotational fixity parameter, so its value
                    // stands for all three rotations.
                    y_Rot = x_Rot;
                    z_Rot = x_Rot;
                }
                else // area
                {
                    x_Trans = Rvt.Query.Parameter.Get<BCFixity>(bc, BuiltInParameter.BOUNDARY_DIRECTION_X, GroupTypeId.TranslationIn);
                    y_Trans = Rvt.Query.Parameter.Get<BCFixity>(bc, BuiltInParameter.BOUNDARY_DIRECTION_Y, GroupTypeId.TranslationIn);
                    z_Trans = Rvt.Query.Parameter.Get<BCFixity>(bc, BuiltInParameter.BOUNDARY_DIRECTION_Z, GroupTypeId.TranslationIn);
                    // Area conditions read no rotational parameters; marking them Fixed keeps them
                    // from counting as springs and gives them the fixed constant below.
                    x_Rot = BCFixity.Fixed;
                    y_Rot = BCFixity.Fixed;
                    z_Rot = BCFixity.Fixed;
                }


                // A condition with no Spring direction produces no records.
                if (x_Trans != BCFixity.Spring && y_Trans != BCFixity.Spring && z_Trans != BCFixity.Spring &&
                    x_Rot != BCFixity.Spring && y_Rot != BCFixity.Spring && z_Rot != BCFixity.Spring)
                {
                    return;
                }

                List<int> nList = new List<int>();

                //node 
                if (conditionsType == BCType.Point)
                {
                    // addNode returns the existing number for a point already in the node table
                    // within tolerance, and otherwise a new one.
                    nList.Add(ExptDatabase.cmdNode.addNode(bc.Point.X, bc.Point.Y, bc.Point.Z));
                }
                else if (conditionsType == BCType.Line)
                    {
                        // The host is found by a linear scan of ListMember for a matching AMID; if
                        // none matches, nList stays empty and no springs are added.
                        DALVITIX.Member member = null;
                        foreach(DALVITIX.Member item in DALVITIX.ExCmdRvt2DALVITIX.ListMember)
                        {
                            if(item.AMID == bc.HostElementId.Value)
                            {
                                member = item;
                                break;
                            }
                        }
                        // On a surface host, only the nodes of free shell edges lying on the
                        // condition's curves are taken; any other host contributes all of its
                        // distinct nodes.
                        if (member != null && member.IsSurface)
                        {
                            DALVITIX.Member2D surfMem = member as DALVITIX.Member2D;

                            // Every curve of every loop of the condition is tested against every
                            // free edge of the host.
                            foreach (CurveLoop c in bc.GetLoops())
                            {
                                CurveLoopIterator ci = c.GetCurveLoopIterator();
                                while (ci.MoveNext())
                                {
                                    Curve cur = ci.Current;
                                    // Each free-edge entry pairs an element number with the index
                                    // of the edge's starting corner.
                                    foreach (Tuple<int, int> item in surfMem.myFreeEdgeElemList)
                                    {
                                        int tempNumber = item.Item1;
                                        MGTElement currentMember = ExptDatabase.cmdElement.getElement(tempNumber);
                                        int[] enodeArr = { currentMember.iN1, currentMember.iN2, currentMember.iN3, currentMember.iN4 };

                                        int freeEdgeStart = item.Item2;
                                        int freeEdgeEnd = item.Item2+1;
                                        // An iN4 of 0 marks a three-node element, so corner
                                        // indices wrap after 2 instead of 3. For a triangle, edge
                                        // 2 runs from corner 2 to index 3, which wraps to 0,
                                        // closing the edge back to iN1.
                                        if(currentMember.iN4==0)
                                        {
                                            if (freeEdgeStart > 2)
                                            {
                                                freeEdgeStart = 0;
                                            }
                                            if (freeEdgeEnd > 2)
                                            {
                                                freeEdgeEnd = 0;
                                            }
                                        }
                                        else
                                        {
                                            if (freeEdgeStart > 3)
                                            {
                                                freeEdgeStart = 0;
                                            }
                                            if (freeEdgeEnd > 3)
                                            {
                                                freeEdgeEnd = 0;
                                            }
                                        }

                                        int startNodeNumber =enodeArr[freeEdgeStart];
                                        int endNodeNumber = enodeArr[freeEdgeEnd];

                                        // Both endpoints are looked up by number with a linear
                                        // search over the node table.
                                        XYZ startPoint=ExptDatabase.cmdNode.getPointByNodeNumber(startNodeNumber);
                                        XYZ endPoint = ExptDatabase.cmdNode.getPointByNodeNumber(endNodeNumber);


                                        double T1 =-1;
                                        double T2 =-1;
                                        // The edge is kept only when both endpoints touch the
                                        // current curve; the curve parameters written to T1 and T2
                                        // are not used.
                                        if (Rvt.Query.Geom.Touch(startPoint, cur, ref T1)  && Rvt.Query.Geom.Touch(endPoint, cur, ref T2))
                                        {
                                            nList.Add(startNodeNumber);
                                            nList.Add(endNodeNumber);
                                        }
                                        
                                    }


                                }
                            }

                            // Adjacent edges share endpoints, so Distinct leaves each node once.
                            nList = nList.Distinct().ToList();
                           

                        }
                        else
                        {
                            foreach(DALVITIX.Member item in DALVITIX.ExCmdRvt2DALVITIX.ListMember)
                            {
                                if (item.AMID == bc.HostElementId.Value)
                                {
                                    // Distinct drops repeated node numbers of the host before they
                                    // are appended.
                                    List<int> nodeList = item.Nodes.Distinct().ToList();
                                     nList.AddRange(nodeList);
                                    break;
                                }
                            }
                        }

                    }
                    else
                    {

                        // Area conditions take every distinct node of the host member.
                        foreach (DALVITIX.Member item in DALVITIX.ExCmdRvt2DALVITIX.ListMember)
                        {
                            if (item.AMID == bc.HostElementId.Value)
                            {
                                List<int> nodeList = item.Nodes.Distinct().ToList(); 
                                nList.AddRange(nodeList);
                                break;
                            }
                        }

                    }

                //spring
                BuiltInParameter xSpringValueId = BuiltInParameter.BOUNDARY_RESTRAINT_X; // Structural Point Spring Dx 
                // Line and area conditions read their own translational spring parameters instead
                // of the point ones.
                if (conditionsType == BCType.Line)
                xSpringValueId = BuiltInParameter.BOUNDARY_LINEAR_RESTRAINT_X;
                 if (conditionsType == BCType.Area)
                xSpringValueId = BuiltInParameter.BOUNDARY_AREA_RESTRAINT_X;

                BuiltInParameter ySpringValueId = BuiltInParameter.BOUNDARY_RESTRAINT_Y; // Structural Point Spring Dy 
                 if (conditionsType == BCType.Line)
                ySpringValueId = BuiltInParameter.BOUNDARY_LINEAR_RESTRAINT_Y;
                 if (conditionsType == BCType.Area)
                ySpringValueId = BuiltInParameter.BOUNDARY_AREA_RESTRAINT_Y;

                BuiltInParameter zSpringValueId = BuiltInParameter.BOUNDARY_RESTRAINT_Z; // Structural Point Spring Dz 
               if (conditionsType == BCType.Line)
                zSpringValueId = BuiltInParameter.BOUNDARY_LINEAR_RESTRAINT_Z;
                 if (conditionsType == BCType.Area)
                zSpringValueId = BuiltInParameter.BOUNDARY_AREA_RESTRAINT_Z;

                // Only line conditions swap the rotational X parameter; area rotations are fixed
                // above and are never read as springs.
                BuiltInParameter xxSpringValueId = BuiltInParameter.BOUNDARY_RESTRAINT_ROT_X; // Structural Point Spring Rx
                 if (conditionsType == BCType.Line)
                xxSpringValueId = BuiltInParameter.BOUNDARY_LINEAR_RESTRAINT_ROT_X;
                BuiltInParameter yySpringValueId = BuiltInParameter.BOUNDARY_RESTRAINT_ROT_Y; // Structural Point Spring Ry
                BuiltInParameter zzSpringValueId = BuiltInParameter.BOUNDARY_RESTRAINT_ROT_Z; // Structural Point Spring Rz
                if (conditionsType == BCType.Line) // 선 경계조건의 회전 스프링은 ROT_X 하나뿐 (y_Rot, z_Rot = x_Rot)
                    yySpringValueId = zzSpringValueId = xxSpringValueId;
                // 선/면 스프링은 길이당/면적당 강성: 절점 스프링 단위비(PointSpringRatio)로 쓰기 전에 길이 단위비로 한 번(선), 두 번(면) 나눈다
                double perLength = conditionsType == BCType.Line ? 1 / DALVITIX.ExCmdRvt2DALVITIX.UnitFactor.LengthRatio
                    : conditionsType == BCType.Area ? 1 / Math.Pow(DALVITIX.ExCmdRvt2DALVITIX.UnitFactor.LengthRatio, 2) : 1;


                // Each direction takes the Revit spring value times perLength when it is a spring,
                // a large constant when fixed, and 0 otherwise; translations and rotations use
                // different constants. For a point condition perLength is 1. With a length ratio
                // of 10, a line value of 50 becomes 5 and an area value of 50 becomes 0.5, before
                // writeCmd applies PointSpringRatio.
                double SDx = x_Trans == BCFixity.Spring ? Rvt.Query.Parameter.Get<double>(bc, xSpringValueId,GroupTypeId.TranslationIn) * perLength : x_Trans==BCFixity.Fixed ? 100000000000000000d : 0d ;
                double SDy = y_Trans == BCFixity.Spring ? Rvt.Query.Parameter.Get<double>(bc, ySpringValueId, GroupTypeId.TranslationIn) * perLength : y_Trans==BCFixity.Fixed ? 100000000000000000d : 0d ;
                double SDz = z_Trans == BCFixity.Spring ? Rvt.Query.Parameter.Get<double>(bc, zSpringValueId, GroupTypeId.TranslationIn) * perLength : z_Trans==BCFixity.Fixed ? 100000000000000000d : 0d ;
                double SRx = x_Rot == BCFixity.Spring ? Rvt.Query.Parameter.Get<double>(bc, xxSpringValueId, GroupTypeId.RotationAbout) * perLength : x_Rot==BCFixity.Fixed ? 1.8786567716129948E+18 : 0d ;
                double SRy = y_Rot == BCFixity.Spring ? Rvt.Query.Parameter.Get<double>(bc, yySpringValueId, GroupTypeId.RotationAbout) * perLength : y_Rot==BCFixity.Fixed ? 1.8786567716129948E+18 : 0d ;
                double SRz = z_Rot == BCFixity.Spring ? Rvt.Query.Parameter.Get<double>(bc, zzSpringValueId, GroupTypeId.RotationAbout) * perLength : z_Rot==BCFixity.Fixed ? 1.8786567716129948E+18 : 0d ;
                // Every resolved node gets the same six values and an empty group name.
                foreach (int item in nList)
                {
                    addSpring(item, SDx, SDy, SDz, SRx, SRy, SRz, "");
                }
                
            }
            catch (Exception ex)
            {
                // 이 경계조건의 스프링을 쓰지 못한 까닭을 내보내기 로그에 남김
                System.Diagnostics.Trace.WriteLine(string.Format("{0:G} *{1} {2}: {3}", DateTime.Now, CommandName, bc.Id.Value, ex));
            }

        }

        /// <summary>
        /// write command
        /// </summary>
        /// <param name="sb"></param>
        public override void writeCmd(ref StringBuilder sb)
        {
			if(m_cmdData.Count == 0) return;
            CultureInfo culture = new CultureInfo("en-US");

            sb.AppendFormat(culture, "*{0}  ; {1}\n", m_cmdName, m_cmdComment);
            sb.Append(m_cmdDesc + "\n");

            IEnumerator numer = m_cmdData.GetEnumerator();
            while (numer.MoveNext())
            {
                // Each row is the node, LINEAR, the six scaled stiffnesses, the group, then five
                // zero fields.
                Spring spr = (Spring)numer.Current;
                convertRevitSpringToDisplayUnit(ref spr);
                sb.AppendFormat(culture, "   {0}, {1}, ", spr.iNo, "LINEAR");
                sb.AppendFormat(culture, "{0}, {1}, {2}, {3}, {4}, {5}, ", spr.SDx, spr.SDy, spr.SDz, spr.SRx, spr.SRy, spr.SRz);
                sb.AppendFormat(culture, "{0}, {1}, {2}, {3}, {4}, {5}\n", spr.group, "0", "0", "0", "0", "0");
            }
            sb.Append("\n");
		}
		#endregion
		#endregion
	} // End of class
} // End of namespace
