/*
 * Collects three paths for the import: the original .rmg model, the revised .mct model and the log
 * file. When the Revit document has been saved, the original model defaults to the document path
 * with its extension changed to .rmg. FillEmptyFiles then derives the other two paths, and it runs
 * again after browsing and when the original box loses focus. It fills empty boxes only, so typed
 * text is never overwritten. OK refuses to close unless all three trimmed paths are non-empty, and
 * callers read the trimmed paths through the properties.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace DALVITIX
{
    /// <summary>
    /// Start dialog of the import: original model (.rmg, written by the export), revised model (.mct) and log file
    /// </summary>
    internal class StartImportMgtForm : System.Windows.Forms.Form
    {
        private TextBox revitModelText;
        private TextBox norbeviaModelText;
        private TextBox logFileText;
        private Button revitModelBrowseBtn;
        private Button norbeviaModelBrowseBtn;
        private Button logFileBrowseBtn;
        private Button okBtn;
        private Button cancelBtn;

        public StartImportMgtForm()
        {
            InitializeComponent();
            this.Text = "Update Model from norbevia Civil";

            // defaults beside the Revit file, as the export writes them
            string path = ExCmdDALVITIX2Rvt.RvtDoc.PathName;
            // An unsaved document has an empty PathName, so all three boxes start empty.
            if (!String.IsNullOrEmpty(path))
            {
                revitModelText.Text = Path.ChangeExtension(path, ".rmg");
                FillEmptyFiles();
            }
        }

        public string RevitModelFile { get { return revitModelText.Text.Trim(); } }
        public string NorbeviaModelFile { get { return norbeviaModelText.Text.Trim(); } }
        public string LogFile { get { return logFileText.Text.Trim(); } }

        // the revised model and the log default to the name of the original model
        private void FillEmptyFiles()
        {
            // Nothing can be derived until there is an original model name.
            if (RevitModelFile == "") return;
            if (NorbeviaModelFile == "") norbeviaModelText.Text = Path.ChangeExtension(RevitModelFile, ".mct");
            // The log is named after the revised model, which the line above may have just set;
            // for example, C:\m\a.rmg gives C:\m\a.mct and then C:\m\a.log.
            if (LogFile == "") logFileText.Text = Path.ChangeExtension(NorbeviaModelFile, ".log");
        }

        private void Browse(TextBox box, string filter, string ext, bool mustExist)
        {
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.Filter = filter;
            dlg.DefaultExt = ext;
            // The original and revised models must exist, while the log file may be a new name.
            dlg.CheckFileExists = mustExist;
            dlg.FileName = box.Text;
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                box.Text = dlg.FileName;
                // Moving the caret to the end keeps the file name visible in a long path.
                box.SelectionStart = box.Text.Length;
                FillEmptyFiles();
            }
            dlg.Dispose();
        }

        private void revitModelBrowseBtn_Click(object sender, EventArgs e)
        {
            Browse(revitModelText, "RMG files(*.rmg)|*.rmg|All files(*.*)|*.*", "rmg", true);
        }

        private void norbeviaModelBrowseBtn_Click(object sender, EventArgs e)
        {
            Browse(norbeviaModelText, "MCT files(*.mct)|*.mct|All files(*.*)|*.*", "mct", true);
        }

        private void logFileBrowseBtn_Click(object sender, EventArgs e)
        {
            Browse(logFileText, "Log files(*.log)|*.log|All files(*.*)|*.*", "log", false);
        }

        private void okBtn_Click(object sender, EventArgs e)
        {
            // Uses the trimmed properties, so a box holding only spaces counts as empty.
            if (RevitModelFile == "" || NorbeviaModelFile == "" || LogFile == "")
            {
                MessageBox.Show(this, RevitMgtText.EnterNecessaryFileName);
                return;
            }
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        private void cancelBtn_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        /// <summary>
        /// The Leave handler fills the empty boxes as soon as a typed original path is left, before
        /// OK is pressed.
        /// </summary>
        private void InitializeComponent()
        {
            revitModelText = new TextBox { Name = "revitModelText", Location = new Point(150, 17), Size = new Size(330, 23), TabIndex = 1 };
            norbeviaModelText = new TextBox { Name = "norbeviaModelText", Location = new Point(150, 49), Size = new Size(330, 23), TabIndex = 4 };
            logFileText = new TextBox { Name = "logFileText", Location = new Point(150, 81), Size = new Size(330, 23), TabIndex = 7 };
            revitModelBrowseBtn = new Button { Name = "revitModelBrowseBtn", Text = "...", Location = new Point(486, 16), Size = new Size(30, 25), TabIndex = 2 };
            norbeviaModelBrowseBtn = new Button { Name = "norbeviaModelBrowseBtn", Text = "...", Location = new Point(486, 48), Size = new Size(30, 25), TabIndex = 5 };
            logFileBrowseBtn = new Button { Name = "logFileBrowseBtn", Text = "...", Location = new Point(486, 80), Size = new Size(30, 25), TabIndex = 8 };
            okBtn = new Button { Name = "okBtn", Text = "OK", Location = new Point(350, 120), Size = new Size(80, 27), TabIndex = 9 };
            cancelBtn = new Button { Name = "cancelBtn", Text = "Cancel", Location = new Point(436, 120), Size = new Size(80, 27), TabIndex = 10,
                DialogResult = DialogResult.Cancel };

            revitModelText.Leave += new EventHandler((s, e) => FillEmptyFiles());
            revitModelBrowseBtn.Click += new EventHandler(this.revitModelBrowseBtn_Click);
            norbeviaModelBrowseBtn.Click += new EventHandler(this.norbeviaModelBrowseBtn_Click);
            logFileBrowseBtn.Click += new EventHandler(this.logFileBrowseBtn_Click);
            okBtn.Click += new EventHandler(this.okBtn_Click);
            cancelBtn.Click += new EventHandler(this.cancelBtn_Click);

            this.ClientSize = new Size(528, 159);
            this.Controls.AddRange(new Control[] {
                new Label { Name = "revitModelLbl", Text = "Original model (*.rmg)", Location = new Point(12, 20), AutoSize = true, TabIndex = 0 },
                revitModelText, revitModelBrowseBtn,
                new Label { Name = "norbeviaModelLbl", Text = "Revised model (*.mct)", Location = new Point(12, 52), AutoSize = true, TabIndex = 3 },
                norbeviaModelText, norbeviaModelBrowseBtn,
                new Label { Name = "logFileLbl", Text = "Log file", Location = new Point(12, 84), AutoSize = true, TabIndex = 6 },
                logFileText, logFileBrowseBtn, okBtn, cancelBtn });
            this.AcceptButton = okBtn;
            this.CancelButton = cancelBtn;
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Name = "StartImportMgtForm";
        }
    }
}
