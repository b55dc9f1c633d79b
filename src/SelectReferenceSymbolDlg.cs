/*
 * Shows a modal list of names in the order given, with the first name selected. The OK button,
 * Enter through AcceptButton, and a double-click on the list all run okBtn_Click. That handler
 * stores the selected name and closes the dialog with OK. Cancel, Escape or closing the window
 * leaves SelectedName null, so callers should check DialogResult before reading it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace DALVITIX
{
    /// <summary>
    /// Picks one name from a list (the reference family type duplicated for a new section)
    /// </summary>
    internal class SelectReferenceSymbolDlg : System.Windows.Forms.Form
    {
        private Label promptLabel;
        private ListBox symbolList;
        private Button okBtn;
        private Button cancelBtn;

        internal string SelectedName { get; private set; }

        internal SelectReferenceSymbolDlg(string prompt, List<string> names)
        {
            // Plain controls are placed at fixed pixel positions inside a fixed client size of 360
            // by 297.
            promptLabel = new Label { Name = "promptLabel", Text = prompt, Location = new Point(12, 12), Size = new Size(336, 32) };
            symbolList = new ListBox { Name = "symbolList", Location = new Point(12, 48), Size = new Size(336, 200), TabIndex = 0 };
            okBtn = new Button { Name = "okBtn", Text = "OK", Location = new Point(182, 258), Size = new Size(80, 27), TabIndex = 1 };
            // Giving the button DialogResult.Cancel closes the dialog without a click handler.
            cancelBtn = new Button { Name = "cancelBtn", Text = "Cancel", Location = new Point(268, 258), Size = new Size(80, 27), TabIndex = 2,
                DialogResult = DialogResult.Cancel };
            symbolList.Items.AddRange(names.ToArray());
            // With an empty list nothing is selected, so OK does nothing and only Cancel or Escape
            // can close the dialog.
            if (symbolList.Items.Count > 0) symbolList.SelectedIndex = 0;
            // A double-click on the list goes through the same handler as OK, so both paths set
            // SelectedName the same way.
            symbolList.DoubleClick += new EventHandler(this.okBtn_Click);
            okBtn.Click += new EventHandler(this.okBtn_Click);

            this.ClientSize = new Size(360, 297);
            this.Controls.AddRange(new Control[] { promptLabel, symbolList, okBtn, cancelBtn });
            this.AcceptButton = okBtn;
            this.CancelButton = cancelBtn;
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Select Reference Type";
            this.Name = "SelectReferenceSymbolDlg";
        }

        private void okBtn_Click(object sender, EventArgs e)
        {
            // Without this check, OK with nothing selected would close the dialog with a null
            // name.
            if (symbolList.SelectedItem == null) return;
            // The cast holds because only strings are added to the list.
            SelectedName = (string)symbolList.SelectedItem;
            this.DialogResult = DialogResult.OK;
            this.Close();
        }
    }
}
