/*
 * Drives the export command through HostRun with scripted dialog steps. It checks that custom
 * section and material rules saved from the start dialog reach the written .mct and are listed
 * again on a second run, and that the rule dialogs reopen, refuse or keep values as expected.
 * Script turns a list of (form, action) steps into one answer for HostRun.Run, and each step is
 * consumed in order. Every test points XDG_CONFIG_HOME at a new temporary folder, so saved rules
 * land there, and clears it in finally. The last test builds the automatic rule dialogs and
 * MappingRule directly, without the host.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DALVITIX;
using Xunit;

namespace DALVITIX.Tests
{
	// job M: the rule dialogs of the export's start dialog save rules that the export applies and the next run lists
	public class MappingRuleTests
	{
		// a script of (form name, action) steps: each step runs, posted, once its form is the last one open;
		// a script stuck for 30 s closes its dialogs so the run ends
		static Func<Form, bool> Script(List<Tuple<string, Action<Form>>> steps)
		{
			// the time a step last ran, captured by the closure, so each Script call has its own
			// clock, which starts when Script is called rather than when the run starts
			DateTime last = DateTime.Now;
			return f => {
				// only the topmost visible form is handled, so an owner waiting under its modal
				// child is left alone; since HostRun offers only visible forms, Last always finds
				// one, and forms of the plain Form type are skipped
				if (f != Application.OpenForms.Cast<Form>().Last(o => o.Visible) || f.GetType() == typeof(Form))
					return false;
				// a step matches the form's Name or its type name, which is how "MessageBoxForm"
				// steps catch the message box; a form that does not match the first step is left
				// untouched
				if (steps.Count > 0 && (f.Name == steps[0].Item1 || f.GetType().Name == steps[0].Item1)) {
					Action<Form> act = steps[0].Item2;
					// the step is removed before its action runs, so later ticks on the same form,
					// while the posted action still waits, do not repeat it
					steps.RemoveAt(0);
					last = DateTime.Now;
					// posted to the UI queue so the click runs after the timer's handler has
					// returned, not inside it
					f.BeginInvoke(act, f);
				}
				else if (DateTime.Now - last > TimeSpan.FromSeconds(30))
					f.Close();
				// always false: HostRun then never marks the form done, so one form can take
				// several steps in turn, as StartExportMgtForm does between its dialogs
				return false;
			};
		}

		static Tuple<string, Action<Form>> Step(string form, Action<Form> act) => Tuple.Create(form, act);

		static void Pick(Control f, string combo, string item)
		{
			ComboBox c = HostRun.Find<ComboBox>(f, combo);
			// FindStringExact gives -1 for an absent item, which leaves nothing selected instead
			// of throwing
			c.SelectedIndex = c.FindStringExact(item);
		}

		/// <summary>
		/// each rule row joined with "|" across its sub-items; empty ones keep their place, as in
		/// "Steel ASTM A992|KS(S)||SS275"
		/// </summary>
		static string[] Listed(Form f) => HostRun.Find<ListView>(f, "listRules").Items.Cast<ListViewItem>()
			.Select(i => string.Join("|", i.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text))).ToArray();

		[Fact]
		public void CustomRulesFromTheStartDialogAreSavedAppliedAndListedAgain()
		{
			string dir = HostRun.TempDir(), model = Path.Combine(dir, "frame.json");
			File.Copy(HostRun.Example("frame.json"), model);
			Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(dir, "config"));   // the rule folder lies under ApplicationData
			try {
				// the steps follow the dialogs in the order they open, each rule dialog handing
				// control back to the start dialog before the next button is clicked
				var steps = new List<Tuple<string, Action<Form>>> {
					Step("StartExportMgtForm", f => HostRun.Click(f, "buttonSectCustom")),
					Step("DlgSectionCustomMappingRule", f => HostRun.Click(f, "addBtn")),
					Step("DlgDefineSectionMapping", f => {
						Pick(f, "cbxFamily", "W-Wide Flange");
						Pick(f, "cbxType", "W12x26");
						Pick(f, "cbxCode", "KS");
						Pick(f, "cbxName", "H 300x150x6.5/9");
						HostRun.Click(f, "buttonOK");
					}),
					Step("DlgSectionCustomMappingRule", f => HostRun.Click(f, "okBtn")),
					Step("StartExportMgtForm", f => HostRun.Click(f, "buttonMatlCustom")),
					Step("DlgMaterialCustomMappingRule", f => {
						Pick(f, "cbxRvtMaterial", "Steel ASTM A992");
						Pick(f, "cbxStandard", "KS(S)");
						Pick(f, "cbxDB", "SS275");
						HostRun.Click(f, "addBtn");
						HostRun.Click(f, "okBtn");
					}),
					Step("StartExportMgtForm", f => {
						HostRun.Set(f, "MgtFileText", Path.Combine(dir, "frame.mct"));
						HostRun.Set(f, "backupFileText", Path.Combine(dir, "frame.rmg"));
						HostRun.Click(f, "okBtn");
					}),
					// the concrete column type matches no rule and no DB name: resolved in the mapping result by a DB section of the guessed shape
					Step("DlgSectionMappingResult", f => {
						DataGridView grid = HostRun.Find<DataGridView>(f, "resultGrid");
						// Single requires exactly one row marked "Unmapped"; making its cell
						// current is what editBtn then edits
						grid.CurrentCell = grid.Rows.Cast<DataGridViewRow>().Single(r => (string)r.Cells[3].Value == "Unmapped").Cells[0];
						HostRun.Click(f, "editBtn");
					}),
					Step("DlgDefineSectionMapping", f => {
						Pick(f, "cbxCode", "KS");
						Pick(f, "cbxName", "SB 400x400");
						HostRun.Click(f, "buttonOK");
					}),
					Step("DlgSectionMappingResult", f => HostRun.Click(f, "okBtn")),
					Step("MessageBoxForm", f => f.Close()) };
				// exit code 0 and an empty step list together show every dialog came up in the
				// expected order
				Assert.Equal(0, HostRun.Run(new[] { model, "DALVITIX.ExCmdRvt2DALVITIX" }, Script(steps)));
				Assert.Empty(steps);

				string[] mct = File.ReadAllLines(Path.Combine(dir, "frame.mct"));
				// skips the *SECTION line and the three lines after it; the rows run to the first
				// empty line
				string[] sections = mct.SkipWhile(l => !l.StartsWith("*SECTION")).Skip(4).TakeWhile(l => l != "").ToArray();
				// the section from the custom rule and the one picked in the mapping result are
				// both written as KS DB sections
				Assert.Contains(sections, l => l.EndsWith(", H,  1, KS, H 300x150x6.5/9"));
				Assert.Contains(sections, l => l.EndsWith(", SB,  1, KS, SB 400x400"));
				// here the *MATERIAL line and four more lines come before the rows
				string[] materials = mct.SkipWhile(l => !l.StartsWith("*MATERIAL")).Skip(5).TakeWhile(l => l != "").ToArray();
				Assert.Contains(materials, l => l.Contains(",  STEEL,  SS275,  ") && l.EndsWith(", 1, KS(S), , SS275"));
				Assert.Contains(materials, l => l.EndsWith(", 1, EN04(RC), , C30/37"));   // the default automatic rule: the name contains a DB grade

				string[] sect = null, matl = null;
				// the emptied list takes the second run's steps, and a new Script gives them a
				// fresh 30 s clock
				steps.AddRange(new[] {
					Step("StartExportMgtForm", f => HostRun.Click(f, "buttonSectCustom")),
					Step("DlgSectionCustomMappingRule", f => { sect = Listed(f); HostRun.Click(f, "cancelBtn"); }),
					Step("StartExportMgtForm", f => HostRun.Click(f, "buttonMatlCustom")),
					Step("DlgMaterialCustomMappingRule", f => { matl = Listed(f); HostRun.Click(f, "cancelBtn"); }),
					Step("StartExportMgtForm", f => HostRun.Click(f, "cancelBtn")) });
				// no exit code is checked, since this run ends with Cancel
				HostRun.Run(new[] { model, "DALVITIX.ExCmdRvt2DALVITIX" }, Script(steps));
				// the listing comes from the rules saved in the temporary config folder by the
				// first run
				Assert.Equal(new[] { "W-Wide Flange|W12x26|By Name (DB)|KS / H 300x150x6.5/9" }, sect);
				Assert.Equal(new[] { "Steel ASTM A992|KS(S)||SS275" }, matl);
			}
			finally {
				// cleared so later tests in the process do not read this folder
				Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", null);
			}
		}

		// the section dialog of a new custom rule, opened from the start dialog; the run ends with Cancel
		static void EditNewSectionRule(string model, params Tuple<string, Action<Form>>[] edit)
		{
			// a fresh folder on each call, so the rule added by the steps is the only one listed,
			// and the last
			Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(HostRun.TempDir(), "config"));
			try {
				var steps = new List<Tuple<string, Action<Form>>> {
					Step("StartExportMgtForm", f => HostRun.Click(f, "buttonSectCustom")),
					Step("DlgSectionCustomMappingRule", f => HostRun.Click(f, "addBtn")) };
				// the caller's steps run between adding the new rule and the start dialog's Cancel
				steps.AddRange(edit);
				steps.Add(Step("StartExportMgtForm", f => HostRun.Click(f, "cancelBtn")));
				HostRun.Run(new[] { model, "DALVITIX.ExCmdRvt2DALVITIX" }, Script(steps));
				Assert.Empty(steps);
			}
			finally {
				Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", null);
			}
		}

		// a shape other than the one guessed from the Revit type
		[Fact]
		public void ASectionRuleReopensWithItsShapeAndName()
		{
			string reopened = null;
			EditNewSectionRule(HostRun.Example("frame.json"),
				Step("DlgDefineSectionMapping", f => {
					Pick(f, "cbxFamily", "W-Wide Flange");
					Pick(f, "cbxType", "W12x26");
					HostRun.Find<ComboBox>(f, "cbxShape").SelectedIndex = 1;   // Channel
					Pick(f, "cbxCode", "KS");
					Pick(f, "cbxName", "C 300x90x9/13");
					HostRun.Click(f, "buttonOK");
				}),
				Step("DlgSectionCustomMappingRule", f => {
					ListView list = HostRun.Find<ListView>(f, "listRules");
					// the rule just added is the last item, and changeBtn reopens it
					list.Items[list.Items.Count - 1].Selected = true;
					HostRun.Click(f, "changeBtn");
				}),
				Step("DlgDefineSectionMapping", f => {
					// read before Cancel closes the dialog
					reopened = HostRun.Find<ComboBox>(f, "cbxShape").Text + "|" + HostRun.Find<ComboBox>(f, "cbxName").Text;
					HostRun.Click(f, "buttonCancel");
				}),
				Step("DlgSectionCustomMappingRule", f => HostRun.Click(f, "cancelBtn")));
			Assert.Equal("Channel|C 300x90x9/13", reopened);
		}

		// a name picked under one code is not kept under another: OK asks for a name again
		[Fact]
		public void ANameIsPickedAgainAfterTheCodeChanges()
		{
			string seen = null;
			EditNewSectionRule(HostRun.Example("frame.json"),
				Step("DlgDefineSectionMapping", f => {
					Pick(f, "cbxFamily", "W-Wide Flange");
					Pick(f, "cbxType", "W12x26");
					Pick(f, "cbxCode", "KS");
					Pick(f, "cbxName", "H 300x150x6.5/9");
					Pick(f, "cbxCode", "EN");
					HostRun.Click(f, "buttonOK");
				}),
				Step("MessageBoxForm", f => {
					// read by reflection, since the message box exposes no public text
					seen = HostRun.MessageText(f);
					f.Close();
				}),
				Step("DlgDefineSectionMapping", f => HostRun.Click(f, "buttonCancel")),
				Step("DlgSectionCustomMappingRule", f => HostRun.Click(f, "cancelBtn")));
			Assert.Equal("Invalid DB Type Mapping.", seen);
		}

		// the row b -> B takes h and keeps B
		[Fact]
		public void AParameterRowChangesItsRevitParameterAndKeepsItsCivilOne()
		{
			string[] rows = null;
			EditNewSectionRule(HostRun.Example("frame.json"),
				Step("DlgDefineSectionMapping", f => {
					Pick(f, "cbxFamily", "Concrete-Rectangular-Column");
					Pick(f, "cbxType", "400x400");
					HostRun.Find<RadioButton>(f, "radioButton2").Checked = true;
					HostRun.Find<ComboBox>(f, "cbxShape").SelectedIndex = 7;
					DataGridView grid = HostRun.Find<DataGridView>(f, "dataGridView1");
					foreach (DataGridViewRow row in grid.Rows)
						row.Cells[1].Value = ((string)row.Cells[0].Value).ToUpperInvariant();
					grid.ClearSelection();
					// only the first row is selected, so buttonModRow edits b|B
					grid.Rows[0].Selected = true;
					HostRun.Click(f, "buttonModRow");
				}),
				Step("DlgDefineParamMapping", f => {
					Pick(f, "cbxRvtParam", "h");
					HostRun.Click(f, "okBtn");
				}),
				Step("DlgDefineSectionMapping", f => {
					rows = HostRun.Find<DataGridView>(f, "dataGridView1").Rows.Cast<DataGridViewRow>().Select(r => r.Cells[0].Value + "|" + r.Cells[1].Value).ToArray();
					HostRun.Click(f, "buttonCancel");
				}),
				Step("DlgSectionCustomMappingRule", f => HostRun.Click(f, "cancelBtn")));
			Assert.Equal(new[] { "h|B", "h|H" }, rows);
		}

		// a type without a value for a parameter of its family: the parameter mapped to it sizes nothing, so the sizes are refused
		[Fact]
		public void AParameterWithoutAValueInTheExampleTypeIsNotTakenForAnother()
		{
			string model = Path.Combine(HostRun.TempDir(), "frame.json"), seen = null;
			// drops the bf value from W12x26's params in the model text; Replace changes nothing
			// if that exact text is absent
			File.WriteAllText(model, File.ReadAllText(HostRun.Example("frame.json")).Replace("\"W12x26\", \"family\": 310, \"params\": { \"bf\": 0.5408, ", "\"W12x26\", \"family\": 310, \"params\": { "));
			EditNewSectionRule(model,
				Step("DlgDefineSectionMapping", f => {
					Pick(f, "cbxFamily", "W-Wide Flange");
					Pick(f, "cbxType", "W12x26");
					HostRun.Find<RadioButton>(f, "radioButton2").Checked = true;
					HostRun.Find<ComboBox>(f, "cbxShape").SelectedIndex = 2;   // I-Section
					// a row whose Revit name is not a key here throws KeyNotFoundException
					Dictionary<string, string> civil = new Dictionary<string, string> { { "bf", "B1" }, { "d", "H" }, { "tf", "tf1" }, { "tw", "tw" } };
					foreach (DataGridViewRow row in HostRun.Find<DataGridView>(f, "dataGridView1").Rows)
						row.Cells[1].Value = civil[(string)row.Cells[0].Value];
					HostRun.Click(f, "buttonOK");
				}),
				Step("MessageBoxForm", f => f.Close()),   // the type's section cannot be told without bf
				Step("MessageBoxForm", f => {
					seen = HostRun.MessageText(f);
					f.Close();
				}),
				Step("DlgDefineSectionMapping", f => HostRun.Click(f, "buttonCancel")),
				Step("DlgSectionCustomMappingRule", f => HostRun.Click(f, "cancelBtn")));
			Assert.Equal("Invalid User Type Mapping.", seen);
		}

		[Fact]
		public void AutoRulesSavedByTheirDialogsDriveNameNormalisationAndMaterialMatching()
		{
			Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(HostRun.TempDir(), "config"));
			try {
				// a fresh rule set, loaded from the empty temporary config, is placed in the
				// static field before either dialog is made
				ExCmdRvt2DALVITIX.myMappingRule = new MappingRule();
				ExCmdRvt2DALVITIX.myMappingRule.LoadMappingRules();
				using (DlgSectionAutoMappingRule dlg = new DlgSectionAutoMappingRule()) {
					dlg.Show();   // a button clicks only when shown
					// matching keeps case, so only upper-case "UB" is replaced
					HostRun.Find<CheckBox>(dlg, "chkIgnoreCase").Checked = false;
					HostRun.Set(dlg, "txtFind", "UB");
					HostRun.Set(dlg, "txtReplace", "H");
					HostRun.Click(dlg, "addBtn");
					HostRun.Click(dlg, "okBtn");
				}
				using (DlgMaterialAutoMappingRule dlg = new DlgMaterialAutoMappingRule()) {
					dlg.Show();
					ListView list = HostRun.Find<ListView>(dlg, "listRules");
					// counts down from the starting number of items and always removes the first,
					// since each removal shifts the rest up
					for (int n = list.Items.Count; n > 0; n--) {
						list.Items[0].Selected = true;
						HostRun.Click(dlg, "removeBtn");
					}
					Pick(dlg, "cbxStandard", "KS(S)");
					HostRun.Click(dlg, "addBtn");
					HostRun.Find<RadioButton>(dlg, "rdoEqual").Checked = true;
					HostRun.Click(dlg, "okBtn");
				}

				// a new MappingRule reads back what the two dialogs saved
				MappingRule rule = new MappingRule();
				rule.LoadMappingRules();
				rule.MakeAutomaticRule();
				// DelegateConvSect rewrites its ref argument; the wrapper returns the rewritten
				// name
				Func<string, string> conv = n => { MappingRule.DelegateConvSect(ref n); return n; };
				Assert.Equal(conv("H 400x200x8/13"), conv("UB400*200*8/13"));   // the default replacements, then the user's
				// with case kept, the lower-case name does not reach the same form
				Assert.NotEqual(conv("H 400x200x8/13"), conv("h400x200x8/13"));

				Func<string, R2G.MaterialMappingResult> matl = n => {
					R2G.MaterialMappingResult mmr = new R2G.MaterialMappingResult();
					// a Material holding only a name; the result is written into mmr
					rule.FindMatlMapping(new Autodesk.Revit.DB.Material { Name = n }, mmr);
					return mmr;
				};
				R2G.MaterialMappingResult hit = matl("SS275");
				Assert.Equal(new[] { "KS(S)", "SS275" }, new[] { hit.GenMaterial.standard, hit.GenMaterial.db });
				Assert.Equal(MappedBy.Automatic, matl("Steel SS275").eMappedBy);   // equal, not contains
				Assert.Equal(MappedBy.Automatic, matl("S355").eMappedBy);          // EN05(S) is no longer searched
			}
			finally {
				Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", null);
			}
		}
	}
}
