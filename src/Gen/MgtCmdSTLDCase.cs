/*
 * Collects the Revit document's load cases and writes them as a static load case table. Cases live
 * in a SortedList keyed by their number, so the table comes out in ascending number order, and a
 * repeated number keeps the first case added.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Globalization;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.DB;

namespace Gen
{
    /// <summary>
    /// Ordered by lcNumber alone; the copy constructor resets the flag to Original rather than
    /// copying it.
    /// </summary>
    internal struct STLDCase : IComparable
    {
		public	Int32		lcNumber;
		public	string		lcName;		// 자중, 수직진동, 온도하중 등...
		public	LoadCaseType	lcType;		// Dead Load, Wind Load, Live Load... etc.... 
		public	string		desc;
        public MemberStatus m_flag;

		public STLDCase(Int32 lcNumber, string lcName, LoadCaseType lcType, string desc)
		{
			this.lcNumber	= lcNumber;
			this.lcName		= lcName;	
			this.lcType		= lcType;
			this.desc		= desc;	
            m_flag = MemberStatus.Original;
		}

        public int CompareTo(object obj)
        {
            STLDCase cs = (STLDCase)obj;
            return lcNumber.CompareTo(cs.lcNumber);
        }

        public MemberStatus Flag { get => m_flag; set => m_flag = value; }

        public STLDCase(STLDCase obj)
        {
            this.lcNumber = obj.lcNumber;
            this.lcName = obj.lcName;
            this.lcType = obj.lcType;
            this.desc = obj.desc;
            m_flag = MemberStatus.Original;
        }
    }

    internal partial class MgtCmdSTLDCase : MgtCmdBase
	{
        protected SortedList m_cmdData;

        public MgtCmdSTLDCase(string cmdName, string cmdComment, string cmdDesc) : base(cmdName, cmdComment, cmdDesc)
        {
            m_cmdData = new SortedList();
        }
        
        /// <summary>
        /// A linear scan with case-sensitive string equality over every stored case.
        /// </summary>
        public bool isLoadCaseName(string sName)
        {
			IEnumerator numer = m_cmdData.GetValueList().GetEnumerator();
			while(numer.MoveNext())
			{
				if(((STLDCase)numer.Current).lcName == sName)
                    return true;
			}
			return false;
		}

		public void addSTLDCase(Int32 lcNumber, string lcName, LoadCaseType lcType, string desc)
		{
            // A number already present makes SortedList.Add throw ArgumentException, which is
            // swallowed, so the earlier case stays and the call has no effect.
            try
            {
                m_cmdData.Add(lcNumber, new STLDCase(lcNumber, lcName, lcType, desc));
            }
            catch (System.ArgumentException)
            {
            }
		}


        #region override functions
        /// <summary>
        /// Hands each LoadCase element of the document to getLoadCase.
        /// </summary>
        public override void Convert()
		{
            FilteredElementCollector collector = new FilteredElementCollector(DALVITIX.ExCmdRvt2DALVITIX.RvtDoc);
            IList<Element> cases = collector.OfClass(typeof(Autodesk.Revit.DB.Structure.LoadCase)).ToElements();
			foreach(Element e in cases)
			{
                LoadCase ld = e as LoadCase;

                if (ld != null)
                {
                    getLoadCase(ld);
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
			CultureInfo culture = new CultureInfo("en-US");
			
			sb.AppendFormat(culture, "*{0}  ; {1}\n", m_cmdName, m_cmdComment);
			sb.Append(m_cmdDesc + "\n");
			
			IDictionaryEnumerator dcEnumr = m_cmdData.GetEnumerator();
			while(dcEnumr.MoveNext())
			{	
				STLDCase value = (STLDCase)dcEnumr.Value;
				// Each row holds the name, the LoadCaseType enum name and the description;
				// lcNumber sets only the row order and is not written.
				sb.AppendFormat(culture, " {0},  {1},  {2}\n", value.lcName, value.lcType.ToString(), value.desc);
			}			
			sb.Append("\n");
		}
		#endregion
	} // End of class
} // End of namespace
