/*
 * Collects the Revit document's levels as stories and writes them as a story table sorted by
 * elevation. Convert stores each level's name and elevation with the floor diaphragm flag off and
 * records a level mapping through Utils. writeCmd sorts a copy, so the stored order stays as
 * collected.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using DALVITIX;
using Autodesk.Revit.DB;

namespace Gen
{
    internal struct Story
    {
		public	string	sName;
		public	double	level;
		public  bool	bFLDIAP;
        public MemberStatus m_flag;

		/// <summary>
		/// The copy constructor resets the flag to Original instead of copying it.
		/// </summary>
		public Story(string sName, double level, bool bFLDIAP)
		{
			this.sName		= sName;
			this.level		= level;
			this.bFLDIAP	= bFLDIAP;
            m_flag = MemberStatus.Original;
		}
        public MemberStatus Flag { get => m_flag; set => m_flag = value; }

        public Story(Story lvl)
        {
            this.sName = lvl.sName;
            this.level = lvl.level;
            this.bFLDIAP = lvl.bFLDIAP;
            m_flag = MemberStatus.Original;
        }
        /// <summary>
        /// Stories with the same name compare equal whatever their levels; otherwise they order by
        /// level.
        /// </summary>
        public int CompareTo(object obj)
        {
            Story lvl = (Story)obj;

            if (this.sName == lvl.sName)
                return 0;

            if (this.level > lvl.level)
                return 1;
            if (this.level < lvl.level)
                return -1;
            else
                return 0;
        }
    }

    internal class MgtCmdStory : MgtCmdBase
	{
        /// <summary>
        /// Story records in the order Convert added them.
        /// </summary>
        protected ArrayList m_cmdData;

        public MgtCmdStory(string cmdName, string cmdComment, string cmdDesc) : base(cmdName, cmdComment, cmdDesc)
        {
            m_cmdData = new ArrayList();
        }

		public void addStory(string sName, double level, bool bFLDIAP)
		{
			m_cmdData.Add(new Story(sName, level, bFLDIAP));
        }

        #region override functions
        public override void Convert()
		{
            FilteredElementCollector collector = new FilteredElementCollector(DALVITIX.ExCmdRvt2DALVITIX.RvtDoc);
            IList<Element> levels = collector.OfClass(typeof(Autodesk.Revit.DB.Level)).ToElements();
            foreach (Element e in levels)
            {
                Autodesk.Revit.DB.Level lvl = e as Autodesk.Revit.DB.Level;

                if (lvl != null)
                {
                    addStory(lvl.Name, lvl.Elevation, false);
                    // The cast truncates the elevation, so a level at 3.9 is mapped as 3 and one
                    // at -0.5 as 0.
                    Utils.AddMappingRvtGen(lvl.Id, (int)lvl.Elevation, "level");

                }
            }          
        }

        /// <summary>
        /// write command
        /// </summary>
        /// <param name="sb"></param>
		public override void writeCmd(ref StringBuilder sb)
		{
			if(m_cmdData.Count == 0) return;
			System.Globalization.CultureInfo culture = new System.Globalization.CultureInfo("en-US");

			sb.AppendFormat(culture, "*{0}  ; {1}\n", m_cmdName, m_cmdComment);
			sb.Append(m_cmdDesc + "\n");

			List<Story> stories = new List<Story>();
			foreach (Story st in m_cmdData)
				stories.Add(st);
			// List.Sort is unstable, so stories with equal levels come out in no guaranteed order.
			// Names are stripped of reserved characters and elevations scaled by the length ratio
			// as rows are written.
			stories.Sort((a, b) => a.level.CompareTo(b.level));

			// NAME, LEVEL, bFLDIAP (read back by MgtCompareStory)
			foreach (Story st in stories)
				sb.AppendFormat(culture, " {0}, {1}, {2}\n", Utils.RemoveMgtReservedChars(st.sName), st.level * ExCmdRvt2DALVITIX.UnitFactor.LengthRatio, st.bFLDIAP ? "YES" : "NO");
			sb.Append("\n");
		}
		private List<MGTNode> GetNodeList(Dictionary<double, List<MGTNode>> _allNodeDic, double level)
		{
			List<MGTNode> nodelist = new List<MGTNode>();
			foreach (double height in _allNodeDic.Keys)
			{
				if (Math.Abs(height - level) < 1)
				{
					nodelist = _allNodeDic[height];
					break;
				}
			}

			return nodelist;

		}
		#endregion
	} // End of class
} // End of namespace
