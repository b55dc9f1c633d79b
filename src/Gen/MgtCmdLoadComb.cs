using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB.Structure;
using DALVITIX;

namespace Gen
{
    /// <summary>
    /// One exported combination for one Revit usage. The three arrays are parallel, one slot per
    /// component, and sDesc starts as the Revit combination name.
    /// </summary>
    class LoadComb
    {
        public string sName;
        public LoadCombType lcType;

        [Obsolete("Use active instead")]
        public bool bActive; //ACTIVE, INACTIVE
        /// <summary>
        /// FDN and GEN entries use ACTIVE/INACTIVE; STEEL, CONC and SRC entries use
        /// SERVICE/STRENGTH, as set in getLoadCombination and Convert.
        /// </summary>
        public string active; //ACTIVE, INACTIVE, SERVICE, STRENGTH

        public bool bES;
        public int iType;
        public string sDesc;
        /// <summary>
        /// Each slot is "ST" for a load case, or a code containing "CB" when that component is
        /// another combination. Convert and writeCmd test for that substring.
        /// </summary>
        public string[] arsAnals;
        public string[] arsLCNames;
        public double[] ardFactors;

        public LoadComb()
        {
            sName = string.Empty;
            lcType = LoadCombType.GEN;
            active = string.Empty;
            bES = false;
            iType = 0;
            sDesc = string.Empty;
            arsAnals = null;
            arsLCNames = null;
            ardFactors = null;
        }

        public LoadComb(LoadComb lc)
        {
            this.sName = lc.sName;
            this.lcType = lc.lcType;
            this.active = lc.active;
            this.bES = lc.bES;
            this.iType = lc.iType;
            this.sDesc = lc.sDesc;
            // Arrays are reference types, so the copy shares them with the source. bActive is not
            // carried over.
            this.arsAnals = lc.arsAnals;
            this.arsLCNames = lc.arsLCNames;
            this.ardFactors = lc.ardFactors;
        }
    }


    /// <summary>
    /// 하중조합 명령어
    /// </summary>
    class MgtCmdLoadComb : MgtCmdBase
    {
        /// <summary>
        /// Holds LoadComb entries in output order. Convert inserts generated entries ahead of the
        /// entry that refers to them.
        /// </summary>
        protected ArrayList m_cmdData;
        public MgtCmdLoadComb(string cmdName, string cmdComment, string cmdDesc) : base(cmdName, cmdComment, cmdDesc)
        {
            m_cmdData = new ArrayList();
        }

        /// <summary>
        /// 하중조합 데이터를 '명령어' 리스트에 요소로 추가
        /// </summary>
        /// <param name="lc"></param>
        public void addLoadComb(LoadComb lc)
        {
            LoadComb m = new LoadComb(lc);

            m_cmdData.Add(m);
        }

        /// <summary>
        /// 특정 이름에 대해 '명령어' 리스트에 있는 요소의 수를 구하여 중복되지 않는 이름을 생성하기 위함
        /// </summary>
        /// <param name="sCombName"></param>
        /// <returns></returns>
        public int getCountOfKindOfCombName(string sCombName)
        {
            // Starts at 1, so the result is the next free suffix. With sLCB1 and sLCB2 stored,
            // "sLCB" gives 3.
            int nCount = 1;
            foreach (LoadComb lc in m_cmdData)
            {
                // This is a substring test, so any stored name containing the prefix anywhere is
                // counted.
                if (lc.sName.Contains(sCombName))
                    nCount++;
            }

            return nCount;
        }

        /// <summary>
        /// 하중조합 이름을 형식에 맞는 set의 이름으로 반환 E.g LCBS2, LCBF4 의 형식으로 저장됨;
        /// </summary>
        /// <param name="lcType"></param>
        /// <param name="sRevitLoadCaseName"></param>
        /// <returns></returns>
        string getFormalCombName(LoadCombType lcType, string sRevitLoadCaseName)
        {
            // Returned when no entry of the same type has this Revit name.
            string formalCombName = "NonNorbeviaLoadComb";
            foreach (LoadComb everyLoadComb in m_cmdData)
            {
                string loadCaseName = string.Empty;

                if (lcType != everyLoadComb.lcType)
                    continue;

                // writeCmd appends ": factors" to sDesc of entries it has already handled. Cutting
                // at the first ':' recovers the Revit name for those entries too.
                if (everyLoadComb.sDesc.IndexOf(':') != -1)
                {
                    loadCaseName =
                        everyLoadComb.sDesc.Substring(0, everyLoadComb.sDesc.IndexOf(':'));
                }
                else
                {
                    loadCaseName = everyLoadComb.sDesc;
                }
                
                if (loadCaseName == sRevitLoadCaseName)
                {
                    formalCombName = everyLoadComb.sName;
                    break;
                }
            }

            return formalCombName;
        }

        /// <summary>
        /// 리비트 모델에서 하중조합 데이터를 추출하여 하중조합 명령어 생성
        /// 현재 프로젝트에 정의된 하중조합 요소를 검색하여 MgtCmdLoadComb에 추가
        /// </summary>
        public override void Convert()
        {
            // Fills m_cmdData from every LoadCombination in the document. It then adds copies of
            // combinations that are referenced under one usage but exist only under another.
            FilteredElementCollector collector = new FilteredElementCollector(ExCmdRvt2DALVITIX.RvtDoc);  
            
            foreach (Element e in collector.OfClass(typeof(LoadCombination)).ToElements())
            {
                LoadCombination lCombination = e as LoadCombination;
                if (null == lCombination)
                {
                    continue;
                }
                this.getLoadCombination(lCombination);
            }

            // Gaps are collected before anything is inserted, because an ArrayList throws if it
            // changes while being enumerated.
            List<Tuple<LoadComb, int>> deficientLoadCombs = new List<Tuple<LoadComb, int>>();
            //STEEL(), CONCRETE로 이루어진 하중조합의 경우 그에 대응하는 FOOTING, SRC 하중조합이
            //Revit에 존재하지 않을 수 있음; 해당 경우 읽어들인 하중조합을 조건에 맞게 조정
            foreach (LoadComb lCombination in m_cmdData)
            {
                //fCoef, sCoef 모두 LCB가 있을 경우엔 문제없이 데이터가 입력되기 때문에 넘어감;
                for (int loadComponentIndex = 0; loadComponentIndex < lCombination.arsAnals.Length; loadComponentIndex++)
                {

                    // Only components that refer to another combination can lack a counterpart.
                    if (lCombination.arsAnals[loadComponentIndex].Contains("CB"))
                    {
                        bool isCorrespondDefinitionExisted = false;
                        foreach (LoadComb innerLC in m_cmdData)
                        {
                            // A reference is satisfied only by an entry of the same type whose
                            // sDesc is the referenced Revit name.
                            if (lCombination.lcType == innerLC.lcType
                                &&
                                lCombination.arsLCNames[loadComponentIndex] == innerLC.sDesc)
                            {
                                isCorrespondDefinitionExisted = true;
                                break;
                            }
                        }

                        if (!isCorrespondDefinitionExisted)
                        {
                            deficientLoadCombs.Add(
                                new Tuple<LoadComb, int>(lCombination,loadComponentIndex)
                                );
                        }
                    }
                }
            }

            foreach (var lcInfo in deficientLoadCombs)
            {
                LoadComb lCombination = lcInfo.Item1;
                int deficientLoadCombinationIndex = lcInfo.Item2;
                //앞서 다른 참조로 이미 복사한 하중조합이면 다시 만들지 않음
                if (m_cmdData.Cast<LoadComb>().Any(innerLC => lCombination.lcType == innerLC.lcType && lCombination.arsLCNames[deficientLoadCombinationIndex] == innerLC.sDesc))
                    continue;

                LoadComb correspondLC = null;
                foreach (LoadComb innerLC in m_cmdData)
                {
                    // A different type with the same sDesc is the same Revit combination read
                    // under another usage. Its components become the template for the missing
                    // entry.
                    if (lCombination.lcType != innerLC.lcType &&
                        lCombination.arsLCNames[deficientLoadCombinationIndex] == innerLC.sDesc)
                    {
                        correspondLC = innerLC;
                        break;
                    }
                }

                
                if (correspondLC != null)
                {
                    //조건에 맞게 하중조합 adjust;
                    LoadComb newLoadCombination = new LoadComb();
                    newLoadCombination.lcType = lCombination.lcType; //change type
                    //ACTIVE INACTIVE SERVICE STRENGTH
                    newLoadCombination.active = correspondLC.active;
                    // The mapping keeps the state vocabulary of the target type: SERVICE↔ACTIVE
                    // and STRENGTH↔INACTIVE.
                    if (newLoadCombination.lcType == LoadCombType.FDN || newLoadCombination.lcType == LoadCombType.GEN)
                    {
                        if (newLoadCombination.active == "SERVICE")
                            newLoadCombination.active = "ACTIVE";
                        else if (newLoadCombination.active == "STRENGTH")
                            newLoadCombination.active = "INACTIVE";
                    }
                    else if (newLoadCombination.active == "ACTIVE")
                        newLoadCombination.active = "SERVICE";
                    else if (newLoadCombination.active == "INACTIVE")
                        newLoadCombination.active = "STRENGTH";

                    newLoadCombination.bES = correspondLC.bES;
                    string loadCombinationName = getLoadCombinationName(newLoadCombination.lcType);

                    // The numbering shares the prefix count with entries read from Revit, e.g. a
                    // third "fLCB" entry becomes fLCB3.
                    newLoadCombination.sName = loadCombinationName + getCountOfKindOfCombName(loadCombinationName);

                    newLoadCombination.iType = lCombination.iType;
                    // Values are copied slot by slot, so the new entry does not share arrays with
                    // correspondLC.
                    newLoadCombination.ardFactors = new double[correspondLC.ardFactors.Length];
                    newLoadCombination.arsLCNames = new string[correspondLC.arsLCNames.Length];
                    newLoadCombination.arsAnals = new string[correspondLC.arsAnals.Length];
                    for (int j = 0; j < correspondLC.ardFactors.Length; j++)
                    {
                        newLoadCombination.ardFactors[j] = correspondLC.ardFactors[j];
                        newLoadCombination.arsLCNames[j] = correspondLC.arsLCNames[j];
                        newLoadCombination.arsAnals[j] = correspondLC.arsAnals[j];
                    }

                    newLoadCombination.sDesc = correspondLC.sDesc;


                    //add a new loadcombination
                    //m_cmdData에서 old stl loadcomb name으로 찾고
                    //새롭게 정의된 loadcomb을 바로 앞에 추가
                    int nCurLoadCombIdx = 0;
                    // The new entry is placed just before its referencing combination, so it is
                    // written out before being used. If that name is not found, the index stays 0
                    // and the entry goes first.
                    for (int i = 0; i < m_cmdData.Count; ++i)
                    {
                        if (((LoadComb)(m_cmdData[i])).sName == lCombination.sName)
                        {
                            nCurLoadCombIdx = i;
                            break;
                        }
                    }
                    m_cmdData.Insert(nCurLoadCombIdx, newLoadCombination);
                }
            }
        }

        /// <summary>
        /// lcType에 따른 하중조합의 이름(접두어) 생성
        /// </summary>
        /// <param name="lcType">하중조합의 유형</param>
        /// <returns>하중조합 이름에 사용될 접두어</returns>
        string getLoadCombinationName(LoadCombType lcType)
        {
            switch (lcType)
            {
                case LoadCombType.STEEL:
                    return "sLCB";
                case LoadCombType.CONC:
                    return "cLCB";
                case LoadCombType.SRC:
                    return "rLCB";
                case LoadCombType.FDN:
                    return "fLCB";
                case LoadCombType.GEN:
                    return "gLCB";
                default:
                    return "";
            }
        }
        /// <summary>
        /// 하중조합 요소에 대한 정보 검색
        /// </summary>
        private void getLoadCombination(LoadCombination lcb)
        {
            // A combination with no usage produces no entry at all.
            IList<ElementId> cats = lcb.GetUsageIds();

            if (cats.Count == 0)
            {
                return;
            }

            // One lc object is reused for every usage. addLoadComb stores a copy each time.
            LoadComb lc = new LoadComb();
            lc.active = "SERVICE";
            if (lcb.State == LoadCombinationState.Ultimate)
            {
                lc.active = "STRENGTH";
            }

            lc.bES = false;

            string sAnal = string.Empty;

            for (int i = 0; i < cats.Count; i++)
            {
                ElementId id = cats[i];
                //용도마다 상태를 다시 정함: 앞의 FOOTING, 일반 용도의 ACTIVE/INACTIVE가 STEEL, CONCRETE, SRC로 넘어가지 않게
                lc.active = lcb.State == LoadCombinationState.Ultimate ? "STRENGTH" : "SERVICE";

                // Matching is on the upper-cased usage name. Any name other than these four
                // becomes GEN.
                string sCatName = ExCmdRvt2DALVITIX.RvtDoc.GetElement(id).Name.ToUpper();

                switch (sCatName)
                {
                    case "STEEL":
                        lc.lcType = LoadCombType.STEEL;
                        lc.sName = "sLCB" + getCountOfKindOfCombName("sLCB");
                        sAnal = "CBS";
                        break;
                    case "CONCRETE":
                        lc.lcType = LoadCombType.CONC;
                        lc.sName = "cLCB" + getCountOfKindOfCombName("cLCB");
                        sAnal = "CBC";
                        break;
                    case "SRC":
                        lc.lcType = LoadCombType.SRC;
                        lc.sName = "rLCB" + getCountOfKindOfCombName("rLCB");
                        sAnal = "CBR";
                        break;
                    case "FOOTING":
                        lc.active = "ACTIVE";
                        if (lcb.State == LoadCombinationState.Ultimate)
                        {
                            lc.active = "INACTIVE";
                        }

                        lc.lcType = LoadCombType.FDN;
                        lc.sName = "fLCB" + getCountOfKindOfCombName("fLCB");
                        sAnal = "CBF";
                        break;
                    default:
                        lc.active = "ACTIVE";
                        if (lcb.State == LoadCombinationState.Ultimate)
                        {
                            lc.active = "INACTIVE";
                        }

                        lc.lcType = LoadCombType.GEN;
                        lc.sName = "gLCB" + getCountOfKindOfCombName("gLCB");
                        sAnal = "CB";
                        break;
                }
                lc.iType = (int)lcb.Type;

                lcb.GetCaseAndCombinationIds();
                IList<LoadComponent> lcbCmpnts = lcb.GetComponents();

                // Fresh arrays on every pass keep the stored copies of different usages from
                // sharing arrays.
                lc.ardFactors = new double[lcbCmpnts.Count];
                lc.arsLCNames = new string[lcbCmpnts.Count];
                lc.arsAnals = new string[lcbCmpnts.Count];

                for (int j = 0; j < lcbCmpnts.Count; j++)
                {
                    LoadComponent lCmpnt = lcbCmpnts[j];
                    Element eLDCombOrCase = ExCmdRvt2DALVITIX.RvtDoc.GetElement(lCmpnt.LoadCaseOrCombinationId);

                    lc.ardFactors[j] = lCmpnt.Factor;
                    lc.arsLCNames[j] = eLDCombOrCase.Name;
                    // A name known as a static load case gets "ST"; otherwise the component is
                    // taken as a combination and gets this usage's "CB…" code.
                    lc.arsAnals[j] = ExptDatabase.cmdSTLDCase.isLoadCaseName(lc.arsLCNames[j]) ? "ST" : sAnal;
                }

                lc.sDesc = lcb.Name;

                // Emits one entry per usage, so a combination used for both steel and footing
                // yields an sLCB and an fLCB entry with the same sDesc.
                addLoadComb(lc);
            }

            return;
        }

        /// <summary>
        /// 리비트에서 추출한 모델 데이터로 NORBEVIA/GEN 입력명령어 생성
        /// </summary>
        /// <param name="sb"></param>
        public override void writeCmd(ref StringBuilder sb)
        {
            if (m_cmdData.Count == 0)
            {
                return;
            }

            // 하중조합 명령어
            //*LOADCOMB      ; Load Combinations
            //; NAME, TYPE, ACTIVE, [FACT-CASE] or
            //; NAME, TYPE, ACTIVE, [FACT-COMB] or
            //; NAME, TYPE, ACTIVE, GEN-TYPE, ITYPE, , [OPER],[rELOAD LIST#],[ELOAD CASE]
            //CB37  , STEEL , ACTIVE, 0, 0, , LCB{dSFS, 1.4; dSFS, 0.9;}

            //                   *********       주의!! Include all possible load combinations    *********

            //nTYPE : 1 - User combination	2 - Add to default combination    3 - Overwrite default combination                                                                           

            //iTYPE : for TYPE GEN	1(P : LL-ALV + 0.5LL-STO + 1.5WL + 0.5SL + 1.5LPF)	2(P : LL-ALV + 0.5LL-STO + 1.5WL + 0.5SL)                                                 
            //	3(P : LL-ALV + 0.5LL-STO + 1.0WL + 0.5SL)	4(P : 1.7SL + 1.7LPF)                                                                                                           
            //	5(F : 1.0D + 0.75L + 0.75Lr + 0.75W + 0.75R)   6(F : 1.0D + 0.75L + 0.75(Lr|S|R) + 0.5W)                                                                          

            //IBC  AMERICA:  m_strCodeName은 1:IBC, 2:UBC97, 3:UBC94, 4:NBCC05
            //					우리나라:  m_strCodeName은  5:KBC2009  6: KBC2005

            //				GEN>입력>1.하중데이터>2.하중조합>코드별 하중조합	
            //GB,KR,CN,RU,TW
            //DL+EQ1.0 
            //LL+EQ1.0 
            //DL+WIN1.6 
            //EQ1.0+DL 
            //EQ1.0+LL 
            //DL+WI1.6 
            //0.75LL+0.75EQ+0.75WI

            //EU:(ENV)  DL+(EQ , WI) + LL,LL+(EQ , WI) + DL,DL + LL? + 0.5(EQ,WI),LL+ 0.2 +0.5(EQ,WI)
            //			(SE)  (max=EQ,WI)max(DL+LL); max(DL+50%LL+100%max(EQ,WI))

            //AMERICAN : (ASD) D, D + L, D + 0.75L + 0.75(Lr or S or R), D + (0.6W or 0.7E), D + 0.75L + 0.75(Lr or S or R) + 0.75(0.6W), D + 0.75L + 0.75(Lr or S or R) + 0.75(0.7E), 0.6D + 0.6W,  0.6D + 0.7E
            //                   (EXPT-NTL) 1.4D, 1.2D+1.6(Lr or S or R)+(0.5L or 0.8W),1.2D+1.6L+(0.5Lr or 0.5S or 0.5R or 0.8W), 1.2D+1.6W+0.5L+0.5(Lr or S or R), 1.2D+1.0E+0.5L+0.2S,0.9D+1.6W,0.9D+1.0E  

            sb.AppendFormat(new CultureInfo("en-US"), "*{0}  ; {1}\n", m_cmdName, m_cmdComment);
            sb.Append(m_cmdDesc + "\n");

            IEnumerator myEnumerator = m_cmdData.GetEnumerator();
            ArrayList revisedCmdData = new ArrayList();
            while (myEnumerator.MoveNext())
            {
                LoadComb lc = (LoadComb)myEnumerator.Current;
                
                // lc is the stored object, so the sDesc and arsLCNames changes below persist in
                // m_cmdData.
                StringBuilder revisedDescSb = new StringBuilder(lc.sDesc);
                for (int i = 0; i < lc.arsAnals.GetLength(0); ++i)
                {
                    // A Revit combination name is replaced by the exported name of the same-type
                    // entry, as produced by getFormalCombName.
                    if (lc.arsAnals[i].Contains("CB"))
                    {
                        //CBS, CBC, CBR, CBF;
                        lc.arsLCNames[i] = getFormalCombName(lc.lcType, lc.arsLCNames[i]);
                    }

                    // Factors 1.2 and 1.6 on DL and LL turn "D1" into "D1:   1.2DL +   1.6LL".
                    revisedDescSb.Append(string.Format(new CultureInfo("en-US"), "{0}  {1}{2}",
                        i == 0 ? ": " : " + ", lc.ardFactors[i], lc.arsLCNames[i]));
                }

                lc.sDesc = revisedDescSb.ToString();

                revisedCmdData.Add(lc);
            }



            myEnumerator = revisedCmdData.GetEnumerator();
            while (myEnumerator.MoveNext())
            {
                LoadComb lc = (LoadComb)myEnumerator.Current;

                string revisedLoadCombinationDesc = Utils.GetMgtLoadCombinationDesc(lc.sDesc);

                // Writes the header row. The 0 fills the GEN-TYPE field of the format described
                // above.
                sb.AppendFormat(new CultureInfo("en-US"), "   NAME={0},  {1},  {2},  {3},   {4},  {5}\n",
                    lc.sName, lc.lcType.ToString(), lc.active, 0, lc.iType,
                    revisedLoadCombinationDesc);

                for (int i = 0; i < lc.arsAnals.GetLength(0); i++)
                {
                    // Writes components as "   ST, DL, 1.2,  ST, LL, 1.6" on the same line as the
                    // header row. en-US keeps '.' as the decimal separator.
                    sb.AppendFormat(new CultureInfo("en-US"), "{0}  {1}, {2}, {3}",
                        i == 0 ? " " : ",", lc.arsAnals[i], lc.arsLCNames[i], lc.ardFactors[i]
                        );
                }
                sb.Append("\n");
            }

            sb.Append("\n");
        }
    }
}
