/*
 * Runs the platform command that updates the open model from two model files picked in a dialog.
 * The IExternalCommand class only forwards to ExCmdDALVITIX2Rvt. That class opens one transaction
 * and stores the UI application, document and main-window handle in static fields that other code
 * can reach. It then sends Trace output to the chosen log file, loads both files into ImptDatabase
 * and runs RvtUpdater. Each exit path either rolls the transaction back (on cancel or any failure)
 * or commits it once the summary has been logged and shown.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Diagnostics;
using System.Globalization;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.Attributes;
using DALVITIX.G2R;

namespace DALVITIX
{
    /// <summary>
    /// Manual transaction mode means the platform opens no transaction for this command, so Execute
    /// below must start and end its own.
    /// </summary>
    [Regeneration(RegenerationOption.Manual)]
    [Transaction(TransactionMode.Manual)]
    public class ExCmdCiv2Rvt : IExternalCommand
    {
        public Result Execute(ExternalCommandData RvtExtCmdData, ref string message, ElementSet elements)
        {
            ExCmdDALVITIX2Rvt cmd = new ExCmdDALVITIX2Rvt();

            return cmd.Execute(RvtExtCmdData, ref message, elements);
        }
    }

    public class ExCmdDALVITIX2Rvt
    {
        internal static Autodesk.Revit.UI.UIApplication RvtUIApp;
        internal static Autodesk.Revit.UI.UIDocument RvtUIDoc;
        internal static Document RvtDoc;
        internal static Transaction myTransaction;
        internal static JtWindowHandle JtHndle;
        internal static CultureInfo Culture;
        internal static ExportMgtProgressForm ProgressForm;


        public Result Execute(ExternalCommandData revit, ref string message, ElementSet elements)
        {
            // Started before the dialog so that every later model change falls inside this one
            // transaction; each return below has to end it with RollBack or Commit.
            myTransaction = new Transaction(revit.Application.ActiveUIDocument.Document, "Update Model from norbevia Civil");
            myTransaction.Start();

            // Fixed to en-US whatever the machine's locale is, so code that formats or parses
            // numbers with this field sees the same separators on every machine.
            Culture = new CultureInfo("en-US");
            ProgressForm = new ExportMgtProgressForm();



            RvtUIApp = revit.Application;
            RvtUIDoc = RvtUIApp.ActiveUIDocument;
            RvtDoc = RvtUIDoc.Document;
            ExCmdRvt2DALVITIX.RvtDoc = null; // Rvt.Query.Family.GetCurDoc would take the document of an earlier export
            JtHndle = new JtWindowHandle(RvtUIApp.MainWindowHandle);

            // The UI culture must be set first, because initializeRevitString reads it to pick the
            // resource DLL.
            LocalizationUtilities.setUICulturePerRegistrySetting();
            LocalizationUtilities.initializeRevitString();

            StartImportMgtForm OpenForm = new StartImportMgtForm();
            if (OpenForm.ShowDialog() != System.Windows.Forms.DialogResult.OK)
            {
                myTransaction.RollBack();
                return Result.Cancelled;
            }

            string originalMgtFilePath = OpenForm.RevitModelFile;
            string revisedMgtFilePath = OpenForm.NorbeviaModelFile;
            string logfilepath = OpenForm.LogFile;

            ExCmdRvt2DALVITIX.LogFileName = logfilepath;
            // Clearing the listeners first sends Trace output only to the log file and not to any
            // listener registered earlier.
            Trace.Listeners.Clear();

            TextWriterTraceListener DefTrace = new TextWriterTraceListener(logfilepath);
            Trace.Listeners.Add(DefTrace);

            Trace.WriteLine(string.Format("{0:G} {1}", System.DateTime.Now.ToString(), RevitMgtText.StartUpdateRevit));

            ProgressForm.Text = RevitMgtText.ImportMgtAndUpdateRevit;
            ProgressForm.ProgressBarLableTitle = RevitMgtText.UpdateRevitModel;

            // The database keeps its data in static properties that outlive a single command run,
            // so it is reset here before the new files are read.
            ImptDatabase.instance.Initialize();

            RvtUpdater revitUpdater = new RvtUpdater();

            // Short-circuit order: the revised file is read only if the original was read, and the
            // updater runs only if both reads succeed. A false from any step rolls back every
            // change.
            if (!ImptDatabase.instance.ReadMgtOriginal(originalMgtFilePath) || !ImptDatabase.instance.ReadMgtRevised(revisedMgtFilePath)
                || revitUpdater.Run() == false)
            {
                Trace.WriteLine(string.Format("{0:G} {1}\n", System.DateTime.Now.ToString(), RevitMgtText.FailUpdateRevit));
                // Closes the log listener so the file is released before the command returns.
                Trace.Close();
                myTransaction.RollBack();
                return Result.Failed;
            }

            ExportSummaryForm SummaryForm = new ExportSummaryForm();
            SummaryForm.Text = RevitMgtText.UpdateSummary;
            string[] msg = revitUpdater.BuildUpdateSummary();

            Trace.WriteLine(string.Format("\r\n{0}", RevitMgtText.UpdateSummary + ":"));
            foreach (var s in msg)
            {
                Trace.WriteLine(string.Format("    {0}", s));
            }

            Trace.WriteLine(string.Format("{0:G} {1}\n", System.DateTime.Now.ToString(), RevitMgtText.FinishUpdateRevit));
            Trace.Flush();
            Trace.Close();

            SummaryForm.updateSummaryInfo(msg);
            SummaryForm.TopMost = false;
            // Shown modeless, with the main window as owner, so Execute goes on and commits while
            // the form stays open.
            SummaryForm.Show(JtHndle);


            myTransaction.Commit();
            return Result.Succeeded;
        }
    }

    class MgtTraceListener : TextWriterTraceListener
    {
        public MgtTraceListener(String traceFileName) : base(traceFileName) { }
        /// <summary>
        /// Only WriteLine is overridden, so text sent through Write gets no time prefix.
        /// </summary>
        public override void WriteLine(string message)
        {
            base.WriteLine(string.Format("{0}: {1}", DateTime.Now.ToString("M/d/yyyy hh:mm:ss tt"), message));
        }
    }
}
