using System;
using System.Drawing;
using System.Windows.Forms;

namespace DALVITIX
{
    /// <summary>
    /// 단면 매핑 : Revit 패밀리 파라미터 하나와 Civil 단면 파라미터 하나의 짝
    /// </summary>
    internal class DlgDefineParamMapping : System.Windows.Forms.Form
    {
        internal string RvtParamSelected { get; set; }
        internal string GenParamSelected { get; set; }

        private ComboBox cbxRvtParam = new ComboBox { Name = "cbxRvtParam", DropDownStyle = ComboBoxStyle.DropDownList, Location = new Point(130, 12), Width = 180 };
        private ComboBox cbxGenParam = new ComboBox { Name = "cbxGenParam", DropDownStyle = ComboBoxStyle.DropDownList, Location = new Point(130, 42), Width = 180 };

        internal DlgDefineParamMapping(string[] rvtParams, string[] genParams)
        {
            Name = "DlgDefineParamMapping";
            Text = "Define Parameter Mapping";
            ClientSize = new Size(324, 110);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = MaximizeBox = ShowInTaskbar = false;

            cbxRvtParam.Items.AddRange(rvtParams);
            cbxGenParam.Items.AddRange(genParams);
            Button okBtn = new Button { Name = "okBtn", Text = "OK", Location = new Point(154, 76) };
            Button cancelBtn = new Button { Name = "cancelBtn", Text = "Cancel", Location = new Point(236, 76), DialogResult = DialogResult.Cancel };
            okBtn.Click += (s, e) =>
            {
                if (cbxRvtParam.SelectedItem == null || cbxGenParam.SelectedItem == null) return;
                RvtParamSelected = cbxRvtParam.SelectedItem.ToString();
                GenParamSelected = cbxGenParam.SelectedItem.ToString();
                DialogResult = DialogResult.OK;
            };
            Controls.AddRange(new Control[] {
                new Label { Text = "Revit Parameter", Location = new Point(12, 15), AutoSize = true }, cbxRvtParam,
                new Label { Text = "Civil Parameter", Location = new Point(12, 45), AutoSize = true }, cbxGenParam, okBtn, cancelBtn });
            CancelButton = cancelBtn;

            // 호출측이 ShowDialog 전에 지정한 값을 미리 선택
            Load += (s, e) =>
            {
                cbxRvtParam.SelectedItem = RvtParamSelected;
                cbxGenParam.SelectedItem = GenParamSelected;
            };
        }
    }
}
