using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using DALVITIX.R2G;

namespace DALVITIX
{
    /// <summary>
    /// 매핑 규칙 대화상자 공통 : 규칙 목록, 편집 영역, 추가/변경/삭제. 확인하면 ExCmdRvt2DALVITIX.myMappingRule 에 넣고 파일로 저장
    /// </summary>
    internal abstract class DlgMappingRuleBase<T> : System.Windows.Forms.Form where T : class
    {
        protected MappingRule rule = ExCmdRvt2DALVITIX.myMappingRule;
        protected ListView listRules = new ListView { Name = "listRules", View = System.Windows.Forms.View.Details, FullRowSelect = true, HideSelection = false, MultiSelect = false, Dock = DockStyle.Fill };
        protected Panel editPanel = new Panel { Name = "editPanel", Dock = DockStyle.Top };
        protected Button addBtn, changeBtn, removeBtn, okBtn, cancelBtn;

        protected DlgMappingRuleBase(string title, int editHeight, params string[] columns)
        {
            Name = GetType().Name;
            Text = title;
            ClientSize = new Size(620, 380);
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = MaximizeBox = ShowInTaskbar = false;

            foreach (string c in columns) listRules.Columns.Add(c, 600 / columns.Length);
            listRules.SelectedIndexChanged += (s, e) => { if (listRules.SelectedItems.Count > 0) ShowRule((T)listRules.SelectedItems[0].Tag); };
            editPanel.Height = editHeight;

            FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 36, FlowDirection = FlowDirection.RightToLeft };
            cancelBtn = NewButton(buttons, "cancelBtn", "Cancel", (s, e) => DialogResult = DialogResult.Cancel);
            okBtn = NewButton(buttons, "okBtn", "OK", (s, e) =>
            {
                Commit(listRules.Items.Cast<ListViewItem>().Select(i => (T)i.Tag).ToList());
                rule.SaveMappingRules();
                DialogResult = DialogResult.OK;
            });
            removeBtn = NewButton(buttons, "removeBtn", "Remove", (s, e) => { if (listRules.SelectedItems.Count > 0) listRules.Items.Remove(listRules.SelectedItems[0]); });
            changeBtn = NewButton(buttons, "changeBtn", "Change", (s, e) => { if (listRules.SelectedItems.Count > 0) ChangeRule(listRules.SelectedItems[0]); });
            addBtn = NewButton(buttons, "addBtn", "Add", (s, e) => AddRule());

            Controls.Add(listRules);
            Controls.Add(editPanel);
            Controls.Add(buttons);
            CancelButton = cancelBtn;
        }

        private static Button NewButton(Control parent, string name, string text, EventHandler click)
        {
            Button b = new Button { Name = name, Text = text };
            b.Click += click;
            parent.Controls.Add(b);
            return b;
        }

        protected void AddEditor(Control c, string label, int x, int y, int width)
        {
            if (label != null) editPanel.Controls.Add(new Label { Text = label, Location = new Point(x, y + 3), AutoSize = true });
            c.Location = new Point(x + (label == null ? 0 : 110), y);
            c.Width = width;
            editPanel.Controls.Add(c);
        }

        protected void SetRules(IEnumerable<T> rules)
        {
            foreach (T r in rules) listRules.Items.Add(Row(r));
        }

        private ListViewItem Row(T r)
        {
            return new ListViewItem(Columns(r)) { Tag = r };
        }

        protected virtual void AddRule()
        {
            T r = RuleFromEditor();
            if (r != null) listRules.Items.Add(Row(r)).Selected = true;
        }

        protected virtual void ChangeRule(ListViewItem item)
        {
            T r = RuleFromEditor();
            if (r != null) ReplaceRow(item, r);
        }

        protected void ReplaceRow(ListViewItem item, T r)
        {
            int i = item.Index;
            listRules.Items[i] = Row(r);
            listRules.Items[i].Selected = true;
        }

        protected abstract string[] Columns(T r);
        protected abstract T RuleFromEditor();
        protected virtual void ShowRule(T r) { }
        protected abstract void Commit(List<T> rules);
    }

    /// <summary>
    /// 단면 자동 매핑 규칙 : Revit 타입 이름과 DB 단면 이름을 비교하기 전의 정규화 (MappingRule.DelegateConvSect)
    /// </summary>
    internal class DlgSectionAutoMappingRule : DlgMappingRuleBase<Tuple<string, string>>
    {
        private CheckBox chkIgnoreCase = new CheckBox { Name = "chkIgnoreCase", Text = "Ignore upper/lower case", Checked = MappingRule.IgnoreCase };
        private CheckBox chkIgnoreSpace = new CheckBox { Name = "chkIgnoreSpace", Text = "Ignore spaces", Checked = MappingRule.IgnoreSpace };
        private TextBox txtFind = new TextBox { Name = "txtFind" };
        private TextBox txtReplace = new TextBox { Name = "txtReplace" };

        internal DlgSectionAutoMappingRule() : base("Section Auto Mapping Rule", 70, "Replace", "With")
        {
            AddEditor(chkIgnoreCase, null, 12, 8, 200);
            AddEditor(chkIgnoreSpace, null, 230, 8, 200);
            AddEditor(txtFind, "Replace", 12, 38, 120);
            AddEditor(txtReplace, "with", 250, 38, 120);
            SetRules(MappingRule.Replaces);
        }

        protected override string[] Columns(Tuple<string, string> r) { return new[] { r.Item1, r.Item2 }; }

        protected override Tuple<string, string> RuleFromEditor()
        {
            return txtFind.Text == "" ? null : Tuple.Create(txtFind.Text, txtReplace.Text);
        }

        protected override void ShowRule(Tuple<string, string> r)
        {
            txtFind.Text = r.Item1;
            txtReplace.Text = r.Item2;
        }

        protected override void Commit(List<Tuple<string, string>> rules)
        {
            MappingRule.IgnoreCase = chkIgnoreCase.Checked;
            MappingRule.IgnoreSpace = chkIgnoreSpace.Checked;
            MappingRule.Replaces = rules;
        }
    }

    /// <summary>
    /// 단면 사용자 매핑 규칙 : Revit 패밀리 타입 -> DB 단면 (이름) 또는 Civil 단면 파라미터 (패밀리 전체)
    /// </summary>
    internal class DlgSectionCustomMappingRule : DlgMappingRuleBase<MappingRule.SectRule>
    {
        internal DlgSectionCustomMappingRule() : base("Section Custom Mapping Rule", 0, "Family", "Type", "Method", "Civil Section")
        {
            SetRules(rule.SectRules);
        }

        protected override string[] Columns(MappingRule.SectRule r)
        {
            return r.eMappedBy == MappedBy.Custom_Name
                ? new[] { r.RvtFamily, r.RvtType, "By Name (DB)", r.GenSection.code + " / " + r.GenSection.name }
                : new[] { r.RvtFamily, r.RvtType, "By Parameter (User)", r.GenSection.shape + ": " + string.Join(", ", r.parameters.Select(p => p.Item1 + "=" + p.Item2)) };
        }

        private static MappingRule.SectRule ToRule(FamilySymbol fs, SectionMappingResult smr)
        {
            MappingRule.SectRule r = new MappingRule.SectRule { RvtFamily = fs.Family.Name, RvtType = fs.Name, eMappedBy = smr.eMappedBy };
            r.GenSection.shape = smr.GenSection.shape;
            if (smr.eMappedBy == MappedBy.Custom_Name)
            {
                r.GenSection.code = smr.GenSection.code;
                r.GenSection.name = smr.GenSection.name;
            }
            else
            {
                r.parameters.AddRange(smr.parameters);
            }
            return r;
        }

        // 추가 : 패밀리 타입을 골라 새 규칙 정의
        protected override MappingRule.SectRule RuleFromEditor()
        {
            using (DlgDefineSectionMapping dlg = new DlgDefineSectionMapping(null, new SectionMappingResult(), DlgDefineSectionMapping.Mode.New))
                return dlg.ShowDialog() == DialogResult.OK && dlg.symbol != null ? ToRule(dlg.symbol, dlg.result) : null;
        }

        protected override void ChangeRule(ListViewItem item)
        {
            MappingRule.SectRule r = (MappingRule.SectRule)item.Tag;
            FamilySymbol fs = Rvt.Query.Family.GetFamilySymbol(r.RvtFamily, r.RvtType);
            if (fs == null)
            {
                MessageBox.Show("The family type is not in the project: " + r.RvtFamily + " : " + r.RvtType);
                return;
            }

            SectionMappingResult smr = new SectionMappingResult { eMappedBy = r.eMappedBy, parameters = new List<Tuple<string, string>>(r.parameters) };
            smr.GenSection = new GenExpt.GenSectEntry { code = r.GenSection.code, shape = r.GenSection.shape, name = r.GenSection.name };
            using (DlgDefineSectionMapping dlg = new DlgDefineSectionMapping(fs, smr, DlgDefineSectionMapping.Mode.Modify))
                if (dlg.ShowDialog() == DialogResult.OK) ReplaceRow(item, ToRule(fs, dlg.result));
        }

        protected override void Commit(List<MappingRule.SectRule> rules)
        {
            rule.SectRules = rules;
        }
    }

    /// <summary>
    /// 재질 자동 매핑 규칙 : Revit 재질 이름에서 찾을 DB 규격 (우선순위 순) 과 비교 방법
    /// </summary>
    internal class DlgMaterialAutoMappingRule : DlgMappingRuleBase<string>
    {
        private ComboBox cbxStandard = new ComboBox { Name = "cbxStandard", DropDownStyle = ComboBoxStyle.DropDownList };
        private RadioButton rdoContains = new RadioButton { Name = "rdoContains", Text = "Revit material name contains the DB grade" };
        private RadioButton rdoEqual = new RadioButton { Name = "rdoEqual", Text = "Revit material name equals the DB grade" };

        internal DlgMaterialAutoMappingRule() : base("Material Auto Mapping Rule", 70, "Standard (in order of priority)")
        {
            List<GenExpt.GenMatlEntry> all = new List<GenExpt.GenMatlEntry>();
            GenExpt.MaterialUtil.Instance.GetMaterialAll(all);
            cbxStandard.Items.AddRange(all.Select(m => m.standard).Distinct().ToArray());
            AddEditor(rdoContains, null, 12, 8, 290);
            AddEditor(rdoEqual, null, 310, 8, 290);
            AddEditor(cbxStandard, "Standard", 12, 38, 160);
            rdoContains.Checked = rule.MatlContains;
            rdoEqual.Checked = !rule.MatlContains;
            SetRules(rule.MatlStandards);
        }

        protected override string[] Columns(string r) { return new[] { r }; }
        protected override string RuleFromEditor() { return cbxStandard.SelectedItem as string; }
        protected override void ShowRule(string r) { cbxStandard.SelectedItem = r; }

        protected override void Commit(List<string> rules)
        {
            rule.MatlStandards = rules;
            rule.MatlContains = rdoContains.Checked;
            rule.MakeAutomaticRule();
        }
    }

    /// <summary>
    /// 재질 사용자 매핑 규칙 : Revit 재질 이름 -> DB 재질 (규격, 코드, 등급)
    /// </summary>
    internal class DlgMaterialCustomMappingRule : DlgMappingRuleBase<MappingRule.MatlRule>
    {
        private ComboBox cbxRvtMaterial = new ComboBox { Name = "cbxRvtMaterial" };
        private ComboBox cbxStandard = new ComboBox { Name = "cbxStandard", DropDownStyle = ComboBoxStyle.DropDownList };
        private TextBox txtCode = new TextBox { Name = "txtCode" };
        private ComboBox cbxDB = new ComboBox { Name = "cbxDB", DropDownStyle = ComboBoxStyle.DropDownList };
        private List<GenExpt.GenMatlEntry> all = new List<GenExpt.GenMatlEntry>();

        internal DlgMaterialCustomMappingRule() : base("Material Custom Mapping Rule", 70, "Revit Material", "Standard", "Code", "DB")
        {
            GenExpt.MaterialUtil.Instance.GetMaterialAll(all);
            cbxRvtMaterial.Items.AddRange(new FilteredElementCollector(Rvt.Query.Family.GetCurDoc()).OfClass(typeof(Autodesk.Revit.DB.Material))
                .Cast<Autodesk.Revit.DB.Material>().Select(m => m.Name).OrderBy(n => n).ToArray());
            cbxStandard.Items.AddRange(all.Select(m => m.standard).Distinct().ToArray());
            cbxStandard.SelectedIndexChanged += (s, e) =>
            {
                cbxDB.Items.Clear();
                cbxDB.Items.AddRange(all.Where(m => m.standard == (string)cbxStandard.SelectedItem).Select(m => m.db).ToArray());
            };
            AddEditor(cbxRvtMaterial, "Revit Material", 12, 8, 180);
            AddEditor(cbxStandard, "Standard", 320, 8, 160);
            AddEditor(txtCode, "Code", 12, 38, 180);
            AddEditor(cbxDB, "DB", 320, 38, 160);
            SetRules(rule.MatlRules);
        }

        protected override string[] Columns(MappingRule.MatlRule r)
        {
            return new[] { r.RvtMaterial, r.GenMaterial.standard, r.GenMaterial.code, r.GenMaterial.db };
        }

        protected override MappingRule.MatlRule RuleFromEditor()
        {
            if (cbxRvtMaterial.Text == "" || cbxDB.SelectedItem == null) return null;
            return new MappingRule.MatlRule
            {
                RvtMaterial = cbxRvtMaterial.Text,
                GenMaterial = new GenExpt.GenMatlEntry { standard = (string)cbxStandard.SelectedItem, code = txtCode.Text, db = (string)cbxDB.SelectedItem }
            };
        }

        protected override void ShowRule(MappingRule.MatlRule r)
        {
            cbxRvtMaterial.Text = r.RvtMaterial;
            cbxStandard.SelectedItem = r.GenMaterial.standard;
            txtCode.Text = r.GenMaterial.code;
            cbxDB.SelectedItem = r.GenMaterial.db;
        }

        protected override void Commit(List<MappingRule.MatlRule> rules)
        {
            rule.MatlRules = rules;
        }
    }
}
