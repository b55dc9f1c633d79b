/*
 * Runs a modal export-settings dialog that gathers an .mct output path with a paired .rmg path,
 * force and length units, an export-scope flag and a slider value, and opens the section and
 * material mapping-rule dialogs. The two path boxes feed each other: leaving or browsing one can
 * fill the other with the same base name and the other extension. setDefaultUnits and
 * setInitialPath prefill the form. The OK handler confirms overwriting existing files and sets
 * DialogResult, after which the getters, export_all and GetTrackBarVal read the choices back. Unit
 * strings are turned into combo indexes and back through the ForceUnitItems and LengthUnitItems
 * enums.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Text;
using System.Windows.Forms;
using DALVITIX.R2G;

namespace DALVITIX{
    /// <summary>
    /// Builds a folder path under the user's roaming application-data directory, joined with
    /// literal backslashes. The section and material browse dialogs use its GenSectionDB subfolder
    /// as their start directory.
    /// </summary>
    internal class NorbeviaCommonAppDataPath{
        internal static string Location{
            get{
                string appData = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                string productFolder = "Norbevia Link for Revit 2024(Civil)";
                return appData + @"\MIDAS\" + productFolder;
            }
        }
    }
    internal class ExCmdDllPath{
        internal static string Location{
            get{
                // CodeBase is a file URI rather than a plain path, so Uri.LocalPath converts it to
                // a file-system path before FileInfo extracts the containing directory.
                System.IO.FileInfo fi = new System.IO.FileInfo(new Uri(System.Reflection.Assembly.GetExecutingAssembly().CodeBase).LocalPath);

                return fi.DirectoryName;
            }
        }
    }
    /// <summary>
    /// Summary description for MgtForm.
    /// </summary>
    internal class StartExportMgtForm : System.Windows.Forms.Form
    {
        /// <summary>
        /// True for the "all" export scope and false for the "visible" one; it is written only by
        /// the two radio-button handlers.
        /// </summary>
        public bool export_all { get; private set; }
        public StartExportMgtForm()
        {
            InitializeComponent();
            // Set by hand because InitializeComponent checks RdoBtnExpTargetAll before its
            // CheckedChanged handler is attached, so no event sets the starting value.
            export_all = true;

            // Assigned after InitializeComponent so these texts replace whatever the resource file
            // applied to the title and label.
            this.Text = "Send Model to norbevia Civil";
            MgtFileLbl.Text = "Civil Model";
        }

        public string getMgtFileName()
        {
            return MgtFileText.Text;
        }

        public string getBackupFileName()
        {
            return backupFileText.Text;
        }

        /// <summary>
        /// Casts the combo's SelectedIndex straight to ForceUnitItems, so the item order in the
        /// resources must match the enum values. Any index that matches no case returns an empty
        /// string.
        /// </summary>
        public string getForceUnit()
        {
            switch ((ForceUnitItems)forceUnit.SelectedIndex)
            {
                case ForceUnitItems.kgf:
                    return "kgf";
                case ForceUnitItems.kips:
                    return "kips";
                case ForceUnitItems.kN:
                    return "kN";
                case ForceUnitItems.lbf:
                    return "lbf";
                case ForceUnitItems.N:
                    return "N";
                case ForceUnitItems.tonf:
                	return "tonf";
                default:
                    return "";
            }
        }

        public string getDBName()
        {
            return null;
        }
        /// <summary>
        /// Works like getForceUnit with LengthUnitItems; the enum member IN is returned as
        /// lower-case "in".
        /// </summary>
        public string getLengthUnit()
        {
            switch ((LengthUnitItems)lengthUnitTextComb.SelectedIndex)
            {
                case LengthUnitItems.m:
                    return "m";
                case LengthUnitItems.mm:
                    return "mm";
                case LengthUnitItems.cm:
                    return "cm";
                case LengthUnitItems.ft:
                    return "ft";
                case LengthUnitItems.IN:
                    return "in";
                default:
                    return "";
            }
        }

        private void StartExportMgtForm_Load(object sender, System.EventArgs e)
        {
        }

        /// <summary>
        /// When the user has edited the .mct path and the backup box is blank, it derives the
        /// backup name by cutting everything from the last '.' and appending ".rmg". For example,
        /// "C:\p\model.mct" gives "C:\p\model.rmg", and "C:\p\model" with no dot gives
        /// "C:\p\model.rmg". TextBox.Modified tracks user edits, so text set by code does not
        /// trigger this.
        /// </summary>
        private void MgtFileText_Leave(object sender, System.EventArgs e)
        {
            if (MgtFileText.Modified && MgtFileText.Text != ""
                && backupFileText.Text.Trim() == "")
            {
                string MgtFile = MgtFileText.Text;
                int lastIndex = MgtFile.LastIndexOf('.');
                StringBuilder sb = new StringBuilder(MgtFile);
                if (lastIndex >= 0)
                {
                    sb.Remove(lastIndex, sb.Length - lastIndex);
                }
                backupFileText.Text = sb.Append(".rmg").ToString();
            }
        }

        /// <summary>
        /// Mirror of MgtFileText_Leave: an edited backup path fills a blank .mct box with the same
        /// base name plus ".mct", e.g. "D:\x\a.rmg" gives "D:\x\a.mct".
        /// </summary>
        private void backupFileText_Leave(object sender, System.EventArgs e)
        {
            if (backupFileText.Modified && backupFileText.Text != ""
                && MgtFileText.Text.Trim() == "")
            {
                string backupFile = backupFileText.Text;
                int lastIndex = backupFile.LastIndexOf('.');
                StringBuilder sb = new StringBuilder(backupFile);
                if (lastIndex >= 0)
                {
                    sb.Remove(lastIndex, sb.Length - lastIndex);
                }
                MgtFileText.Text = sb.Append(".mct").ToString();
            }
        }

        /// <summary>
        /// Browsing for the backup file always overwrites the .mct box with the matching name.
        /// MgtFileBrowseBtn_Click, by contrast, only fills the backup box when it is blank.
        /// </summary>
        private void backupFileBrowseBtn_Click(object sender, System.EventArgs e)
        {
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.Filter = "RMG files(*.rmg)|*.rmg|All files(*.*)|*.*";
            // CheckFileExists is false so the user can type the name of a file that does not exist
            // yet.
            dlg.CheckFileExists = false;
            dlg.DefaultExt = "rmg";
            if (backupFileText.Text.Trim() != "")
                dlg.InitialDirectory = System.IO.Path.GetDirectoryName(backupFileText.Text);
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                backupFileText.Text = dlg.FileName;
                // Moves the caret to the end so a long path shows its file-name end in the box.
                backupFileText.SelectionStart = backupFileText.Text.Length;

                string backupFile = backupFileText.Text;
                int lastIndex = backupFile.LastIndexOf('.');
                StringBuilder sb = new StringBuilder(backupFile);
                if (lastIndex >= 0)
                {
                    sb.Remove(lastIndex, sb.Length - lastIndex);
                }
                MgtFileText.Text = sb.Append(".mct").ToString();
                MgtFileText.SelectionStart = MgtFileText.Text.Length;
            }
        }

        /// <summary>
        /// Picks the .mct path and, only when the backup box is blank, fills it with the same base
        /// name plus ".rmg". Any exception, for example from GetDirectoryName on malformed text,
        /// shows its message and closes the form.
        /// </summary>
        private void MgtFileBrowseBtn_Click(object sender, System.EventArgs e)
        {
            try
            {
                OpenFileDialog dlg = new OpenFileDialog();
                dlg.Filter = "MCT files(*.mct)|*.mct|All files(*.*)|*.*";
                dlg.DefaultExt = "mct";
                dlg.CheckFileExists = false;
                if (MgtFileText.Text.Trim() != "")
                    dlg.InitialDirectory = System.IO.Path.GetDirectoryName(MgtFileText.Text);
                if (dlg.ShowDialog() == DialogResult.OK)
                {
                    MgtFileText.Text = dlg.FileName;
                    MgtFileText.SelectionStart = MgtFileText.Text.Length;
                    if (backupFileText.Text.Trim() == "")
                    {
                        string MgtFile = MgtFileText.Text;
                        int lastIndex = MgtFile.LastIndexOf('.');
                        StringBuilder sb2 = new StringBuilder(MgtFile);
                        if (lastIndex >= 0)
                        {
                            sb2.Remove(lastIndex, sb2.Length - lastIndex);
                        }
                        backupFileText.Text = sb2.Append(".rmg").ToString();
                        backupFileText.SelectionStart = backupFileText.Text.Length;
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                Close();
            }
        }

        /// <summary>
        /// Checks the .mct file first, then the backup file. Answering No to either overwrite
        /// prompt ends the whole dialog with Cancel instead of returning to the form. A path that
        /// does not exist, including an empty one, raises no prompt.
        /// </summary>
        private void okBtn_Click(object sender, System.EventArgs e)
        {
            String MgtFile = getMgtFileName();
            if (System.IO.File.Exists(MgtFile)
                && (MessageBox.Show(DALVITIX.ExCmdRvt2DALVITIX.JtHndle, String.Format(RevitMgtText.OverWriteFile, MgtFile),
                RevitMgtText.ExistingFile, MessageBoxButtons.YesNo, MessageBoxIcon.Question,
                MessageBoxDefaultButton.Button1) == DialogResult.No))
            {
                this.DialogResult = DialogResult.Cancel;
                this.Close();
                return;
            }
            String BackupFile = getBackupFileName();
            if (System.IO.File.Exists(BackupFile)
                && (MessageBox.Show(DALVITIX.ExCmdRvt2DALVITIX.JtHndle, String.Format(RevitMgtText.OverWriteFile, BackupFile),
                RevitMgtText.ExistingFile, MessageBoxButtons.YesNo, MessageBoxIcon.Question,
                MessageBoxDefaultButton.Button1) == DialogResult.No))
            {
                this.DialogResult = DialogResult.Cancel;
                this.Close();
                return;
            }
            // Reached only when neither file exists or the user agreed to overwrite each existing
            // one.
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        private void cancelBtn_Click(object sender, System.EventArgs e)
        {
            // The designer also gives cancelBtn DialogResult.Cancel; setting it here and closing
            // gives the same outcome when the handler runs.
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        private void helpButton_Click(object sender, System.EventArgs e)
        {
            try
            {
            	// The CHM path is the assembly's directory, kept up to and including the last
            	// backslash, plus the help file name from resources, and hh.exe opens it.
            	string dllpath = System.Reflection.Assembly.GetExecutingAssembly().Location;
                String file = dllpath.Substring(0, dllpath.LastIndexOf('\\') + 1)
                    + RevitMgtText.CHMFileName;
                System.Diagnostics.Process.Start("hh.exe", file);
            }
            catch(Exception ex)
            {
                // A failure is traced and shown, but unlike the browse handlers the form stays
                // open.
                System.Diagnostics.Trace.WriteLine(RevitMgtText.OpenHelpFileError);
                MessageBox.Show(ex.Message, RevitMgtText.OpenHelpFileError, MessageBoxButtons.OK);
            }
        }

        /// <summary>
        /// Expects units[0] to be the force unit and units[1] the length unit, so the array needs
        /// at least two elements. Matching is case-sensitive with lower-case keys: "kn" selects kN
        /// and "n" selects N, while "kN" falls to the default.
        /// </summary>
        public void setDefaultUnits(String[] units)
        {
            // setting force unit
            switch (units[0])
            {
                case "kgf":
                    forceUnit.SelectedIndex = (int)ForceUnitItems.kgf;
                    break;
                case "kn":
                    forceUnit.SelectedIndex = (int)ForceUnitItems.kN;
                    break;
                case "kips":
                    forceUnit.SelectedIndex = (int)ForceUnitItems.kips;
                    break;
                case "lbf":
                    forceUnit.SelectedIndex = (int)ForceUnitItems.lbf;
                    break;
                case "n":
                    forceUnit.SelectedIndex = (int)ForceUnitItems.N;
                    break;
                case "tonf":
                    forceUnit.SelectedIndex = (int)ForceUnitItems.tonf;
                    break;
                default:
                    // An unknown force string clears the combo selection rather than keeping the
                    // previous one.
                    forceUnit.SelectedIndex = -1;
                    break;
            }
            // setting lenth unit
            switch (units[1])
            {
                case "cm":
                    lengthUnitTextComb.SelectedIndex = (int)LengthUnitItems.cm;
                    break;
                case "ft":
                    lengthUnitTextComb.SelectedIndex = (int)LengthUnitItems.ft;
                    break;
                case "in":
                    lengthUnitTextComb.SelectedIndex = (int)LengthUnitItems.IN;
                    break;
                case "m":
                    lengthUnitTextComb.SelectedIndex = (int)LengthUnitItems.m;
                    break;
                case "mm":
                    lengthUnitTextComb.SelectedIndex = (int)LengthUnitItems.mm;
                    break;
                default:
                    lengthUnitTextComb.SelectedIndex = -1;
                    break;
            }
        }

        /// <summary>
        /// Fills both path boxes from a directory and a document title. For example, path
        /// "C:\proj\bridge.rvt" and title "bridge.rvt" give dir "C:\proj\" and fileName "bridge",
        /// so the boxes become "C:\proj\bridge.rmg" and "C:\proj\bridge.mct". A null path
        /// concatenates as empty, and a null title leaves both boxes unchanged.
        /// </summary>
        public void setInitialPath(String path, String title)
        {
            // getting directory name
            String dir;
            if (path != null && path.LastIndexOf(System.IO.Path.DirectorySeparatorChar) != -1)
                dir = path.Substring(0, path.LastIndexOf(System.IO.Path.DirectorySeparatorChar) + 1);
            else
                dir = path;
            // getting revit file name without extension
            String fileName;
            if (title != null && title.LastIndexOf('.') != -1)
                fileName = title.Substring(0, title.LastIndexOf('.'));
            else
                fileName = title;
            // setting path to the backup file text box
            if (fileName != null)
            {
                backupFileText.Text = dir + fileName + ".rmg";
                backupFileText.SelectionStart = backupFileText.Text.Length;
                MgtFileText.Text = dir + fileName + ".mct";
                MgtFileText.SelectionStart = MgtFileText.Text.Length;
            }
        }
        /// <summary>
        /// Opens a .smap chooser starting in the GenSectionDB subfolder of the application-data
        /// path. Any exception shows its message and closes the form.
        /// </summary>
        private void sectionFileBrowseBtn_Click(object sender, System.EventArgs e)
        {
            try
            {
                OpenFileDialog dlg = new OpenFileDialog();
                dlg.Filter = "smap files(*.smap)|*.smap|All files(*.*)|*.*";
                dlg.DefaultExt = "smap";
                dlg.CheckFileExists = false;
                dlg.InitialDirectory = NorbeviaCommonAppDataPath.Location + "\\GenSectionDB";
                dlg.ShowDialog();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                Close();
            }
        }

        /// <summary>
        /// Same as the section browse, but for .mmap files in the same GenSectionDB start folder.
        /// </summary>
        private void materialFileBrowseBtn_Click(object sender, System.EventArgs e)
        {
            try
            {
                OpenFileDialog dlg = new OpenFileDialog();
                dlg.Filter = "mmap files(*.mmap)|*.mmap|All files(*.*)|*.*";
                dlg.DefaultExt = "mmap";
                dlg.CheckFileExists = false;
                dlg.InitialDirectory = NorbeviaCommonAppDataPath.Location + "\\GenSectionDB";
                dlg.ShowDialog();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                Close();
            }
        }

        private void RdoBtnExpTargetAll_CheckedChanged(object sender, EventArgs e)
        {
            export_all = true;
        }

        private void RdoBtnExpTargetVis_CheckedChanged(object sender, EventArgs e)
        {
            export_all = false;
        }

        /// <summary>
        /// Hides the form while Revit's PickObjects runs, so the user can pick elements in the
        /// model view, then shows the form again.
        /// </summary>
        private void BtnExpTargetSel_Click(object sender, EventArgs e)
        {
            this.Hide();
            ExCmdRvt2DALVITIX.RvtUIDoc.Selection.PickObjects(Autodesk.Revit.UI.Selection.ObjectType.Element, "Please pick elements to export, then Click Finish or Cancel buttons in the dialog bar.");

            this.Show();
        }

        /// <summary>
        /// Returns the slider position, which the designer limits to 1 through 20 with a starting
        /// value of 10.
        /// </summary>
        public double GetTrackBarVal()
        {
            return trackBar1.Value;
        }

        /// <summary>
        /// Dialogs shown with ShowDialog are not disposed when they close, so each mapping-rule
        /// dialog is disposed explicitly after it returns.
        /// </summary>
        private void buttonSectAuto_Click(object sender, EventArgs e)
        {
            DlgSectionAutoMappingRule dlg = new DlgSectionAutoMappingRule();
            dlg.ShowDialog();
            dlg.Dispose();
            
        }

        private void buttonSectCustom_Click(object sender, EventArgs e)
        {
            DlgSectionCustomMappingRule dlg = new DlgSectionCustomMappingRule();
            dlg.ShowDialog();
            dlg.Dispose();

        }

        private void buttonMatlAuto_Click(object sender, EventArgs e)
        {
            DlgMaterialAutoMappingRule dlg = new DlgMaterialAutoMappingRule();
            dlg.ShowDialog();
            dlg.Dispose();
        }

        private void buttonMatlCustom_Click(object sender, EventArgs e)
        {
            DlgMaterialCustomMappingRule dlg = new DlgMaterialCustomMappingRule();
            dlg.ShowDialog();
            dlg.Dispose();
        }

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Managed components are released only on an explicit Dispose call, not during
			// finalization.
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Creates the controls and applies text and layout from the form's resources. The combo
		/// items are loaded in resource order, and the unit getters and setters rely on that order
		/// matching the enums. The form sets AcceptButton to okBtn and CancelButton to cancelBtn,
		/// so Enter and Esc trigger those buttons.
		/// </summary>
		private void InitializeComponent() {
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DALVITIX.StartExportMgtForm));
			this.MgtFileLbl = new System.Windows.Forms.Label();
			this.MgtFileText = new System.Windows.Forms.TextBox();
			this.MgtFileBrowseBtn = new System.Windows.Forms.Button();
			this.backupFileBrowseBtn = new System.Windows.Forms.Button();
			this.backupFileText = new System.Windows.Forms.TextBox();
			this.BackupFileLbl = new System.Windows.Forms.Label();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.lengthUnitTextComb = new System.Windows.Forms.ComboBox();
			this.forceUnit = new System.Windows.Forms.ComboBox();
			this.lengthUNitLbl = new System.Windows.Forms.Label();
			this.forceUnitLbl = new System.Windows.Forms.Label();
			this.okBtn = new System.Windows.Forms.Button();
			this.cancelBtn = new System.Windows.Forms.Button();
			this.helpButton = new System.Windows.Forms.Button();
			this.groupBox4 = new System.Windows.Forms.GroupBox();
			this.RdoBtnExpTargetVis = new System.Windows.Forms.RadioButton();
			this.RdoBtnExpTargetAll = new System.Windows.Forms.RadioButton();
			this.groupBox5 = new System.Windows.Forms.GroupBox();
			this.trackBar1 = new System.Windows.Forms.TrackBar();
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.TrackBarDisp = new System.Windows.Forms.Label();
			this.groupBox6 = new System.Windows.Forms.GroupBox();
			this.buttonSectCustom = new System.Windows.Forms.Button();
			this.buttonSectAuto = new System.Windows.Forms.Button();
			this.groupBox3 = new System.Windows.Forms.GroupBox();
			this.buttonMatlCustom = new System.Windows.Forms.Button();
			this.buttonMatlAuto = new System.Windows.Forms.Button();
			this.groupBox1.SuspendLayout();
			this.groupBox2.SuspendLayout();
			this.groupBox4.SuspendLayout();
			this.groupBox5.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.trackBar1)).BeginInit();
			this.groupBox6.SuspendLayout();
			this.groupBox3.SuspendLayout();
			this.SuspendLayout();
			// 
			// MgtFileLbl
			// 
			resources.ApplyResources(this.MgtFileLbl, "MgtFileLbl");
			this.MgtFileLbl.Name = "MgtFileLbl";
			// 
			// MgtFileText
			// 
			resources.ApplyResources(this.MgtFileText, "MgtFileText");
			this.MgtFileText.Name = "MgtFileText";
			this.MgtFileText.Leave += new System.EventHandler(this.MgtFileText_Leave);
			// 
			// MgtFileBrowseBtn
			// 
			resources.ApplyResources(this.MgtFileBrowseBtn, "MgtFileBrowseBtn");
			this.MgtFileBrowseBtn.Name = "MgtFileBrowseBtn";
			this.MgtFileBrowseBtn.UseVisualStyleBackColor = true;
			this.MgtFileBrowseBtn.Click += new System.EventHandler(this.MgtFileBrowseBtn_Click);
			// 
			// backupFileBrowseBtn
			// 
			resources.ApplyResources(this.backupFileBrowseBtn, "backupFileBrowseBtn");
			this.backupFileBrowseBtn.Name = "backupFileBrowseBtn";
			this.backupFileBrowseBtn.UseVisualStyleBackColor = true;
			this.backupFileBrowseBtn.Click += new System.EventHandler(this.backupFileBrowseBtn_Click);
			// 
			// backupFileText
			// 
			resources.ApplyResources(this.backupFileText, "backupFileText");
			this.backupFileText.Name = "backupFileText";
			this.backupFileText.Leave += new System.EventHandler(this.backupFileText_Leave);
			// 
			// BackupFileLbl
			// 
			resources.ApplyResources(this.BackupFileLbl, "BackupFileLbl");
			this.BackupFileLbl.Name = "BackupFileLbl";
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.backupFileText);
			this.groupBox1.Controls.Add(this.MgtFileLbl);
			this.groupBox1.Controls.Add(this.MgtFileText);
			this.groupBox1.Controls.Add(this.MgtFileBrowseBtn);
			this.groupBox1.Controls.Add(this.backupFileBrowseBtn);
			this.groupBox1.Controls.Add(this.BackupFileLbl);
			resources.ApplyResources(this.groupBox1, "groupBox1");
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.TabStop = false;
			// 
			// groupBox2
			// 
			this.groupBox2.Controls.Add(this.lengthUnitTextComb);
			this.groupBox2.Controls.Add(this.forceUnit);
			this.groupBox2.Controls.Add(this.lengthUNitLbl);
			this.groupBox2.Controls.Add(this.forceUnitLbl);
			resources.ApplyResources(this.groupBox2, "groupBox2");
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.TabStop = false;
			// 
			// lengthUnitTextComb
			// 
			this.lengthUnitTextComb.DropDownHeight = 400;
			this.lengthUnitTextComb.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.lengthUnitTextComb.FormattingEnabled = true;
			resources.ApplyResources(this.lengthUnitTextComb, "lengthUnitTextComb");
			this.lengthUnitTextComb.Items.AddRange(new object[] {
            resources.GetString("lengthUnitTextComb.Items"),
            resources.GetString("lengthUnitTextComb.Items1"),
            resources.GetString("lengthUnitTextComb.Items2"),
            resources.GetString("lengthUnitTextComb.Items3"),
            resources.GetString("lengthUnitTextComb.Items4")});
			this.lengthUnitTextComb.Name = "lengthUnitTextComb";
			// 
			// forceUnit
			// 
			this.forceUnit.DropDownHeight = 400;
			this.forceUnit.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.forceUnit.FormattingEnabled = true;
			resources.ApplyResources(this.forceUnit, "forceUnit");
			this.forceUnit.Items.AddRange(new object[] {
            resources.GetString("forceUnit.Items"),
            resources.GetString("forceUnit.Items1"),
            resources.GetString("forceUnit.Items2"),
            resources.GetString("forceUnit.Items3"),
            resources.GetString("forceUnit.Items4"),
            resources.GetString("forceUnit.Items5")});
			this.forceUnit.Name = "forceUnit";
			// 
			// lengthUNitLbl
			// 
			resources.ApplyResources(this.lengthUNitLbl, "lengthUNitLbl");
			this.lengthUNitLbl.Name = "lengthUNitLbl";
			// 
			// forceUnitLbl
			// 
			resources.ApplyResources(this.forceUnitLbl, "forceUnitLbl");
			this.forceUnitLbl.Name = "forceUnitLbl";
			// 
			// okBtn
			// 
			resources.ApplyResources(this.okBtn, "okBtn");
			this.okBtn.Name = "okBtn";
			this.okBtn.UseVisualStyleBackColor = true;
			this.okBtn.Click += new System.EventHandler(this.okBtn_Click);
			// 
			// cancelBtn
			// 
			resources.ApplyResources(this.cancelBtn, "cancelBtn");
			this.cancelBtn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelBtn.Name = "cancelBtn";
			this.cancelBtn.UseVisualStyleBackColor = true;
			this.cancelBtn.Click += new System.EventHandler(this.cancelBtn_Click);
			// 
			// helpButton
			// 
			resources.ApplyResources(this.helpButton, "helpButton");
			this.helpButton.Name = "helpButton";
			this.helpButton.UseVisualStyleBackColor = true;
			this.helpButton.Click += new System.EventHandler(this.helpButton_Click);
			// 
			// groupBox4
			// 
			this.groupBox4.Controls.Add(this.RdoBtnExpTargetVis);
			this.groupBox4.Controls.Add(this.RdoBtnExpTargetAll);
			resources.ApplyResources(this.groupBox4, "groupBox4");
			this.groupBox4.Name = "groupBox4";
			this.groupBox4.TabStop = false;
			// 
			// RdoBtnExpTargetVis
			// 
			resources.ApplyResources(this.RdoBtnExpTargetVis, "RdoBtnExpTargetVis");
			this.RdoBtnExpTargetVis.Name = "RdoBtnExpTargetVis";
			this.RdoBtnExpTargetVis.UseVisualStyleBackColor = true;
			this.RdoBtnExpTargetVis.CheckedChanged += new System.EventHandler(this.RdoBtnExpTargetVis_CheckedChanged);
			// 
			// RdoBtnExpTargetAll
			// 
			resources.ApplyResources(this.RdoBtnExpTargetAll, "RdoBtnExpTargetAll");
			this.RdoBtnExpTargetAll.Checked = true;
			this.RdoBtnExpTargetAll.Name = "RdoBtnExpTargetAll";
			this.RdoBtnExpTargetAll.TabStop = true;
			this.RdoBtnExpTargetAll.UseVisualStyleBackColor = true;
			this.RdoBtnExpTargetAll.CheckedChanged += new System.EventHandler(this.RdoBtnExpTargetAll_CheckedChanged);
			// 
			// groupBox5
			// 
			this.groupBox5.Controls.Add(this.trackBar1);
			this.groupBox5.Controls.Add(this.label1);
			this.groupBox5.Controls.Add(this.label2);
			this.groupBox5.Controls.Add(this.TrackBarDisp);
			resources.ApplyResources(this.groupBox5, "groupBox5");
			this.groupBox5.Name = "groupBox5";
			this.groupBox5.TabStop = false;
			// 
			// trackBar1
			// 
			resources.ApplyResources(this.trackBar1, "trackBar1");
			this.trackBar1.LargeChange = 1;
			this.trackBar1.Maximum = 20;
			this.trackBar1.Minimum = 1;
			this.trackBar1.Name = "trackBar1";
			this.trackBar1.SmallChange = 3;
			this.trackBar1.Value = 10;
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// TrackBarDisp
			// 
			resources.ApplyResources(this.TrackBarDisp, "TrackBarDisp");
			this.TrackBarDisp.Name = "TrackBarDisp";
			// 
			// groupBox6
			// 
			this.groupBox6.Controls.Add(this.buttonSectCustom);
			this.groupBox6.Controls.Add(this.buttonSectAuto);
			resources.ApplyResources(this.groupBox6, "groupBox6");
			this.groupBox6.Name = "groupBox6";
			this.groupBox6.TabStop = false;
			// 
			// buttonSectCustom
			// 
			resources.ApplyResources(this.buttonSectCustom, "buttonSectCustom");
			this.buttonSectCustom.Name = "buttonSectCustom";
			this.buttonSectCustom.UseVisualStyleBackColor = true;
			this.buttonSectCustom.Click += new System.EventHandler(this.buttonSectCustom_Click);
			// 
			// buttonSectAuto
			// 
			resources.ApplyResources(this.buttonSectAuto, "buttonSectAuto");
			this.buttonSectAuto.Name = "buttonSectAuto";
			this.buttonSectAuto.UseVisualStyleBackColor = true;
			this.buttonSectAuto.Click += new System.EventHandler(this.buttonSectAuto_Click);
			// 
			// groupBox3
			// 
			this.groupBox3.Controls.Add(this.buttonMatlCustom);
			this.groupBox3.Controls.Add(this.buttonMatlAuto);
			resources.ApplyResources(this.groupBox3, "groupBox3");
			this.groupBox3.Name = "groupBox3";
			this.groupBox3.TabStop = false;
			// 
			// buttonMatlCustom
			// 
			resources.ApplyResources(this.buttonMatlCustom, "buttonMatlCustom");
			this.buttonMatlCustom.Name = "buttonMatlCustom";
			this.buttonMatlCustom.UseVisualStyleBackColor = true;
			this.buttonMatlCustom.Click += new System.EventHandler(this.buttonMatlCustom_Click);
			// 
			// buttonMatlAuto
			// 
			resources.ApplyResources(this.buttonMatlAuto, "buttonMatlAuto");
			this.buttonMatlAuto.Name = "buttonMatlAuto";
			this.buttonMatlAuto.UseVisualStyleBackColor = true;
			this.buttonMatlAuto.Click += new System.EventHandler(this.buttonMatlAuto_Click);
			// 
			// StartExportMgtForm
			// 
			this.AcceptButton = this.okBtn;
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			this.CancelButton = this.cancelBtn;
			resources.ApplyResources(this, "$this");
			this.Controls.Add(this.groupBox5);
			this.Controls.Add(this.groupBox4);
			this.Controls.Add(this.helpButton);
			this.Controls.Add(this.groupBox3);
			this.Controls.Add(this.groupBox6);
			this.Controls.Add(this.groupBox2);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.okBtn);
			this.Controls.Add(this.cancelBtn);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "StartExportMgtForm";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.Load += new System.EventHandler(this.StartExportMgtForm_Load);
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			this.groupBox2.ResumeLayout(false);
			this.groupBox2.PerformLayout();
			this.groupBox4.ResumeLayout(false);
			this.groupBox4.PerformLayout();
			this.groupBox5.ResumeLayout(false);
			this.groupBox5.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.trackBar1)).EndInit();
			this.groupBox6.ResumeLayout(false);
			this.groupBox3.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Label MgtFileLbl;
		private System.Windows.Forms.TextBox MgtFileText;
		private System.Windows.Forms.Button MgtFileBrowseBtn;
		private System.Windows.Forms.Button backupFileBrowseBtn;
		private System.Windows.Forms.TextBox backupFileText;
		private System.Windows.Forms.Label BackupFileLbl;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.Label lengthUNitLbl;
		private System.Windows.Forms.Label forceUnitLbl;
		private System.Windows.Forms.Button okBtn;
		private System.Windows.Forms.Button cancelBtn;
		private System.Windows.Forms.Button helpButton;
		/// <summary>
		/// Its SelectedIndex is cast to and from LengthUnitItems, so the five resource items must
		/// keep the enum's order.
		/// </summary>
		private System.Windows.Forms.ComboBox lengthUnitTextComb;
		/// <summary>
		/// Its SelectedIndex is cast to and from ForceUnitItems, so the six resource items must
		/// keep the enum's order.
		/// </summary>
		private System.Windows.Forms.ComboBox forceUnit;

        private System.Windows.Forms.GroupBox groupBox4;
        private System.Windows.Forms.RadioButton RdoBtnExpTargetVis;
        private System.Windows.Forms.RadioButton RdoBtnExpTargetAll;

        private System.Windows.Forms.GroupBox groupBox5;
        /// <summary>
        /// Read through GetTrackBarVal, which returns its value as a double.
        /// </summary>
        private System.Windows.Forms.TrackBar trackBar1;
        private System.Windows.Forms.Label TrackBarDisp;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.GroupBox groupBox6;
        private System.Windows.Forms.Button buttonSectCustom;
        private System.Windows.Forms.Button buttonSectAuto;
        private System.Windows.Forms.GroupBox groupBox3;
        private System.Windows.Forms.Button buttonMatlCustom;
        private System.Windows.Forms.Button buttonMatlAuto;
	}

}
