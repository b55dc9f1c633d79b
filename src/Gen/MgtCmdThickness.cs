/*
 * Keeps the distinct plate thicknesses in a SortedList keyed by Thickness and writes them as a
 * numbered thickness table. Keys compare by type, inner and outer thickness, and offset within a
 * fine tolerance, so adding a thickness that is equal on those fields is refused. Numbers are
 * assigned in insertion order from 1, and the table is written in that order.
 */
using System;
using System.Text;
using System.Globalization;
using System.Collections;
using System.Collections.Generic;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.DB;


namespace Gen
{
    internal class Thickness : IComparable
    {
        private const double PRECISION = 0.0000000001;

        public Int32 iTHK;
        public string sType;		// "VALUE"
        public double dTHIK_IN;
        public double dTHIK_OUT;
        public bool bSAME;
        public bool bOffs;
        public Int32 iOffsType;
        public double dOffs;

        public ThicknessType type;

        public Thickness()
		{
            this.iTHK = 0;
            this.sType = "VALUE";
            this.bSAME = true;
            this.dTHIK_IN = 0.0;
            this.dTHIK_OUT = 0.0;
            this.bOffs = false;
            this.iOffsType = 0;
            this.dOffs = 0;
            this.type = ThicknessType.None;
		}

        /// <summary>
        /// bOffs, iOffsType and dOffs keep their field defaults, false and 0.
        /// </summary>
        public Thickness(Int32 iTHK, string sType, bool bSAME, double dTHIK_IN, double dTHIK_OUT)
		{
            this.iTHK = iTHK;
            this.sType = sType;
            this.bSAME = bSAME;
            this.dTHIK_IN = dTHIK_IN;
            this.dTHIK_OUT = dTHIK_OUT;
            this.type = ThicknessType.None;
        }
        
        /// <summary>
        /// Compares type, then dTHIK_IN, dTHIK_OUT and dOffs, each within 1e-10. iTHK, sType,
        /// bSAME, bOffs and iOffsType are ignored, so thicknesses differing only in those match. A
        /// key's compared fields must not change once it is in the list, or lookups break.
        /// </summary>
        public Int32 CompareTo(object obj)
        {
            Thickness thk = (Thickness)obj;

            if (this.type > thk.type)
                return 1;
            if (this.type < thk.type)
                return -1;


            if (this.dTHIK_IN - thk.dTHIK_IN > PRECISION)
                return 1;
            if (this.dTHIK_IN - thk.dTHIK_IN < -PRECISION)
                return -1;

            if (this.dTHIK_OUT - thk.dTHIK_OUT > PRECISION)
                return 1;
            if (this.dTHIK_OUT - thk.dTHIK_OUT < -PRECISION)
                return -1;


            if (this.dOffs - thk.dOffs > PRECISION)
                return 1;
            if (this.dOffs - thk.dOffs < -PRECISION)
                return -1;

            return 0;
        }
    }

    internal class MgtCmdThickness : MgtCmdBase
	{
        protected SortedList m_cmdData;

        public MgtCmdThickness(string cmdName, string cmdComment, string cmdDesc) : base(cmdName, cmdComment, cmdDesc)
        {
            m_cmdData = new SortedList();
		}

		/// <summary>
		/// Returns the new number, or -1 when an equal thickness already exists; getThickness finds
		/// the existing number.
		/// </summary>
		public Int32 addThickness(Thickness nt)
		{
			// Count grows only on success, so numbers run 1, 2, 3 without gaps.
			Int32 iTHK = m_cmdData.Count+1;
            nt.iTHK = iTHK;
            if(m_cmdData.IndexOfKey(nt) >= 0)
            {
                return -1;
            }
			m_cmdData.Add(nt, iTHK);
            return iTHK;
		}

        public Int32 addThickness(string sType, bool bSAME, double dTHIK_IN, double dTHIK_OUT)
        {
            Int32 iTHK = m_cmdData.Count + 1;
            Thickness thk = new Thickness(iTHK, sType, bSAME, dTHIK_IN, dTHIK_OUT);
            if (m_cmdData.IndexOfKey(thk) >= 0)
            {
                return -1;
            }
            m_cmdData.Add(thk, iTHK);
            return iTHK;
        }

        public Int32 getThickness(Thickness thk)
        {
            object iTHK = m_cmdData[thk];
            if (iTHK != null)
                return (Int32)iTHK;
            else return -1;
        }

        /// <summary>
        /// The probe has type None and offset 0, so it matches only stored thicknesses with those
        /// values.
        /// </summary>
        public Int32 getThicknessNumber(double dTHIK_IN, double dTHIK_OUT)
        {
            Thickness thk = new Thickness(0, "VALUE", true, dTHIK_IN, dTHIK_OUT);
            object iTHK = m_cmdData[thk];
            if (iTHK != null)
                return (Int32)iTHK;
            else return -1;
        }


        #region override functions
        /// <summary>
        /// Thicknesses arrive only through addThickness; nothing is collected here.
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
			if(m_cmdData.Count == 0) return;

			CultureInfo culture = new CultureInfo("en-US");

			sb.AppendFormat(culture, "*{0}  ; {1}\n", m_cmdName, m_cmdComment);
			sb.Append(m_cmdDesc + "\n");
			
			IDictionaryEnumerator dcEnumr = m_cmdData.GetEnumerator();
			// Inverting the list keys it by number, so rows come out in number order.
			SortedList thkSL = new SortedList();
			while(dcEnumr.MoveNext())
			{
				thkSL.Add(dcEnumr.Value, dcEnumr.Key);
			}
			
			IList items = thkSL.GetValueList();	
			for(int i=0; i<items.Count; i++)
			{
				Thickness thk = (Thickness)items[i];

                // A row with both thicknesses zero is still written, prefixed with ';;;', the
                // character the header line uses before its comment text.
                if (thk.dTHIK_IN == 0 && thk.dTHIK_OUT == 0)
                {
                    sb.Append(";;;");
                }

                // Thicknesses and offset are scaled by the export length ratio; the offset type is
                // written as stored.
                sb.AppendFormat(culture, "   {0}, {1}, {2}, {3}, {4}, {5}, {6}, {7}\n",
                    thk.iTHK, thk.sType, thk.bSAME ? "YES" : "NO", thk.dTHIK_IN * DALVITIX.ExCmdRvt2DALVITIX.UnitFactor.LengthRatio,
                            thk.dTHIK_OUT * DALVITIX.ExCmdRvt2DALVITIX.UnitFactor.LengthRatio,
                             thk.bOffs ? "YES" : "NO", thk.iOffsType,
                             thk.dOffs * DALVITIX.ExCmdRvt2DALVITIX.UnitFactor.LengthRatio);
            }
			sb.Append("\n");
		}
        #endregion
	} // End of class
}// end of namespace
