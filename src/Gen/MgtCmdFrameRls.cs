/*
 * Reads beam, brace and column end releases from Revit elements and writes them as a frame-release
 * command. Convert walks the shared member list. For each curve member it reads the start and end
 * release parameters through getFrameReleaseValue into a FrameRls record, which holds a
 * six-character flag and six component values per end. Records with at least one released
 * component are queued in order, and writeCmd prints each as two lines. Component order throughout
 * is Fx, Fy, Fz, Mx, My, Mz, matching flag positions 0 to 5.
 */
using System;
using System.Collections;
using System.Text;
using System.Globalization;
using Autodesk.Revit.DB;
using DALVITIX;
using REX.Geometry.Mathematics;

namespace Gen
{
    /// <summary>
    /// Release data for one analysis element. flag_i and flag_j hold one '0' or '1' per component.
    /// The matching doubles hold the integer value read for that component at the i-end or j-end.
    /// </summary>
    struct FrameRls
    {
        public int iEl;
        /// <summary>
        /// Written as YES or NO. Every record built in this file leaves it false, so Convert's
        /// output always shows NO.
        /// </summary>
        public bool bValue;
        public string flag_i;
        public double Fxi;
        public double Fyi;
        public double Fzi;
        public double Mxi;
        public double Myi;
        public double Mzi;
        public string flag_j;
        public double Fxj;
        public double Fyj;
        public double Fzj;
        public double Mxj;
        public double Myj;
        public double Mzj;
        /// <summary>
        /// Written as the last field of the second output line. Records built by Convert carry an
        /// empty string here.
        /// </summary>
        public string group;

        /// <summary>
        /// Fully fixed record: both flags are "000000", all values are zero, and iEl stays -1 until
        /// the caller assigns the element number.
        /// </summary>
        public FrameRls(string group)
        {
            this.iEl = -1;
            this.bValue = false;
            this.flag_i = "000000";
            this.Fxi = 0;
            this.Fyi = 0;
            this.Fzi = 0;
            this.Mxi = 0;
            this.Myi = 0;
            this.Mzi = 0;
            this.flag_j = "000000";
            this.Fxj = 0;
            this.Fyj = 0;
            this.Fzj = 0;
            this.Mxj = 0;
            this.Myj = 0;
            this.Mzj = 0;

            this.group = group;
        }

        /// <summary>
        /// Copies every field as given. Nothing checks that the flags have six characters or agree
        /// with the numeric values.
        /// </summary>
        public FrameRls(int iEl, bool bValue, string flag_i, double Fxi, double Fyi, double Fzi, double Mxi, double Myi, double Mzi,
                                             string flag_j, double Fxj, double Fyj, double Fzj, double Mxj, double Myj, double Mzj, string group)
        {
            this.iEl = iEl;
            this.bValue = bValue;
            this.flag_i = flag_i;
            this.Fxi = Fxi;
            this.Fyi = Fyi;
            this.Fzi = Fzi;
            this.Mxi = Mxi;
            this.Myi = Myi;
            this.Mzi = Mzi;
            this.flag_j = flag_j;
            this.Fxj = Fxj;
            this.Fyj = Fyj;
            this.Fzj = Fzj;
            this.Mxj = Mxj;
            this.Myj = Myj;
            this.Mzj = Mzj;

            this.group = group;
        }
    }

    class MgtCmdFrameRls : MgtCmdBase
    {
        /// <summary>
        /// Holds boxed FrameRls copies in insertion order. Nothing merges two records that name the
        /// same element.
        /// </summary>
        protected ArrayList m_cmdData;

        public MgtCmdFrameRls(string cmdName, string cmdComment, string cmdDesc) : base(cmdName, cmdComment, cmdDesc)
        {
            m_cmdData = new ArrayList();
        }

        public void addFrameRls(int iEl, bool bValue, string flag_i, double Fxi, double Fyi, double Fzi, double Mxi, double Myi, double Mzi,
                                                      string flag_j, double Fxj, double Fyj, double Fzj, double Mxj, double Myj, double Mzj, string group)
        {
            // Builds a record from loose fields and appends it. Callers must pass the flags in the
            // same six-character form the writer expects.
            m_cmdData.Add(new FrameRls(iEl, bValue, flag_i, Fxi, Fyi, Fzi, Mxi, Myi, Mzi, flag_j, Fxj, Fyj, Fzj, Mxj, Myj, Mzj, group));
        }

        public void addFrameRls(FrameRls fr)
        {
            m_cmdData.Add(fr);
        }

        /// <summary>
        /// Only curve members are processed; any other entry of ListMember is skipped.
        /// </summary>
        public override void Convert()
        {
            foreach (DALVITIX.Member item in DALVITIX.ExCmdRvt2DALVITIX.ListMember)
            {
                if (item.IsCurve == false)
                {
                    continue;
                }

                addFrameRelease(item);
            }
        }

        /// <summary>
        /// Requires a Member1D with at least one analysis element in myElemList. iEi and iEj are
        /// used as the element numbers for the member's start and end.
        /// </summary>
        protected void addFrameRelease(DALVITIX.Member member)
        {
            DALVITIX.Member1D member1D = member as DALVITIX.Member1D;

            if (member1D == null)
            {
                return;
            }

            if (member1D.myElemList.Count == 0)
            {
                return;
            }

            //Release flag 세팅

            if (member1D.iEi == member1D.iEj)
            {
                // A member that maps to a single element gets one record. The start release fills
                // its i-end and the end release fills its j-end.
                FrameRls fr = new FrameRls(string.Empty);
                getFrameReleaseValue(member1D, 0, ref fr);
                getFrameReleaseValue(member1D, 1, ref fr);
                fr.iEl = member1D.iEi;
                // The record is kept only when some flag character is released; an all-fixed
                // member adds nothing.
                if (fr.flag_i != "000000" || fr.flag_j != "000000")
                {
                    addFrameRls(fr);
                }
            }
            else
            {
                // For a split member, the start release goes on the first element's i-end and the
                // end release on the last element's j-end, each in its own record. The opposite
                // end of each record stays "000000".
                FrameRls fr_i = new FrameRls(string.Empty);
                getFrameReleaseValue(member1D, 0, ref fr_i);
                fr_i.iEl = member1D.iEi;
                if (fr_i.flag_i != "000000" || fr_i.flag_j != "000000")
                {
                    addFrameRls(fr_i);
                }

                // Separate record for the end element, so its i-end keeps the fixed defaults from
                // the constructor.
                FrameRls fr_j = new FrameRls(string.Empty);
                getFrameReleaseValue(member1D, 1, ref fr_j);
                fr_j.iEl = member1D.iEj;
                if (fr_j.flag_i != "000000" || fr_j.flag_j != "000000")
                {
                    addFrameRls(fr_j);
                }
            }
        }

        /// <summary>
        /// Fills one end of fr: iEnd 1 writes the j-end fields, and any other value writes the
        /// i-end fields. The release type comes from the column or the framing start/end parameter,
        /// chosen by eElemType. A missing parameter leaves the default Fixed.
        /// </summary>
        protected void getFrameReleaseValue(DALVITIX.Member member, int iEnd, ref FrameRls fr)
        {
            StructuralReleaseType releaseType = StructuralReleaseType.Fixed;
            if (iEnd == 1)
            {
                if (member.eElemType == ElementType.COLUMN)
                {
                    var parmBuiltIn = member.ae.get_Parameter(BuiltInParameter.STRUCTURAL_COLUMN_END_RELEASE);
                    if (parmBuiltIn != null)
                    {
                        // The parameter's integer value is cast directly to StructuralReleaseType.
                        releaseType = (StructuralReleaseType)parmBuiltIn.AsInteger();
                    }
                }
                else
                {
                    var parmBuiltIn = member.ae.get_Parameter(BuiltInParameter.STRUCTURAL_END_RELEASE);
                    if (parmBuiltIn != null)
                    {
                        releaseType = (StructuralReleaseType)parmBuiltIn.AsInteger();
                    }
                }
            }
            else
            {
                if (member.eElemType == ElementType.COLUMN)
                {
                    var parmBuiltIn = member.ae.get_Parameter(BuiltInParameter.STRUCTURAL_COLUMN_START_RELEASE);
                    if (parmBuiltIn != null)
                    {
                        releaseType = (StructuralReleaseType)parmBuiltIn.AsInteger();
                    }
                }
                else
                {
                    //beam, brace
                    var parmBuiltIn = member.ae.get_Parameter(BuiltInParameter.STRUCTURAL_START_RELEASE);
                    if (parmBuiltIn != null)
                    {
                        releaseType = (StructuralReleaseType)parmBuiltIn.AsInteger();
                    }
                }
            }

            // Fixed clears that end, overwriting any values or flag written to it earlier. A
            // release type other than the four handled here leaves fr unchanged.
            if (releaseType == StructuralReleaseType.Fixed)
            {
                if (iEnd == 1)
                {
                    fr.Fxj = 0;
                    fr.Fyj = 0;
                    fr.Fzj = 0;
                    fr.Mxj = 0;
                    fr.Myj = 0;
                    fr.Mzj = 0;
                    fr.flag_j = "000000";
                }

                else
                {
                    fr.Fxi = 0;
                    fr.Fyi = 0;
                    fr.Fzi = 0;
                    fr.Mxi = 0;
                    fr.Myi = 0;
                    fr.Mzi = 0;
                    fr.flag_i = "000000";
                }
            }
            else if (releaseType == StructuralReleaseType.Pinned)
            {
                //Fixed at start|Pinned at end
                if (iEnd == 1)
                {
                    // Pinned keeps all three forces and releases all three moments, giving flag
                    // "000111" with 1 in Mx, My and Mz.
                    fr.Fxj = 0;
                    fr.Fyj = 0;
                    fr.Fzj = 0;
                    fr.Mxj = 1;
                    fr.Myj = 1;
                    fr.Mzj = 1;
                    fr.flag_j = "000111";
                }
                else
                {
                    fr.Fxi = 0;
                    fr.Fyi = 0;
                    fr.Fzi = 0;
                    fr.Mxi = 1;
                    fr.Myi = 1;
                    fr.Mzi = 1;
                    fr.flag_i = "000111";
                }
            }
            else if (releaseType == StructuralReleaseType.BendingMoment)
            {
                //Horz: Pinned at Start|Pinned at end
                if (iEnd == 1)
                {
                    // BendingMoment keeps Mx and releases My and Mz, giving flag "000011".
                    fr.Fxj = 0;
                    fr.Fyj = 0;
                    fr.Fzj = 0;
                    fr.Mxj = 0;
                    fr.Myj = 1;
                    fr.Mzj = 1;
                    fr.flag_j = "000011";
                }
                else
                {
                    fr.Fxi = 0;
                    fr.Fyi = 0;
                    fr.Fzi = 0;
                    fr.Mxi = 0;
                    fr.Myi = 1;
                    fr.Mzi = 1;
                    fr.flag_i = "000011";
                }
            }
            else if (releaseType == StructuralReleaseType.UserDefined)
            {
                //user-defined


                StringBuilder flag = new StringBuilder("000000");
                // UserDefined reads six per-component parameters, and each whose value is 1 sets
                // its flag character. For example, only Fy and Mz reading 1 gives "010001".
                // Element types other than BEAM, BRACE and COLUMN read nothing and store "000000".
                switch (member.eElemType)
                {
                case ElementType.BEAM:
                case ElementType.BRACE:
                    if (iEnd == 1)
                    {
                        var parmBuiltIn = member.ae.get_Parameter(BuiltInParameter.STRUCTURAL_END_RELEASE_FORCE_X);
                        if (parmBuiltIn != null)
                        {
                            // The raw integer is stored as the component value. If the parameter
                            // is missing, the field keeps its previous value, which is zero for a
                            // record made with the group constructor.
                            fr.Fxj = parmBuiltIn.AsInteger();
                        }

                        if (fr.Fxj == 1)
                        {
                            // Replace is limited to the one character at index 0, so only that
                            // position's '0' becomes '1'. Positions already set stay as they are.
                            flag.Replace('0', '1', 0, 1);
                        }

                        parmBuiltIn = member.ae.get_Parameter(BuiltInParameter.STRUCTURAL_END_RELEASE_FORCE_Y);
                        if (parmBuiltIn != null)
                        {
                            fr.Fyj = parmBuiltIn.AsInteger();
                        }

                        if (fr.Fyj == 1)
                        {
                            // Position 1 carries Fy. Each later component uses the next index in
                            // the same way.
                            flag.Replace('0', '1', 1, 1);
                        }

                        parmBuiltIn = member.ae.get_Parameter(BuiltInParameter.STRUCTURAL_END_RELEASE_FORCE_Z);
                        if (parmBuiltIn != null)
                        {
                            fr.Fzj = parmBuiltIn.AsInteger();
                        }

                        if (fr.Fzj == 1)
                        {
                            flag.Replace('0', '1', 2, 1);
                        }

                        parmBuiltIn = member.ae.get_Parameter(BuiltInParameter.STRUCTURAL_END_RELEASE_MOMENT_X);
                        if (parmBuiltIn != null)
                        {
                            fr.Mxj = parmBuiltIn.AsInteger();
                        }

                        if (fr.Mxj == 1)
                        {
                            // Position 3 is the first moment component, Mx.
                            flag.Replace('0', '1', 3, 1);
                        }

                        parmBuiltIn = member.ae.get_Parameter(BuiltInParameter.STRUCTURAL_END_RELEASE_MOMENT_Y);
                        if (parmBuiltIn != null)
                        {
                            fr.Myj = parmBuiltIn.AsInteger();
                        }

                        if (fr.Myj == 1)
                        {
                            flag.Replace('0', '1', 4, 1);
                        }

                        parmBuiltIn = member.ae.get_Parameter(BuiltInParameter.STRUCTURAL_END_RELEASE_MOMENT_Z);
                        if (parmBuiltIn != null)
                        {
                            fr.Mzj = parmBuiltIn.AsInteger();
                        }

                        if (fr.Mzj == 1)
                        {
                            // Position 5, Mz, is the last flag character.
                            flag.Replace('0', '1', 5, 1);
                        }
                    }
                    else
                    {
                        // The start end uses the framing START parameters and writes the i-end
                        // fields. Flag positions are the same as for the end side.
                        var parmBuiltIn = member.ae.get_Parameter(BuiltInParameter.STRUCTURAL_START_RELEASE_FORCE_X);
                        if (parmBuiltIn != null)
                        {
                            fr.Fxi = parmBuiltIn.AsInteger();
                        }

                        if (fr.Fxi == 1)
                        {
                            flag.Replace('0', '1', 0, 1);
                        }

                        parmBuiltIn = member.ae.get_Parameter(BuiltInParameter.STRUCTURAL_START_RELEASE_FORCE_Y);
                        if (parmBuiltIn != null)
                        {
                            fr.Fyi = parmBuiltIn.AsInteger();
                        }

                        if (fr.Fyi == 1)
                        {
                            flag.Replace('0', '1', 1, 1);
                        }

                        parmBuiltIn = member.ae.get_Parameter(BuiltInParameter.STRUCTURAL_START_RELEASE_FORCE_Z);
                        if (parmBuiltIn != null)
                        {
                            fr.Fzi = parmBuiltIn.AsInteger();
                        }

                        if (fr.Fzi == 1)
                        {
                            flag.Replace('0', '1', 2, 1);
                        }

                        parmBuiltIn = member.ae.get_Parameter(BuiltInParameter.STRUCTURAL_START_RELEASE_MOMENT_X);
                        if (parmBuiltIn != null)
                        {
                            fr.Mxi = parmBuiltIn.AsInteger();
                        }

                        if (fr.Mxi == 1)
                        {
                            flag.Replace('0', '1', 3, 1);
                        }

                        parmBuiltIn = member.ae.get_Parameter(BuiltInParameter.STRUCTURAL_START_RELEASE_MOMENT_Y);
                        if (parmBuiltIn != null)
                        {
                            fr.Myi = parmBuiltIn.AsInteger();
                        }

                        if (fr.Myi == 1)
                        {
                            flag.Replace('0', '1', 4, 1);
                        }

                        parmBuiltIn = member.ae.get_Parameter(BuiltInParameter.STRUCTURAL_START_RELEASE_MOMENT_Z);
                        if (parmBuiltIn != null)
                        {
                            fr.Mzi = parmBuiltIn.AsInteger();
                        }

                        if (fr.Mzi == 1)
                        {
                            flag.Replace('0', '1', 5, 1);
                        }
                    }

                    break;
                case ElementType.COLUMN:
                    if (iEnd == 1)
                    {
                        // Columns use the column-specific end parameters, in the same component
                        // order and flag positions as framing.
                        var parmBuiltIn = member.ae.get_Parameter(BuiltInParameter.STRUCTURAL_COLUMN_END_RELEASE_FORCE_X);
                        if (parmBuiltIn != null)
                        {
                            fr.Fxj = parmBuiltIn.AsInteger();
                        }

                        if (fr.Fxj == 1)
                        {
                            flag.Replace('0', '1', 0, 1);
                        }

                        parmBuiltIn = member.ae.get_Parameter(BuiltInParameter.STRUCTURAL_COLUMN_END_RELEASE_FORCE_Y);
                        if (parmBuiltIn != null)
                        {
                            fr.Fyj = parmBuiltIn.AsInteger();
                        }

                        if (fr.Fyj == 1)
                        {
                            flag.Replace('0', '1', 1, 1);
                        }

                        parmBuiltIn = member.ae.get_Parameter(BuiltInParameter.STRUCTURAL_COLUMN_END_RELEASE_FORCE_Z);
                        if (parmBuiltIn != null)
                        {
                            fr.Fzj = parmBuiltIn.AsInteger();
                        }

                        if (fr.Fzj == 1)
                        {
                            flag.Replace('0', '1', 2, 1);
                        }

                        parmBuiltIn = member.ae.get_Parameter(BuiltInParameter.STRUCTURAL_COLUMN_END_RELEASE_MOMENT_X);
                        if (parmBuiltIn != null)
                        {
                            fr.Mxj = parmBuiltIn.AsInteger();
                        }

                        if (fr.Mxj == 1)
                        {
                            flag.Replace('0', '1', 3, 1);
                        }

                        parmBuiltIn = member.ae.get_Parameter(BuiltInParameter.STRUCTURAL_COLUMN_END_RELEASE_MOMENT_Y);
                        if (parmBuiltIn != null)
                        {
                            fr.Myj = parmBuiltIn.AsInteger();
                        }

                        if (fr.Myj == 1)
                        {
                            flag.Replace('0', '1', 4, 1);
                        }

                        parmBuiltIn = member.ae.get_Parameter(BuiltInParameter.STRUCTURAL_COLUMN_END_RELEASE_MOMENT_Z);
                        if (parmBuiltIn != null)
                        {
                            fr.Mzj = parmBuiltIn.AsInteger();
                        }

                        if (fr.Mzj == 1)
                        {
                            flag.Replace('0', '1', 5, 1);
                        }
                    }
                    else
                    {
                        // Column start parameters fill the i-end fields.
                        var parmBuiltIn = member.ae.get_Parameter(BuiltInParameter.STRUCTURAL_COLUMN_START_RELEASE_FORCE_X);
                        if (parmBuiltIn != null)
                        {
                            fr.Fxi = parmBuiltIn.AsInteger();
                        }

                        if (fr.Fxi == 1)
                        {
                            flag.Replace('0', '1', 0, 1);
                        }

                        parmBuiltIn = member.ae.get_Parameter(BuiltInParameter.STRUCTURAL_COLUMN_START_RELEASE_FORCE_Y);
                        if (parmBuiltIn != null)
                        {
                            fr.Fyi = parmBuiltIn.AsInteger();
                        }

                        if (fr.Fyi == 1)
                        {
                            flag.Replace('0', '1', 1, 1);
                        }

                        parmBuiltIn = member.ae.get_Parameter(BuiltInParameter.STRUCTURAL_COLUMN_START_RELEASE_FORCE_Z);
                        if (parmBuiltIn != null)
                        {
                            fr.Fzi = parmBuiltIn.AsInteger();
                        }

                        if (fr.Fzi == 1)
                        {
                            flag.Replace('0', '1', 2, 1);
                        }

                        parmBuiltIn = member.ae.get_Parameter(BuiltInParameter.STRUCTURAL_COLUMN_START_RELEASE_MOMENT_X);
                        if (parmBuiltIn != null)
                        {
                            fr.Mxi = parmBuiltIn.AsInteger();
                        }

                        if (fr.Mxi == 1)
                        {
                            flag.Replace('0', '1', 3, 1);
                        }

                        parmBuiltIn = member.ae.get_Parameter(BuiltInParameter.STRUCTURAL_COLUMN_START_RELEASE_MOMENT_Y);
                        if (parmBuiltIn != null)
                        {
                            fr.Myi = parmBuiltIn.AsInteger();
                        }

                        if (fr.Myi == 1)
                        {
                            flag.Replace('0', '1', 4, 1);
                        }

                        parmBuiltIn = member.ae.get_Parameter(BuiltInParameter.STRUCTURAL_COLUMN_START_RELEASE_MOMENT_Z);
                        if (parmBuiltIn != null)
                        {
                            fr.Mzi = parmBuiltIn.AsInteger();
                        }

                        if (fr.Mzi == 1)
                        {
                            flag.Replace('0', '1', 5, 1);
                        }
                    }

                    break;
                }

                // Only the flag is assigned here; the numeric fields were already set while
                // reading each component above.
                if (iEnd == 0)
                {
                    fr.flag_i = flag.ToString();
                }
                else
                {
                    fr.flag_j = flag.ToString();
                }
            }
        }

        public override void writeCmd(ref System.Text.StringBuilder sb)
        {
            // An empty list writes nothing, not even the header.
            if (m_cmdData.Count == 0)
            {
                return;
            }

            sb.AppendFormat(new CultureInfo("en-US"), "*{0}  ; {1}\n", m_cmdName, m_cmdComment);
            sb.Append(m_cmdDesc + "\n");
            // Records are written in the order they were added. For a split member, that is the
            // start element before the end element.
            IEnumerator enumerator = m_cmdData.GetEnumerator();

            while (enumerator.MoveNext())
            {
                FrameRls fr = (FrameRls)enumerator.Current;
                // First line: element number, YES/NO, then the i-end flag and its six values.
                // en-US formatting prints 1 as "1" and uses '.' for fractions.
                sb.AppendFormat(new CultureInfo("en-US"), "   {0},  {1},  {2},  {3},  {4},  {5},  {6},  {7},  {8}\n", fr.iEl, fr.bValue ? "YES" : "NO", fr.flag_i, fr.Fxi, fr.Fyi, fr.Fzi, fr.Mxi, fr.Myi, fr.Mzi);
                // Indented continuation line with the j-end flag, its six values and the group. An
                // empty group leaves the line ending in a comma and spaces.
                sb.AppendFormat(new CultureInfo("en-US"), "            {0},  {1},  {2},  {3},  {4},  {5},  {6},  {7}\n", fr.flag_j, fr.Fxj, fr.Fyj, fr.Fzj, fr.Mxj, fr.Myj, fr.Mzj, fr.group);
            }

            // A blank line closes the command block, matching the element writer.
            sb.Append("\n");
        }
    }
}
