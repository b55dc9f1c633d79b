/*
 * Collects the materials to be exported, gives each a sequential number, and writes them both as a
 * material command block and as a design-material block. Callers fill the table through the
 * addMaterial overloads, since Convert adds nothing, and later look numbers up through getMaterial
 * and getMaterialNumber. Entries live in a SortedList keyed by the Material itself, so insertion
 * and lookup both rely on Material.CompareTo to decide when two materials are the same. Both
 * writers print in number order, and most of their paths scale the unit-dependent fields of the
 * stored materials in place first.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Text;
using System.IO;

using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.ApplicationServices;
using DALVITIX;

namespace Gen
{
    /// <summary>
    /// Gen Material 명령어 구조체
    /// </summary>
    class MgtCmdMaterial : MgtCmdBase
    {
        /// <summary>
        /// Key is the Material object and value its boxed int number; the list is ordered by
        /// Material.CompareTo, not by number, and an Add whose key compares equal to a stored one
        /// throws ArgumentException.
        /// </summary>
        protected SortedList m_cmdData;
        public MgtCmdMaterial(string cmdName,string cmdComment,string cmdDesc)
            : base(cmdName,cmdComment,cmdDesc)
        {
            m_cmdData = new SortedList();
        } 

        /// <summary>
        /// Also the number given to the last added material, since numbers run from 1 to Count and
        /// nothing in this class removes entries.
        /// </summary>
        public int materialsCount
        {
            get { return m_cmdData.Count; }
        }

            
        //이 function순수 material만 추가
        public int addMaterial(Material m)
        {
            // Numbers are Count + 1, so they stay contiguous: with three materials stored, the
            // next one gets 4.
            int nextMaterialNo = m_cmdData.Count + 1;
            // The argument's iMAT is overwritten before any check, so it holds the new number even
            // when the method then returns an existing number or -1.
            m.iMAT = nextMaterialNo;

            // Only option-3 materials are matched by name first; the other options rely on the
            // SortedList rejecting a key that compares equal.
            if(m.dataOption == 3)
            {
                try
                {
                    foreach (Material preMat in m_cmdData.Keys)
                    {
                        // A match needs both the same mName and the same DB string; the existing
                        // number is returned and nothing is added.
                        if (preMat.mName.Equals( m.mName)
                            && preMat.DB.Equals(m.DB))
                        {
                            return preMat.iMAT;
                        }
                    }

                    m_cmdData.Add(m, nextMaterialNo);
                    return nextMaterialNo;
                }
                catch (ArgumentException e)
                {
                    // -1 means the key was rejected as equal to a stored one under
                    // Material.CompareTo.
                    return -1;
                }       
            }
            else
            {
                try
                {
                    m_cmdData.Add(m, nextMaterialNo);
                    return nextMaterialNo;
                }
                catch (ArgumentException e)
                {
                    //If result is already included
                    return -1;
                }
            }
        }

        // this function not copy data but pointer of data.
        // for Grade
        public int addMaterial(MaterialType type, string mName, //<필수 입력
                            double spHeat, double heatCo, bool bMass, //기본값 HEAT = 0.12, HEAT-CO = 0.0
                            string DB, string name)
        {
            // Grade-style entry: the Material built below has data option 1 with the given DB and
            // name, and the new number is only used if no entry with the same mName and DB exists.
            int nextMaterialNo = m_cmdData.Count + 1;
                        
            try
            {
                foreach (Material preMat in m_cmdData.Keys)
                {
                    if (preMat.mName.Equals( mName)
                        && preMat.DB.Equals(DB))
                    {
                        return preMat.iMAT;
                    }
                }

                // The new object carries its own number in iMAT, so iMAT and the stored value
                // agree for entries added here.
                m_cmdData.Add(new Material(nextMaterialNo, type, mName, spHeat, heatCo, bMass, DB, name), nextMaterialNo);
                return nextMaterialNo;
            }
            catch (ArgumentException e)
            {
                //If result is already included
                return -1;
            }

        }


        /// <summary>
        /// User-defined entry with explicit properties and data option 2; there is no name check,
        /// so two materials with the same name but different properties get separate numbers, while
        /// Material.CompareTo decides whether an identical one is rejected with -1.
        /// </summary>
        public int addMaterial(MaterialType type, string mName, //<필수 입력
                            bool bMass, double elast, double poisn, double thermal, double den,
                            double fu, double fy, double fc)
        {
            int nextMaterialNo = m_cmdData.Count + 1;
            try
            {
                m_cmdData.Add(new Material(nextMaterialNo, type, mName, bMass, elast, poisn, thermal, den, fu, fy, fc), nextMaterialNo);
                return nextMaterialNo;
            }
            catch (ArgumentException e)
            {
                //If result is already included
                return -1;
            }
        }


        /// <summary>
        /// Lookup goes through Material.CompareTo rather than object identity, so a separate
        /// Material with equal compared fields finds the stored number; -1 when none matches.
        /// </summary>
        public int getMaterial(Material m)
        {
            // The non-generic SortedList indexer returns null for a missing key instead of
            // throwing.
            object val = m_cmdData[m];
            if(val == null)
                return -1;
            else
                return (int)val;
        }

        // this function not copy data but pointer of data.
        // for old Norbevia/Gen
        public int getMaterialNumber(MaterialType type, string mName, string DB)
        {
            
            // Probe object for the lookup only, built with the given DB so that Material.CompareTo
            // can match it against stored entries by DB and mName.
            Material m = new Material(0, type, mName, 0, 0, false, DB, "");
            object val = m_cmdData[m];
            if (val == null)
                return -1;
            else
                return (int)val;
        }

        public int getMaterialNumber(MaterialType type, string mName, 
                                    double elast, double poisn, double thermal, double den,
                                    double fu, double fy, double fc)
        {

                
            // Probe with an empty DB; in Material.CompareTo's numeric branch only the property
            // values count, compared within 1e-10, and type and mName do not.
            Material m = new Material(0, type, mName, false, elast, poisn, thermal, den, fu, fy, fc);
            object val = m_cmdData[m];
            if (val == null)
                return -1;
            else
                return (int)val;
        }       

        /// <summary>
        /// Returns the first material of the given type in the list's CompareTo order, which need
        /// not be the lowest number; -1 if no material has that type.
        /// </summary>
        public int getMaterialNumber(MaterialType type)
        {
              foreach (Material m in m_cmdData.GetKeyList())
              {
                  if (m.type == type)
                  {
                      return m.iMAT;
                  }
              }

            return -1;
        }

        /// <summary>
        /// Scales the fields of the referenced object itself rather than a copy, so every call
        /// multiplies them again; poisn, thermal, mass and the T and P terms are left unchanged.
        /// </summary>
        private void convertRevitMaterialToDisplayUnit(ref Material mat)
        {
            mat.elast = mat.elast * ExCmdRvt2DALVITIX.UnitFactor.StressRatio;
            mat.den = mat.den * ExCmdRvt2DALVITIX.UnitFactor.UnitWeightRatio;

            // The E and S terms use the area-load ratio rather than the stress ratio used for
            // elast.
            mat.Ex = mat.Ex * ExCmdRvt2DALVITIX.UnitFactor.AreaLoadRatio;
            mat.Ey = mat.Ey * ExCmdRvt2DALVITIX.UnitFactor.AreaLoadRatio;
            mat.Ez = mat.Ez * ExCmdRvt2DALVITIX.UnitFactor.AreaLoadRatio;

            mat.Sxy = mat.Sxy * ExCmdRvt2DALVITIX.UnitFactor.AreaLoadRatio;
            mat.Sxz = mat.Sxz * ExCmdRvt2DALVITIX.UnitFactor.AreaLoadRatio;
            mat.Syz = mat.Syz * ExCmdRvt2DALVITIX.UnitFactor.AreaLoadRatio;

            mat.fu = mat.fu * ExCmdRvt2DALVITIX.UnitFactor.StressRatio;
            mat.fy = mat.fy * ExCmdRvt2DALVITIX.UnitFactor.StressRatio;
            mat.fc = mat.fc * ExCmdRvt2DALVITIX.UnitFactor.StressRatio;
        }

        /// <summary>
        /// 리비트 모델에서 자료를 추출하여 Gen Material 명령어 생성
        /// </summary>
        public override void Convert()
        {
            // do nothing
        }

        /// <summary>
        /// Gen Material 명령어 생성
        /// </summary>
        public override void writeCmd(ref StringBuilder sb)
        {
            if (m_cmdData.Count == 0)
            {
                return;
            }
            
            // en-US keeps a period as the decimal separator in every number written, whatever the
            // machine's culture.
            CultureInfo culture = new CultureInfo("en-US");

            sb.AppendFormat(culture, "*{0}  ; {1}\n", m_cmdName, m_cmdComment);
            sb.Append(m_cmdDesc + "\n");

            // Inverts the table into number to Material, so output follows material number;
            // numbers 1, 2, 3 print in that order whatever order CompareTo gave the objects.
            SortedList realSortedList = new SortedList();

            IDictionaryEnumerator myEnumerator = m_cmdData.GetEnumerator();
            while (myEnumerator.MoveNext())
                realSortedList.Add(myEnumerator.Value, myEnumerator.Key);

            IList materialList = realSortedList.GetValueList();

            for (int i = 0; i < materialList.Count; ++i)
            {
                Material sortedMaterial = (Material)materialList[i];

                // The data option picks the layout: 1 writes DB and name, 2 the isotropic
                // properties, and any other value the twelve directional terms.
                switch (sortedMaterial.dataOption)
                {
                    case 1:
                        // Thirteen fields written without unit scaling, with the mass column
                        // always 0.0 and the line ending in name followed by mName again.
                        sb.AppendFormat(culture, " {0},  {1},  {2},  {3}, {4}, {5}, {6}, {7}, {8}, {9}, {10}, {11}, {12}\n",
                            //<iMAT, TYPE, MNAME
                            sortedMaterial.iMAT, sortedMaterial.type.ToString(), sortedMaterial.mName,
                            //SHEAT, HEATCO, PLAST, TUNIT
                            sortedMaterial.spHeat, sortedMaterial.heatCo, sortedMaterial.Plast, sortedMaterial.tUnit,
                            //BMASS, MASS
                            //BMASS는 YES or NO, Mass를 모델에 고려하여 입력
                            //기본값 NO, Mass(Mg/m^3) = Weight density/9.80665
                            sortedMaterial.bMass ? "YES" : "NO", 0.0,
                            //DATAOPT = 1, DB, NAME
                            sortedMaterial.dataOption, sortedMaterial.DB, sortedMaterial.name, sortedMaterial.mName);
                        break;
                    case 2:
                        // Scales the stored material before printing, so elast, den and mass are
                        // written after the in-place conversion.
                        convertRevitMaterialToDisplayUnit(ref sortedMaterial);
                        sb.AppendFormat(culture, " {0},  {1},  {2},  {3}, {4}, {5}, {6}, {7}, {8}, {9}, {10}, {11}, {12}, {13}, {14}\n",
                            //<iMAT, TYPE, MNAME
                            sortedMaterial.iMAT, sortedMaterial.type.ToString(), sortedMaterial.mName,
                            //SHEAT, HEATCO, PLAST, TUNIT
                            sortedMaterial.spHeat, sortedMaterial.heatCo, sortedMaterial.Plast, sortedMaterial.tUnit,
                            //BMASS, MASS
                            //BMASS는 YES or NO, Mass를 모델에 고려하여 입력
                            //기본값 NO, Mass(Mg/m^3) = Weight density/9.80665
                            sortedMaterial.bMass ? "YES" : "NO", 0.0,
                            //DATAOPT = 2, ELAST, POISEN, THERMAL, DEN, Mass
                            sortedMaterial.dataOption,
                            sortedMaterial.elast, sortedMaterial.poisn,
                            sortedMaterial.thermal, sortedMaterial.den,
                            sortedMaterial.mass);
                        break;
                    default:
                        convertRevitMaterialToDisplayUnit(ref sortedMaterial);
                        // Twenty-four fields: the twelve directional terms, den and mass, after
                        // the same in-place scaling.
                        sb.AppendFormat(culture, " {0},  {1},  {2},  {3}, {4}, {5}, {6}, {7}, {8}, {9}, {10}, {11}, {12}, {13}, {14}, {15}, {16}, {17}, {18}, {19}, {20}, {21}, {22}, {23}\n",
                            //<iMAT, TYPE, MNAME
                            sortedMaterial.iMAT, sortedMaterial.type.ToString(), sortedMaterial.mName,
                            //SHEAT, HEATCO, PLAST, TUNIT
                            sortedMaterial.spHeat, sortedMaterial.heatCo, sortedMaterial.Plast, sortedMaterial.tUnit,
                            //BMASS, MASS
                            //BMASS는 YES or NO, Mass를 모델에 고려하여 입력
                            //기본값 NO, Mass(Mg/m^3) = Weight density/9.80665
                            sortedMaterial.bMass ? "YES" : "NO", 0.0,
                            //DATAOPT, Ex, Ey, Ez, Tx, Ty, Tz, Sxy, Sxz, Syz, Pxy, Pxz, Pyz, DEN, Mass
                            sortedMaterial.dataOption,
                            sortedMaterial.Ex, sortedMaterial.Ey, sortedMaterial.Ez,
                            sortedMaterial.Tx, sortedMaterial.Ty, sortedMaterial.Tz,
                            sortedMaterial.Sxy, sortedMaterial.Sxz, sortedMaterial.Syz,
                            sortedMaterial.Pxy, sortedMaterial.Pxz, sortedMaterial.Pyz,
                            sortedMaterial.den, sortedMaterial.mass);
                        break;
                }

                
                
            }

            sb.Append("\n");

        }


        /// <summary>
        /// Writes the design-material block straight to the stream: a fixed comment header, then
        /// one line per STEEL or CONC material in number order; materials of any other type produce
        /// no line.
        /// </summary>
        public void writeDgnMatlCmd(StreamWriter sw)
        {
            if (m_cmdData.Count == 0)
            {
                return;
            }

            sw.WriteLine("*DGN-MATL    ; Modify Steel(Concrete) Material");
            sw.WriteLine("; iMAT, TYPE, MNAME, [DATA1]                                    ; STEEL");
            sw.WriteLine("; iMAT, TYPE, MNAME, [DATA2], [R-DATA], FCI, bSERV, SHORT, LONG ; CONC");
            sw.WriteLine("; iMAT, TYPE, MNAME, [DATA3], [DATA2], [R-DATA]                 ; SRC");
            sw.WriteLine("; iMAT, TYPE, MNAME, [DATA5]                                    ; STEEL(None) & KSCE-ASD05");
            sw.WriteLine("; [DATA1] : 1, DB, CODE, NAME or 2, ELAST, POISN, FU, FY1, FY2, FY3, FY4");
            sw.WriteLine(";           FY5, FY6, AFT, AFT2, AFT3, FY, AFV, AFV2, AFV3");
            sw.WriteLine("; [DATA2] : 1, DB, CODE, NAME or 2, FC");
            sw.WriteLine("; [DATA3] : 1, DB, CODE, NAME or 2, ELAST, FU, FY1, FY2, FY3, FY4");
            sw.WriteLine(";              FY5, FY6, AFT, AFT2, AFT3, FY, AFV, AFV2, AFV3");
            sw.WriteLine("; [DATA4] : 1, DB, CODE, NAME or 2, FC");
            sw.WriteLine("; [DATA5] : 3, ELAST, POISN, AL1, AL2, AL3, AL4, AL5, AL6, AL7, AL8, AL9, AL10");
            sw.WriteLine(";              MIN1, MIN2, MIN3");
            sw.WriteLine("; [R-DATA]: RBCODE, RBMAIN, RBSUB, FY(R), FYS");

            CultureInfo culture = new CultureInfo("en-US");
            IDictionaryEnumerator myEnumerator = m_cmdData.GetEnumerator();
            SortedList realSortedList = new SortedList();
            while (myEnumerator.MoveNext())
                realSortedList.Add(myEnumerator.Value, myEnumerator.Key);

            IList materialList = realSortedList.GetValueList();

            for (int i = 0; i < materialList.Count; ++i)
            {
                Material sortedMaterial = (Material)materialList[i];
                //STEEL
                if (sortedMaterial.type == MaterialType.STEEL)
                {
                    // The scaling has no printed effect on steel lines, which carry only number,
                    // type, name, option 1, DB, an empty code and the name.
                    convertRevitMaterialToDisplayUnit(ref sortedMaterial);
                    sw.WriteLine(string.Format(culture, " {0},  {1},  {2}, 1, {3}, {4}, {5}",
                        sortedMaterial.iMAT, sortedMaterial.type.ToString(), sortedMaterial.mName,
                        //Database, Steel Code, Steel Name
                        sortedMaterial.DB, "", sortedMaterial.mName
                        ));
                }
                else if (sortedMaterial.type == MaterialType.CONC)
                {
                    // Concrete lines add the scaled fc and NO for the serviceability flag after
                    // the blank and zero placeholders.
                    convertRevitMaterialToDisplayUnit(ref sortedMaterial);
                    sw.WriteLine(string.Format(culture, " {0},  {1},  {2}, 1, {3}, {4}, {5}, , , , 0, 0, {6}, {7}, 0, 0",
                        sortedMaterial.iMAT, sortedMaterial.type.ToString(), sortedMaterial.mName,
                        //Database, Steel Code, Steel Name
                        sortedMaterial.DB, "", sortedMaterial.mName,
                        //fc, bServicibility
                        sortedMaterial.fc, "NO"
                        ));
                }
            }

            sw.WriteLine(" ");
        }
    }
}
