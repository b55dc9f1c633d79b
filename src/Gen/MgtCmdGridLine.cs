/*
 * Gathers straight Revit grid lines into two coordinate lists and writes them out as one grid-line
 * command block. Convert walks every Grid element of the Revit document and skips curved ones with
 * a trace message. It files each straight line by the coordinate its two endpoints share, and
 * traces and drops lines that are neither horizontal nor vertical. writeCmd then prints the grid
 * name and both lists, scaling each coordinate by the length unit ratio, so the lists are only
 * filled if Convert runs before writeCmd.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Text;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB.Mechanical;
using DALVITIX;

namespace Gen
{
    /// <summary>
    /// MgtCmdGridLine는 NORBEVIA/GEN 프로그램에 그리드를 생성하기 위한 명령어에 대한 정보를 갖는 class이다.
    /// </summary>
    class MgtCmdGridLine : MgtCmdBase
    {
        /// <summary>
        /// X positions of grid lines whose two endpoints share X, added through addGridLineY;
        /// values stay as read from the Revit curve until writeCmd scales them.
        /// </summary>
        protected ArrayList m_arX;
        /// <summary>
        /// Y positions of grid lines whose endpoints share Y, added through addGridLineX.
        /// </summary>
        protected ArrayList m_arY;
        protected string	m_sName;
        public string	GridName {
            get{ return m_sName; }
            set{ m_sName = value; }
        }


        /// <summary>
        /// 생성자
        /// </summary>
        /// <param name="cmdName"></param>
        /// <param name="cmdComment"></param>
        /// <param name="cmdDesc"></param>
        public MgtCmdGridLine(string cmdName, string cmdComment, string cmdDesc)
            : base(cmdName,cmdComment,cmdDesc)
        {
            // Written as Name= unless GridName is set before writeCmd.
            m_sName = "default";
            m_arX = new ArrayList();
            m_arY = new ArrayList();
        }

        /// <summary>
        /// X좌표 리스트에 요소를 추가
        /// </summary>
        /// <param name="dx"></param>
        public void addGridLineY(double dx)
        {
            // No duplicate check: two grids at the same position give two entries, kept in
            // collector order.
            m_arX.Add(dx);
        }

        /// <summary>
        /// Y좌표 리스트에 요소를 추가
        /// </summary>
        /// <param name="dy"></param>
        public void addGridLineX(double dy)
        {
            m_arY.Add(dy);
        }

        /// <summary>
        /// 리비트 모델에서 그리드 데이터를 추출하여 명령어 생성
        /// 현재 프로젝트에 정의된 그리드 요소를 검색하여 MgtCmdGridLine에 추가
        /// </summary>
        public override void Convert()
        {

            FilteredElementCollector collector = new FilteredElementCollector(ExCmdRvt2DALVITIX.RvtDoc);

            foreach (Element e in collector.OfClass(typeof(Grid)).ToElements())
            {
                Grid grid = e as Grid;
                if (null == grid)
                {
                    continue;
                }

                this.getGridLine(grid);

            }
        }

        /// <summary>
        /// 그리드 요소에 대한 정보 검색
        /// </summary>
        /// <param name="gl"></param>
        private void getGridLine(Grid gl)
        {
            // curved gridline
            if (gl.IsCurved)
            {
                // Curved grids are traced with their element id and added to neither list.
                System.Diagnostics.Trace.WriteLine(string.Format(RevitMgtText.GridLineIsCurved,
                    gl.Id.Value.ToString()));
                return;
            }
            // line gridline
            if (Utils.doubleEqual(gl.Curve.GetEndPoint(0).Y, gl.Curve.GetEndPoint(1).Y))
            {
                // Endpoints with equal Y, within Utils.doubleEqual's tolerance, make a horizontal
                // line whose Y goes to m_arY; a line with both coordinates equal is caught here
                // first.
                this.addGridLineX(gl.Curve.GetEndPoint(0).Y);
            }
            else if (Utils.doubleEqual(gl.Curve.GetEndPoint(0).X, gl.Curve.GetEndPoint(1).X))
            {
                this.addGridLineY(gl.Curve.GetEndPoint(0).X);
            }
            else
            {
                // missing gridline
                System.Diagnostics.Trace.WriteLine(string.Format(RevitMgtText.GridLineNotRegular,
                    gl.Id.Value.ToString()));
            }
        }


        /// <summary>
        /// 리비트에서 추출한 모델 데이터로 NORBEVIA/GEN 입력명령어 생성
        /// </summary>
        /// <param name="sb"></param>
        public override void writeCmd(ref StringBuilder sb)
        {
            // No block at all when no straight grid was found; if only one list is filled, the
            // other still gets its header line.
            if (m_arX.Count == 0 && m_arY.Count == 0)
            {
                return;
            }


            sb.AppendFormat(new CultureInfo("en-US"), "*{0}  ; {1}\n", m_cmdName, m_cmdComment);
            sb.Append(m_cmdDesc + "\n");

            sb.AppendFormat(new CultureInfo("en-US"), "   Name={0}\n", this.GridName);

            sb.Append("  X=\n");

            // bFirst puts ",\n" between entries but not after the last, so scaled values 0 and 6
            // give "0,\n6" followed by a newline.
            bool bFirst = true;
            foreach (double dx in m_arX)
            {
                if (bFirst)
                {
                    bFirst = false;
                }
                else
                {
                    sb.Append(",\n");
                }

                // Each coordinate is scaled only at write time, e.g. 20 with a length ratio of
                // 0.3048 is written as 6.096.
                sb.AppendFormat(new CultureInfo("en-US"), "{0}",
                    dx * ExCmdRvt2DALVITIX.UnitFactor.LengthRatio
                    );
            }
            sb.Append("\n");


            sb.Append("  Y=\n");
            bFirst = true;
            foreach (double dy in m_arY)
            {
                if (bFirst)
                {
                    bFirst = false;
                }
                else
                {
                    sb.Append(",\n");
                }

                sb.AppendFormat(new CultureInfo("en-US"), "{0}",
                    dy * ExCmdRvt2DALVITIX.UnitFactor.LengthRatio
                    );
            }
            sb.Append("\n");

            // The blank line separates this block from the next command.
            sb.Append("\n");
        }
    }
}
