using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Text;
using DALVITIX;

namespace Gen
{
    // export twin of DALVITIX.ImptDatabase: the MGT commands of one export run
    internal sealed class ExptDatabase
    {
        /// <summary>
        /// Every member here is static and is set only by Initialize. Until the singleton is first
        /// read, or Initialize is called, Convert and Export would find them null.
        /// </summary>
        internal static MgtCmdNode cmdNode { get; set; }
        internal static MgtCmdElement cmdElement { get; set; }
        internal static MgtCmdMaterial cmdMaterial { get; set; }
        internal static MgtCmdSection cmdSection { get; set; }
        internal static MgtCmdThickness cmdThickness { get; set; }
        internal static MgtCmdMember cmdMember { get; set; }
        internal static MgtCmdStory cmdStory { get; set; }
        internal static MgtCmdGridLine cmdGridLine { get; set; }
        internal static MgtCmdConstraint cmdConstraint { get; set; }
        internal static MgtCmdSpring cmdSpring { get; set; }
        internal static MgtCmdRigidLink cmdRigidLink { get; set; }
        internal static MgtCmdFrameRls cmdFrameRls { get; set; }
        internal static MgtCmdSTLDCase cmdSTLDCase { get; set; }
        internal static MgtCmdConLoad cmdConLoad { get; set; }
        internal static MgtCmdBeamLoad cmdBeamLoad { get; set; }
        internal static MgtCmdPressure cmdPressure { get; set; }
        internal static MgtCmdFloadType cmdFloadType { get; set; }
        internal static MgtCmdFloorLoad cmdFloorLoad { get; set; }
        internal static MgtCmdLoadComb cmdLoadComb { get; set; }
        /// <summary>
        /// Revit-to-GEN id pairs collected during Convert; Export writes them into *REVITMGTMAP.
        /// </summary>
        internal static List<IDMAP> IDs { get; set; }

        /// <summary>
        /// Convert opens this listener and only Export's finally block releases it, so the two are
        /// called as a pair.
        /// </summary>
        private static TextWriterTraceListener log;

        internal static ExptDatabase instance
        {
            get { return Nested.instance; }
        }

        class Nested
        {
            /// <summary>
            /// The empty static constructor keeps the type from being marked beforefieldinit. The
            /// instance is therefore created on the first read of Nested.instance and not earlier.
            /// </summary>
            static Nested() { }

            internal static readonly ExptDatabase instance = new ExptDatabase();
        }

        private ExptDatabase()
        {
            Initialize();
        }

        // the statics live on between command runs: every run starts empty
        internal void Initialize()
        {
            cmdNode = new MgtCmdNode("NODE", "Nodes", "; iNO, X, Y, Z");
            cmdElement = new MgtCmdElement("ELEMENT", "Elements",
                "; iEL, TYPE, iMAT, iPRO, iN1, iN2, ANGLE                  ; Frame\n" +
                "; iEL, TYPE, iMAT, iPRO, iN1, iN2, iN3, iN4, iSUB, iWID    ; Planar");
            cmdMaterial = new MgtCmdMaterial("MATERIAL", "Material",
                "; iMAT, TYPE, MNAME, SPHEAT, HEATCO, PLAST, TUNIT, bMASS, DAMPRATIO, [DATA]\n" +
                "; [DATA] : 1, DB, NAME, MNAME\n" +
                "; [DATA] : 2, ELAST, POISN, THERMAL, DEN, MASS\n" +
                "; [DATA] : 3, Ex, Ey, Ez, Tx, Ty, Tz, Sxy, Sxz, Syz, Pxy, Pxz, Pyz, DEN, MASS");
            cmdSection = new MgtCmdSection("SECTION", "Section",
                "; iSEC, TYPE, SNAME, [OFFSET], bSD, bWE, SHAPE, [DATA]\n" +
                "; [OFFSET] : OFFSET, iCENT, iREF, iHORZ, HUSER, iVERT, VUSER\n" +
                "; [DATA] : 1, DB, NAME or 2, D1, D2, D3, D4, D5, D6, D7, D8, D9, D10");
            cmdThickness = new MgtCmdThickness("THICKNESS", "Thickness", "; iTHK, TYPE, bSAME, THIK-IN, THIK-OUT, bOFFSET, OFFTYPE, OFFSET");
            cmdMember = new MgtCmdMember("MEMBER", "Member", "; iKey, ELEM, bREVERSE, AELEM1, AELEM2, ...");
            cmdStory = new MgtCmdStory("STORY", "Story", "; NAME, LEVEL, bFLDIAP");
            cmdGridLine = new MgtCmdGridLine("GRIDLINE", "Grid Lines", "; Name=NAME, X= and Y= coordinates");
            cmdConstraint = new MgtCmdConstraint("CONSTRAINT", "Supports", "; NODE_LIST, CONST(Dx,Dy,Dz,Rx,Ry,Rz), GROUP");
            cmdSpring = new MgtCmdSpring("SPRING", "Point Spring Supports",
                "; NODE_LIST, Type, SDx, SDy, SDz, SRx, SRy, SRz, GROUP, FROMTYPE, EFFAREA, Kx, Ky, Kz");
            cmdRigidLink = new MgtCmdRigidLink("ELASTICLINK", "Elastic Link",
                "; iNO, iNODE1, iNODE2, LINK, ANGLE, SDx, SDy, SDz, SRx, SRy, SRz, bSHEAR, DRy, DRz, GROUP");
            cmdFrameRls = new MgtCmdFrameRls("FRAME-RLS", "Beam End Release",
                "; ELEM_LIST, bVALUE, FLAG-i, Fxi, Fyi, Fzi, Mxi, Myi, Mzi          ; 1st line\n" +
                ";                    FLAG-j, Fxj, Fyj, Fzj, Mxj, Myj, Mzj, GROUP   ; 2nd line");
            cmdSTLDCase = new MgtCmdSTLDCase("STLDCASE", "Static Load Cases", "; LCNAME, LCTYPE, DESC");
            cmdConLoad = new MgtCmdConLoad("CONLOAD", "Nodal Loads", "; NODE_LIST, FX, FY, FZ, MX, MY, MZ");
            cmdBeamLoad = new MgtCmdBeamLoad("BEAMLOAD", "Element Beam Loads",
                "; ELEM_LIST, CMD, TYPE, DIR, bPROJ, [ECCEN], [VALUE], GROUP\n" +
                "; [ECCEN] : bECCEN, ECCDIR, I-END, J-END, bJ-END\n" +
                "; [VALUE] : D1, P1, D2, P2, D3, P3, D4, P4");
            cmdPressure = new MgtCmdPressure("PRESSURE", "Pressure Loads",
                "; ELEM_LIST, CMD, ETYP, LTYP, iEDGE, DIR, VX, VY, VZ, PU, P1, P2, GROUP             ; LTYP=EDGE\n" +
                "; ELEM_LIST, CMD, ETYP, LTYP, DIR, VX, VY, VZ, bPROJ, PU, P1, P2, P3, P4, GROUP     ; LTYP=FACE");
            cmdFloadType = new MgtCmdFloadType("FLOADTYPE", "Define Floor Load Type", "; NAME, DESC\n; LCNAME1, FLOAD1, bSBU1");
            cmdFloorLoad = new MgtCmdFloorLoad("FLOORLOAD", "Floor Loads", "; LTNAME, iDIST, DIR, bPROJ, DESC, GROUP, NODE1, ..., NODEn");
            cmdLoadComb = new MgtCmdLoadComb("LOADCOMB", "Combinations",
                "; NAME=NAME, KIND, ACTIVE, bES, iTYPE, DESC      ; line 1\n" +
                "; ANAL1, LCNAME1, FACT1, ...                     ; from line 2");
            IDs = new List<IDMAP>();
        }

        // reads supports, links, releases, loads ... from the Revit model; the mesh (nodes, elements, properties) exists already
        internal static void Convert()
        {
            log = new TextWriterTraceListener(ExCmdRvt2DALVITIX.LogFileName);
            Trace.Listeners.Add(log);
            Trace.WriteLine(string.Format("{0:G} Start sending the Revit model: {1}", DateTime.Now, ExCmdRvt2DALVITIX.MgtFileName));

            // load cases before combinations; commands adding nodes before Export numbers them
            MgtCmdBase[] order = { cmdStory, cmdGridLine, cmdSTLDCase, cmdConstraint, cmdSpring, cmdRigidLink, cmdFrameRls,
                                   cmdConLoad, cmdBeamLoad, cmdPressure, cmdFloorLoad, cmdLoadComb };
            // A failing command is logged and skipped while the remaining commands still convert.
            // The run goes on, and the file then lacks that command's rows.
            foreach (MgtCmdBase cmd in order)
            {
                try
                {
                    cmd.Convert();
                }
                catch (Exception ex)
                {
                    Trace.WriteLine(string.Format("{0:G} *{1}: {2}", DateTime.Now, cmd.CommandName, ex));
                }
            }
        }

        // writes the .mct and the .rmg (the same text plus *REVITMGTMAP, which the import reads from the original file)
        internal static void Export()
        {
            StringBuilder sb = new StringBuilder();
            try
            {
                // Node numbers are fixed here, after Convert has added its nodes. The element
                // shape check reads them through cmdNode, so this call has to come first.
                cmdNode.CreateNodeNumberDictionary();
                cmdElement.checkElementShapes(cmdNode);

                // The unit header comes before every command. Heat and temperature units are
                // always KJ and C, whatever the Revit units are.
                sb.AppendFormat("*UNIT    ; Unit System\n; FORCE, LENGTH, HEAT, TEMPER\n   {0}, {1}, KJ, C\n\n",
                    ExCmdRvt2DALVITIX.UnitFactor.ForceUnit, ExCmdRvt2DALVITIX.UnitFactor.LengthUnit);

                // each writer once: MgtCmdMaterial and MgtCmdLoadComb change their data while writing
                MgtCmdBase[] order = { cmdNode, cmdElement, cmdMaterial, cmdSection, cmdThickness, cmdMember, cmdStory, cmdGridLine,
                                       cmdConstraint, cmdSpring, cmdRigidLink, cmdFrameRls, cmdSTLDCase, cmdConLoad, cmdBeamLoad,
                                       cmdPressure, cmdFloadType, cmdFloorLoad, cmdLoadComb };
                foreach (MgtCmdBase cmd in order)
                    cmd.writeCmd(ref sb);

                WriteDomains(sb);
                Trace.WriteLine(string.Format("{0:G} Finished sending the Revit model", DateTime.Now));
            }
            finally
            {
                Trace.Flush();
                if (log != null)
                {
                    Trace.Listeners.Remove(log);
                    log.Close();
                    log = null;
                }
            }

            // *ENDDATA goes only into the written string and not into sb. The .rmg text therefore
            // carries on from the same point and ends with its own *ENDDATA after the map.
            File.WriteAllText(ExCmdRvt2DALVITIX.MgtFileName, sb.ToString() + "*ENDDATA\n", Encoding.Default);

            sb.Append("*REVITMGTMAP    ; Revit-MGT ID map\n; REVIT_ID, GEN_ID, TYPE\n");
            // Rows are compared as formatted text. An identical Revit id, GEN id and type is
            // written once, but the same pair under another type still gets its own row.
            HashSet<string> rows = new HashSet<string>();
            foreach (IDMAP id in IDs)
            {
                // The invariant culture keeps the ids free of locale digit grouping.
                string row = string.Format(CultureInfo.InvariantCulture, "   {0}, {1}, {2}\n", id.revit.Value, id.gen, id.type);
                if (rows.Add(row))
                    sb.Append(row);
            }
            sb.Append("\n*ENDDATA\n");
            File.WriteAllText(ExCmdRvt2DALVITIX.RmgFileName, sb.ToString(), Encoding.Default);
        }

        // plate domains of the meshed panels (Member2D.Write*); nothing reads them back
        private static void WriteDomains(StringBuilder sb)
        {
            StringBuilder dom = new StringBuilder(), sub = new StringBuilder(), elem = new StringBuilder();
            // Domain numbers are the position in ListMember plus one, not a count of panels. For
            // [Member1D, Member2D, Member2D] the panels get 2 and 3.
            for (int i = 0; i < ExCmdRvt2DALVITIX.ListMember.Count; i++)
            {
                Member2D m = ExCmdRvt2DALVITIX.ListMember[i] as Member2D;
                if (m == null)
                    continue;
                m.WriteMainDomain(i + 1, ref dom);
                m.WriteSubDomain(i + 1, ref sub);
                m.WriteDomainElements(i + 1, cmdElement, ref elem);
            }
            // Without main domain text, none of the three domain sections is written.
            if (dom.Length == 0)
                return;

            sb.Append("*DOMAIN  ; Domain\n; NAME, iTYPE, iMAT, iTHK, iSUB\n").Append(dom).Append("\n");
            sb.Append("*SUBDOMAIN  ; Sub-Domain\n; iSUB, NAME, ETYPE, ..., DOMAIN, ...\n").Append(sub).Append("\n");
            sb.Append("*DOMAIN-ELEM  ; Domain Elements\n; iEL, ..., iSUB, NAME\n").Append(elem).Append("\n");
        }
    }
}
