/*
 * Holds the comparison data for one update run. Each model file is read in full, split into lines,
 * and handed in turn to a set of parsers whose results sit in static properties. A single instance
 * is built lazily through the nested holder class. Because the properties are static, the instance
 * mostly gives access to Initialize and the read methods. ExCmdDALVITIX2Rvt calls Initialize, then
 * ReadMgtOriginal, then ReadMgtRevised. Each read method logs any exception and returns false
 * instead of throwing.
 */
using System.Text;
using DALVITIX.G2R;

namespace DALVITIX
{
    sealed class ImptDatabase
    {
        /// <summary>
        /// Shared by the readers and by code outside this class. Initialize replaces every object
        /// outright, so references taken before a reset keep pointing at the old objects.
        /// </summary>
        internal static MgtCompareID IDs { get; set; }
        internal static MgtCompareNode Nodes { get; set; }
        internal static MgtCompareElement Elems { get; set; }
        internal static MgtCompareMaterial Materials { get; set; }
        internal static MgtCompareStory Stories { get; set; }
        internal static MgtCompareSTLoadcase Loadcases { get; set; }
        internal static MgtCompareUnit Units { get; set; }
        internal static MgtCompareMember Members { get; set; }
        internal static GenSectDict OriginalSections { get; set; }
        internal static GenThickDict OriginalThicknesses { get; set; }
        internal static GenSectDict RevisedSections { get; set; }
        internal static GenMatlDict RevisedMaterials { get; set; }
        internal static GenThickDict RevisedThicknesses { get; set; }

        internal static ImptDatabase instance
        {
            get { return Nested.instance; }
        }

        /// <summary>
        /// The explicit static constructor stops the runtime from running the field initializer
        /// early, so the instance is built on the first read of ImptDatabase.instance, and only
        /// once.
        /// </summary>
        class Nested
        {
            static Nested() { }

            internal static readonly ImptDatabase instance = new ImptDatabase();
        }

        private ImptDatabase()
        {
            Initialize();
        }

        /// <summary>
        /// Replaces each container with an empty one. Called by the constructor and again at the
        /// start of each command run, to drop data left from an earlier run.
        /// </summary>
        internal void Initialize()
        {
            IDs = new MgtCompareID();
            Nodes = new MgtCompareNode();
            Elems = new MgtCompareElement();
            Materials = new MgtCompareMaterial();
            Stories = new MgtCompareStory();
            Loadcases = new MgtCompareSTLoadcase();
            Units = new MgtCompareUnit();
            Members = new MgtCompareMember();
            OriginalSections = new GenSectDict();
            OriginalThicknesses = new GenThickDict();
            RevisedSections = new GenSectDict();
            RevisedMaterials = new GenMatlDict();
            RevisedThicknesses = new GenThickDict();
        }

        public bool ReadMgtOriginal(string filename)
        {
            EnLib oldMgtLib = new EnLib();
            int iRead = 0;

            try
            {
                iRead = oldMgtLib.EnFileOpenReadMode(filename);

                StringBuilder sText = oldMgtLib.EnFileReadToEnd(iRead);

                // The file is closed before parsing starts, so an exception thrown by a parser
                // does not leave it open.
                oldMgtLib.EnFileClose(iRead);

                string seps = "\r\n";
                // Splitting on the separate characters '\r' and '\n' means a CRLF pair leaves an
                // empty entry between two lines; for example, "A\r\nB" gives "A", "", "B".
                string[] lineStr = sText.ToString().Split(seps.ToCharArray());

                // Every parser receives the same array by ref, in this fixed order, so a parser
                // that reassigns the array changes what the later parsers see.
                IDs.ReadMgtOriginal(ref lineStr);
                Units.ReadMgtOriginal(ref lineStr);
                Members.ReadMgtOriginal(ref lineStr);
                Nodes.ReadMgtOriginal(ref lineStr);
                Elems.ReadMgtOriginal(ref lineStr);
                Materials.ReadMgtOriginal(ref lineStr);
                Stories.ReadMgtOriginal(ref lineStr);
                OriginalSections.ReadMGTCmd(ref lineStr);
                OriginalThicknesses.ReadMGTCmd(ref lineStr);
            }
            catch (System.Exception eMessage)
            {
                // Any exception, from file access or from any parser, is logged with a timestamp
                // and turned into false. Parsers that already ran keep what they read.
                string str = eMessage.ToString();
                System.Diagnostics.Trace.WriteLine(string.Format("{0:G} {1}", System.DateTime.Now.ToString(), str));
                oldMgtLib.EnFileClose(iRead);
                return false;
            }

            return true;
        }

        public bool ReadMgtRevised(string filename)
        {
            EnLib newMgtLib = new EnLib();
            int iRead = 0;

            try
            {
                iRead = newMgtLib.EnFileOpenReadMode(filename);

                StringBuilder sText = newMgtLib.EnFileReadToEnd(iRead);

                newMgtLib.EnFileClose(iRead);

                string seps = "\r\n";
                string[] lineStr = sText.ToString().Split(seps.ToCharArray());

                // Same pipeline as ReadMgtOriginal, filling the revised side of each container. It
                // does not touch IDs, and it also reads materials into RevisedMaterials.
                Units.ReadMgtRevised(ref lineStr);
                Members.ReadMgtRevised(ref lineStr);
                Nodes.ReadMgtRevised(ref lineStr);
                Elems.ReadMgtRevised(ref lineStr);
                Materials.ReadMgtRevised(ref lineStr);
                Stories.ReadMgtRevised(ref lineStr);
                RevisedSections.ReadMGTCmd(ref lineStr);
                RevisedMaterials.ReadMGTCmd(ref lineStr);
                RevisedThicknesses.ReadMGTCmd(ref lineStr);
            }
            catch (System.Exception eMessage)
            {
                string str = eMessage.ToString();
                System.Diagnostics.Trace.WriteLine(string.Format("{0:G} {1}", System.DateTime.Now.ToString(), str));
                newMgtLib.EnFileClose(iRead);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Runs only the ID parser, over a separate file, filling IDs the same way ReadMgtOriginal
        /// does; all other containers are left as they are.
        /// </summary>
        public bool ReadIDMapping(string backupfilename)
        {
            EnLib idmapping = new EnLib();
            int iRead = 0;
            try
            {
                iRead = idmapping.EnFileOpenReadMode(backupfilename);
                StringBuilder sText = idmapping.EnFileReadToEnd(iRead);
                idmapping.EnFileClose(iRead);

                string seps = "\r\n";
                string[] lineStr = sText.ToString().Split(seps.ToCharArray());

                IDs.ReadMgtOriginal(ref lineStr);

            }
            catch (System.Exception eMessage)
            {
                string str = eMessage.ToString();
                System.Diagnostics.Trace.WriteLine(string.Format("{0:G} {1}", System.DateTime.Now.ToString(), str));
                idmapping.EnFileClose(iRead);
                return false;
            }

            return true;
        }
    }
}
