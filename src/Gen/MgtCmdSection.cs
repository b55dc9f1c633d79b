/*
 * Stores cross-section definitions and writes them as a section block. Section holds one section's
 * name, offset and placement settings, an optional database reference and up to ten dimensions. It
 * orders itself by name, dimensions and placement, so a sorted list can detect equal sections.
 * MgtCmdSection keeps a SortedList with Section keys and section numbers as values. The add
 * methods number a new section Count+1 and return -1 for an equal one, and the lookups search with
 * a probe Section. writeCmd reorders entries by number and prints a database line or a
 * user-dimension line for each.
 */
using System;
using System.Data.Odbc;
using System.Collections;
using System.Text;
using System.Windows.Forms;
using System.Globalization;
using DALVITIX;
using System.Drawing;


namespace Gen
{
    /// <summary>
    /// 각 데이터 포맷에 관한 정보
    /// </summary>
    internal class Section : IComparable
    {
        #region member variables

        /// <summary>
        /// Num is the length of Shapes, Params and Images, which line up by index: Shapes[i] is a
        /// shape code, Params[i] its parameter names and Images[i] its picture.
        /// </summary>
        internal static readonly int Num = 9;
        internal static readonly string[] Shapes =
        { 
            "L",
            "C",
            "H",
            "T",
            "B",
            "P",
            "2L",
            "SB",
            "SR",
		};
        internal static readonly string[][] Params =
        {
			new string[] { "H", "B", "tw", "tf", "Ignore" },
			new string[] { "H", "B1", "tw", "tf1", "B2", "tf2", "Ignore" },
			new string[] { "H", "B1", "tw", "tf1", "B2", "tf2", "r1", "r2", "Ignore" },
			new string[] { "H", "B", "tw", "tf", "Ignore" },
			new string[] { "H", "B", "tw", "tf1", "C", "tf2", "Ignore" },
			new string[] { "D", "tw", "Ignore" },
			new string[] { "H", "B", "tw", "tf", "C", "Ignore" },
			new string[] { "H", "B", "Ignore" },
			new string[] { "D", "Ignore" },
        };

        /// <summary>
        /// Each bitmap is built from an embedded resource when Section's static fields are
        /// initialized.
        /// </summary>
        internal static readonly Image[] Images =
        {
			new Bitmap(ResourcesSection.Sec01),
			new Bitmap(ResourcesSection.Sec02),
			new Bitmap(ResourcesSection.Sec03),
			new Bitmap(ResourcesSection.Sec04),
			new Bitmap(ResourcesSection.Sec05),
			new Bitmap(ResourcesSection.Sec06),
			new Bitmap(ResourcesSection.Sec07),
			new Bitmap(ResourcesSection.Sec08),
			new Bitmap(ResourcesSection.Sec09),
        };

        public int iSEC;
        public SectionType type;
        public string sName;
        public string offset;
        public int iCent;
        public int iRef;
        public int iHorz;
        public double hUser;
        public int iVert;
        public double vUser;
        public bool bSD;
        public bool bWE;
        public string shape;
        public string DB;
        public string name;

        /// <summary>
        /// D1 to D10 hold dimension values. The five-dimension constructor fills D1 to D5 and
        /// leaves the rest at 0.
        /// </summary>
        public double D1;
        public double D2;
        public double D3;
        public double D4;
        public double D5;
        public double D6;
        public double D7;
        public double D8;
        public double D9;
        public double D10;

        /// <summary>
        /// Tolerance CompareTo uses for D1 to D10: dimensions that differ by 1e-10 or less count as
        /// equal.
        /// </summary>
        private const double PRECISION = 1e-10d;
        /// <summary>
        /// Every constructor, including the copy constructor, sets this to Original instead of
        /// copying it.
        /// </summary>
        public MemberStatus m_flag;

        #endregion

        /// <summary>
        /// Shape에 따른 int 값 반환
        /// </summary>
        /// <param name="s">Shape 이름</param>
        /// <returns>int</returns>
        internal static int GetSectionIndex(string s)
        {
            // Linear search of Shapes that returns the index to use with Params and Images, or -1
            // for an unknown code. For example, "2L" gives 6 and "X" gives -1.
            for (int i = 0; i < Section.Num; ++i)
                if (s == Section.Shapes[i])
                    return i;

            return -1;
        }

        #region constructors & destructor

        /// <summary>
        /// Defaults give a DBUSER section with empty strings and zero dimensions. bSD starts true.
        /// </summary>
        public Section()
        {
            iSEC = 0;
            type = SectionType.DBUSER;
            sName = "";
            offset = "";
            iCent = 0;
            iRef = 0;
            iHorz = 0;
            hUser = 0;
            iVert = 0;
            vUser = 0;
            bSD = true;
            shape = "";
            DB = "";
            name = "";
            D1 = D2 = D3 = D4 = D5 = D6 = D7 = D8 = D9 = D10 = 0;
            m_flag = MemberStatus.Original;
        }

        /// <summary>
        /// Dimensions stay 0, so two such sections with the same sName, offset and placement
        /// compare equal whatever their DB or name.
        /// </summary>
        public Section(int iSEC, SectionType type, string sName, string offset,
            bool bSD, string shape, string DB, string name)
        {
            this.iSEC = iSEC;
            this.type = type;
            this.sName = sName;
            this.offset = offset;
            this.bSD = bSD;
            this.shape = shape;
            this.DB = DB;
            this.name = name;

            iCent = 0;
            iRef = 0;
            iHorz = 0;
            hUser = 0;
            iVert = 0;
            vUser = 0;
            D1 = D2 = D3 = D4 = D5 = D6 = D7 = D8 = D9 = D10 = 0;
            m_flag = MemberStatus.Original;
        }

        public Section(int iSEC, SectionType type, string sName, string offset,
            bool bSD, string shape, double D1, double D2, double D3, double D4, double D5)
        {
            this.iSEC = iSEC;
            this.type = type;
            this.sName = sName;
            this.offset = offset;
            this.bSD = bSD;
            this.shape = shape;
            this.DB = "";
            this.name = "";

            iCent = 0;
            iRef = 0;
            iHorz = 0;
            hUser = 0;
            iVert = 0;
            vUser = 0;
            this.D1 = D1;
            this.D2 = D2;
            this.D3 = D3;
            this.D4 = D4;
            this.D5 = D5;
            D6 = D7 = D8 = D9 = D10 = 0;
            m_flag = MemberStatus.Original;
        }

        /// <summary>
        /// Copies every field except m_flag, which starts as Original.
        /// </summary>
        public Section(Section objSec)
        {
            iSEC = objSec.iSEC;
            type = objSec.type;
            sName = objSec.sName;
            offset = objSec.offset;
            bSD = objSec.bSD;
            bWE = objSec.bWE;
            shape = objSec.shape;
            DB = objSec.DB;
            name = objSec.name;

            iCent = objSec.iCent;
            iRef = objSec.iRef;
            iHorz = objSec.iHorz;
            hUser = objSec.hUser;
            iVert = objSec.iVert;
            vUser = objSec.vUser;
            D1 = objSec.D1;
            D2 = objSec.D2;
            D3 = objSec.D3;
            D4 = objSec.D4;
            D5 = objSec.D5;
            D6 = objSec.D6;
            D7 = objSec.D7;
            D8 = objSec.D8;
            D9 = objSec.D9;
            D10 = objSec.D10;
            m_flag = MemberStatus.Original;
        }

        #endregion

        /// <summary>
        /// Returns a new array on each call, so changing the array does not change the section.
        /// </summary>
        public double[] GetDimensionArray()
        {
            double[] dd;
            dd = new double[] { D1, D2, D3, D4, D5, D6, D7, D8, D9, D10 };
            return dd;
        }

        #region IComparable Interface Methods

        /// <summary>
        /// Compares sName with string CompareTo, then D1 to D10 within PRECISION, then offset, then
        /// iCent, iRef, iHorz, hUser, iVert and vUser exactly. type, shape, bSD, bWE, DB and name
        /// are not compared, so sections that differ only in those are equal keys in
        /// MgtCmdSection's list. Example: with the same sName, D1 values of 1.0 and 1.00000000001
        /// tie, so the comparison moves on to D2. obj must be a Section, or the cast throws.
        /// </summary>
        public int CompareTo(object obj)
        {
            Section dd = (Section)obj;

            // compare sName
            if (sName.CompareTo(dd.sName) > 0)
                return 1;
            else if (sName.CompareTo(dd.sName) < 0)
                return -1;
            // compare D1 - D10
            else if (D1 - dd.D1 > PRECISION)
                return 1;
            else if (D1 - dd.D1 < -PRECISION)
                return -1;
            else if (D2 - dd.D2 > PRECISION)
                return 1;
            else if (D2 - dd.D2 < -PRECISION)
                return -1;
            else if (D3 - dd.D3 > PRECISION)
                return 1;
            else if (D3 - dd.D3 < -PRECISION)
                return -1;
            else if (D4 - dd.D4 > PRECISION)
                return 1;
            else if (D4 - dd.D4 < -PRECISION)
                return -1;
            else if (D5 - dd.D5 > PRECISION)
                return 1;
            else if (D5 - dd.D5 < -PRECISION)
                return -1;
            else if (D6 - dd.D6 > PRECISION)
                return 1;
            else if (D6 - dd.D6 < -PRECISION)
                return -1;
            else if (D7 - dd.D7 > PRECISION)
                return 1;
            else if (D7 - dd.D7 < -PRECISION)
                return -1;
            else if (D8 - dd.D8 > PRECISION)
                return 1;
            else if (D8 - dd.D8 < -PRECISION)
                return -1;
            else if (D9 - dd.D9 > PRECISION)
                return 1;
            else if (D9 - dd.D9 < -PRECISION)
                return -1;
            else if (D10 - dd.D10 > PRECISION)
                return 1;
            else if (D10 - dd.D10 < -PRECISION)
                return -1;
            // Reached only when sName and all ten dimensions tie.
            if (offset.CompareTo(dd.offset) > 0)
                return 1;
            else if (offset.CompareTo(dd.offset) < 0)
                return -1;
            else if (iCent > dd.iCent)
                return 1;
            else if (iCent < dd.iCent)
                return -1;
            else if (iRef > dd.iRef)
                return 1;
            else if (iRef < dd.iRef)
                return -1;
            else if (iHorz > dd.iHorz)
                return 1;
            else if (iHorz < dd.iHorz)
                return -1;
            else if (hUser > dd.hUser)
                return 1;
            else if (hUser < dd.hUser)
                return -1;
            else if (iVert > dd.iVert)
                return 1;
            else if (iVert < dd.iVert)
                return -1;
            else if (vUser > dd.vUser)
                return 1;
            else if (vUser < dd.vUser)
                return -1;
            else
                return 0;
        }
        #endregion

        public MemberStatus Flag
        {
            set { m_flag = value; }
            get { return m_flag; }
        }
    }

    /// <summary>
    /// command SECT : 일반 구조물 단면특성치를 입력하거나 수정
    /// </summary>
    internal class MgtCmdSection : MgtCmdBase
    {
        #region member variables

        /// <summary>
        /// Keys are Section objects ordered by Section.CompareTo, and values are the boxed section
        /// numbers.
        /// </summary>
        protected SortedList m_cmdData;

        #endregion

        public MgtCmdSection(string cmdName, string cmdComment, string cmdDesc)
            : base(cmdName, cmdComment, cmdDesc)
        {
            m_cmdData = new SortedList();
        }

        /// <summary>
        /// The new number is Count+1, and s.iSEC is overwritten before Add, even when Add rejects
        /// it. SortedList.Add throws ArgumentException when an equal key exists, which becomes -1.
        /// Example: with three stored sections, an equal fourth gets -1 and Count stays 3, so the
        /// next distinct section is numbered 4.
        /// </summary>
        public int addSection(Section s)
        {
            int iSec = m_cmdData.Count + 1;
            s.iSEC = iSec;
            try
            {
                m_cmdData.Add(s, iSec);

                return iSec;
            }
            catch (ArgumentException)
            {
                return -1;
            }
        }

        /// <summary>
        /// data by user
        /// </summary>
        public int addSection(SectionType type, string sName, string offset,
            bool bSD, string shape, string DB, string name)
        {
            // Follows the same numbering and duplicate rule as addSection(Section). The new
            // section's dimensions are all 0.
            int iSec = m_cmdData.Count + 1;
            try
            {
                m_cmdData.Add(new Section(iSec, type, sName, offset,
                    bSD, shape, DB, name), iSec);
                return iSec;
            }
            catch (ArgumentException)
            {
                return -1;
            }
        }

        /// <summary>
        /// data by user
        /// </summary>

        public int addSection(SectionType type, string sName, string offset,
            bool bSD, string shape, double D1, double D2, double D3, double D4, double D5)
        {
            // D1 to D5 come from the arguments. A section equal in name, dimensions and placement
            // to a stored one yields -1.
            int iSec = m_cmdData.Count + 1;
            try
            {
                m_cmdData.Add(new Section(iSec, type, sName, offset,
                    bSD, shape, D1, D2, D3, D4, D5), iSec);

                return iSec;
            }
            catch (ArgumentException)
            {
                return -1;
            }
        }

        /// <summary>
        /// data by user
        /// </summary>
        public int getSection(Section s)
        {
            // The SortedList indexer returns null for a missing key instead of throwing, and that
            // becomes -1. A match is any stored section that CompareTo rates equal, not
            // necessarily the same object.
            object o = m_cmdData[s];
            if (o == null) return -1;

            return (int)o;
        }

        public int getSectionNumber(string sName,
            double D1, double D2, double D3, double D4, double D5)
        {
            // The probe has an empty offset and zero placement values, so it finds only sections
            // stored with those same values.
            object o = m_cmdData[new Section(0, SectionType.DBUSER, sName, "", false, "", D1, D2, D3, D4, D5)];
            if (o == null) return -1;
            return (int)o;
        }

        public int getSectionNumber(string sName, string genCode)
        {
            // The probe has all dimensions at 0 and an empty offset. Because CompareTo ignores DB
            // and name, genCode does not affect which section matches.
            object o = m_cmdData[new Section(0, SectionType.DBUSER, sName, "", false, "", genCode, sName)];
            if (o == null) return -1;
            return (int)o;
        }

        public string getSectionShape(int iSect)
        {
            // IndexOfValue scans the values one by one. An unknown number yields "SB".
            int i = m_cmdData.IndexOfValue(iSect);
            if (i == -1)
                return "SB";
            else
            {
                Section sec = (Section)m_cmdData.GetKey(i);
                return sec.shape;
            }
        }

        /// <summary>
        /// Revit to Norbevia
        /// </summary>
        public override void Convert()
        {
        }

        /// <summary>
        /// MGT 파일에 SECT 커맨드에 해당하는 텍스트 입력
        /// </summary>
        /// <param name="sb">StringBuilder 객체의 Ref</param>
        public override void writeCmd(ref StringBuilder sb)
        {
            if (m_cmdData.Count == 0)
                return;

            // The en-US culture keeps a period as the decimal separator in the dimension and
            // offset values, whatever the machine locale.
            CultureInfo ci = new CultureInfo("en-US");

            sb.AppendFormat(ci, "*{0}  ; {1}\n", m_cmdName, m_cmdComment);
            sb.Append(m_cmdDesc + "\n");

            // m_cmdData iterates in CompareTo order, so the entries are copied into a list keyed
            // by number to make the output follow numbering. Example: section 1 "W2" and section 2
            // "A1" come out of m_cmdData as A1, W2 but are written as 1, 2.
            IDictionaryEnumerator idEnum = m_cmdData.GetEnumerator();
            SortedList fromValues2SortedKeys = new SortedList();
            string strTempName = string.Empty;

            while (idEnum.MoveNext())
                fromValues2SortedKeys.Add(idEnum.Value, idEnum.Key);

            IList ilist = fromValues2SortedKeys.GetValueList();
            for (int index = 0; index < ilist.Count; index++)
            {
                Section objSection = (Section)ilist[index];

                strTempName = objSection.name;
                // Names longer than 27 characters are cut to their first 26, and a name of exactly
                // 27 is kept.
                if (objSection.name.Length > 27)
                    strTempName = objSection.name.Substring(0, 26);

                // A non-empty DB selects the database-reference form, where shape, the literal 1,
                // DB and name follow the common fields. An empty shape puts ';' directly before
                // the number.
                if (objSection.DB != "")
                {
                    sb.AppendFormat(ci, " {0}{1},  {2},  {3}, {4}, {5}, {6}, {7}, {8}, {9}, {10}, {11}, {12}, {13},  1, {14}, {15}\n",
                        objSection.shape == "" ? ";" : "",
                        objSection.iSEC,
                        objSection.type,
                        strTempName,
                        objSection.offset,
                        objSection.iCent,
                        objSection.iRef,
                        objSection.iHorz,
                        objSection.hUser,
                        objSection.iVert,
                        objSection.vUser,
                        objSection.bSD ? "YES" : "NO",
                        objSection.bWE ? "YES" : "NO",
                        objSection.shape,
                        objSection.DB,
                        strTempName);
                }
                else
                {
                    // User form: the name is USER_ plus sName, cut the same way. After shape come
                    // the literal 2 and D1 to D10.
                    strTempName = "USER_" + objSection.sName;
                    if (strTempName.Length > 27)
                        strTempName = strTempName.Substring(0, 26);

                    sb.AppendFormat(ci, " {0},  {1},  {2},  {3}, {4}, {5}, {6}, {7}, {8}, {9}, {10}, {11}, {12}, 2, {13}, {14}, {15}, {16}, {17}, {18}, {19}, {20}, {21}, {22}\n",
                        objSection.iSEC,
                        objSection.type,
                        strTempName,
                        objSection.offset,
                        objSection.iCent,
                        objSection.iRef,
                        objSection.iHorz,
                        objSection.hUser,
                        objSection.iVert,
                        objSection.vUser,
                        objSection.bSD ? "YES" : "NO",
                        objSection.bWE ? "YES" : "NO",
                        objSection.shape,
                        objSection.D1,
                        objSection.D2,
                        objSection.D3,
                        objSection.D4,
                        objSection.D5,
                        objSection.D6,
                        objSection.D7,
                        objSection.D8,
                        objSection.D9,
                        objSection.D10);
                }
            } // for

            sb.Append("\n");
        }
    }
}
