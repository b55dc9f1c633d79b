using System.Drawing;
using System.Windows.Forms;

namespace DALVITIX
{
    /// <summary>
    /// Modeless progress window of the export and import steps
    /// </summary>
    internal class ExportMgtProgressForm : System.Windows.Forms.Form
    {
        private Label progressLabel;
        private ProgressBar progressBar;

        public ExportMgtProgressForm()
        {
            progressLabel = new Label { Name = "progressLabel", Location = new Point(12, 12), Size = new Size(360, 18) };
            progressBar = new ProgressBar { Name = "progressBar", Location = new Point(12, 36), Size = new Size(360, 23), Minimum = 0 };

            this.ClientSize = new Size(384, 72);
            this.Controls.Add(progressLabel);
            this.Controls.Add(progressBar);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.ControlBox = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Name = "ExportMgtProgressForm";
        }

        public string ProgressBarLableTitle
        {
            set { progressLabel.Text = value; }
        }

        public int progressStep
        {
            set { progressBar.Step = value; }
        }

        public int progressMaximum
        {
            set { progressBar.Maximum = value; }
        }

        public void performStep()
        {
            progressBar.PerformStep();
        }
    }
}
