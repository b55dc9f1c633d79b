/*
 * Runs a Windows Forms dialog that maps a Revit structural profile family type to a section of the
 * external section library, in one of two ways. By name, the user picks a code and a section name
 * from GenExpt.SectionUtil. By parameter, the user pairs the family's type parameters with the
 * size parameters of a chosen shape. The constructor and the type combo open the family for
 * editing and cache each type's parameter values, and OnLoad fills the controls and guesses a
 * shape from a REX analysis of the profile. Each grid or combo change rebuilds GenSizes and
 * repaints the library preview, and OK validates and writes the mapping into result. The shared
 * Revit transaction is rolled back and restarted around family editing and type activation.
 */
using System;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using System.Collections.Generic;
using System.Collections.Specialized;
using Autodesk.Revit.DB;

using REX.Common.Geometry;
using REX.ContentGenerator.Geometry;
using REX.ContentGenerator.Families;

using Point = System.Drawing.Point;
using Color = System.Drawing.Color;
using ComboBox = System.Windows.Forms.ComboBox;

namespace DALVITIX.R2G
{
	public class DlgDefineSectionMapping : System.Windows.Forms.Form
	{
		/// <summary>
		/// New lets the user choose family and type from the combos; Modify and Resolve lock both
		/// to the symbol passed to the constructor.
		/// </summary>
		internal enum Mode { New, Modify, Resolve };
		internal enum Method { ByName, ByParameter };
		internal Mode mode { get; private set; }
		internal Method method { get; private set; }

		/// <summary>
		/// The family type being mapped; null in New mode until a type is picked, and reset to null
		/// whenever the family combo changes.
		/// </summary>
		internal Autodesk.Revit.DB.FamilySymbol symbol = null;
		/// <summary>
		/// Receives the mapping: shape, code and name in GenSection, the mapping kind in eMappedBy,
		/// and parameter pairs in parameters. The combo handlers write into it as the user edits.
		/// </summary>
		internal SectionMappingResult result = null;

        // For New
        private Dictionary<string, List<FamilySymbol>> _fsList;

        /// <summary>
        /// radioButton1 and radioButton2 sit in different group boxes, so Windows Forms does not
        /// make them exclusive; this list lets the check handler uncheck the other one by hand.
        /// </summary>
        private List<System.Windows.Forms.RadioButton> radioButtonGroup = new List<System.Windows.Forms.RadioButton>();

        /// <summary>
        /// Loaded symbols of the symbol's family, found by family name in the document.
        /// </summary>
        private List<FamilySymbol> loaded_fam_types = null;
		private List<FamilyType> fam_types = null;
		private List<FamilyParameter> fam_params = null;
		/// <summary>
		/// One list per family type, in name-sorted type order; each inner list holds (type
		/// parameter name, value in Revit internal units) pairs sorted by name. Read by
		/// cbxType.SelectedIndex.
		/// </summary>
		private List<List<System.Tuple<string, double>>> fam_type_param_values = null;
		/// <summary>
		/// Size array handed to the section library: 60 slots, where slot i holds the value mapped
		/// to the i-th name in Gen.Section.Params for the current shape; unmapped slots stay 0.
		/// </summary>
		private double[] GenSizes = null;
		/// <summary>
		/// Outline of the analysed Revit profile in pictureBox3 pixel coordinates, rebuilt by
		/// RexAnalyze and disposed before each rebuild.
		/// </summary>
		private GraphicsPath RvtSectPath = null;

		private string[] ShapeNames = null;
		private Image[] ShapeIcons = null;
		private Font myFont;

		/// <summary>
		/// The grid's combo editing control, kept so the DropDownClosed handler can read the item
		/// just chosen.
		/// </summary>
		private ComboBox EditingControlCombo = null;
		private Document famDoc = null;   // the family opened for editing, closed with the dialog or when another type is picked
		private string savedShape = null;   // the shape of the mapping to modify: filling the shape combo and the guess overwrite result's

        /// <summary>
        /// smr must not be null, since its shape is read straight away; the mode decides which
        /// controls stay editable and which family types are read.
        /// </summary>
        internal DlgDefineSectionMapping(FamilySymbol fs, SectionMappingResult smr, Mode mode)
        {
			this.symbol = fs;
			this.result = smr;
            this.mode = mode;
			// Taken before GetRexRevitFamilyInfo and before OnLoad's shape guess overwrite
			// result's shape.
			this.savedShape = smr.GenSection.shape;

			if (this.symbol != null)
            {
                // Runs before InitializeComponent because it reads only symbol, mode and the Revit
                // document, never a control.
                GetRexRevitFamilyInfo();
            }

			InitializeComponent();

			this.radioButtonGroup.Add(this.radioButton1);
			this.radioButtonGroup.Add(this.radioButton2);

			// Splits each grid's width evenly between its two columns; integer division drops a
			// pixel when the width is odd.
			this.dataGridView1.Columns[0].Width = this.dataGridView1.Width / 2;
			this.dataGridView1.Columns[1].Width = this.dataGridView1.Width / 2;
			this.dataGridView2.Columns[0].Width = this.dataGridView2.Width / 2;
			this.dataGridView2.Columns[1].Width = this.dataGridView2.Width / 2;

			this.myFont = new Font("굴림", 9);
			// The combo's index is used directly as an index into Gen.Section.Shapes, Images and
			// Params, so this order must match theirs; ShapeIcons must follow the same order.
			this.ShapeNames = new string[9]
			{
				"Angle",
				"Channel",
				"I-Section",
				"T-Section",
				"Box",
				"Pipe",
				"Double Angle",
				"Solid Rectangle",
				"Solid Round"
			};
			this.cbxShape.ItemHeight = 25;
			// Binding the data source selects index 0 and raises SelectedIndexChanged, which
			// already runs cbxShape_SelectedIndexChanged against result.
			this.cbxShape.DataSource = ShapeNames;

			this.ShapeIcons = new Image[9]
			{
				ResourcesSection.SecRegIcon01,
				ResourcesSection.SecRegIcon02,
				ResourcesSection.SecRegIcon03,
				ResourcesSection.SecRegIcon04,
				ResourcesSection.SecRegIcon05,
				ResourcesSection.SecRegIcon06,
				ResourcesSection.SecRegIcon07,
				ResourcesSection.SecRegIcon08,
				ResourcesSection.SecRegIcon09
			};

			#region Boundaries Setting

			this.groupBox2.Text = "norbevia Civil";
			this.cbxCol.HeaderText = "Civil Parameter";

			#endregion
		}

        #region *** Private Member Functions *****************************************************************
        /// <summary>
        /// Order matters: radio state first so SetControlStates and the guess see the right mapping
        /// kind, then the guess and grids, then the code list, and only in Modify the saved
        /// selections are restored last so nothing later overwrites them.
        /// </summary>
        private void OnLoad(object sender, EventArgs e)
        {
            // Name mapping is the default; only a modified parameter mapping starts with the
            // parameter radio checked.
            radioButton1.Checked = true;

            if (this.mode == Mode.Modify && this.result.eMappedBy == MappedBy.Custom_Param)
            {
                this.radioButton1.Checked = false;
                this.radioButton2.Checked = true;
            }

            SetControlStates();

            if (this.symbol != null)
            {
                // Overwrites result.GenSection.shape with the analysed shape and selects it in
                // cbxShape; in Modify the saved shape is put back further down.
                this.GuessGenSectionShape();
                this.PopulateDataGridView1();

                // With a fixed symbol each combo holds just its family name or type name; in New
                // mode the type handler returns early, so selecting index 0 here does not reload
                // the family.
                this.cbxFamily.Items.Add(this.symbol.Family.Name);
                this.cbxFamily.SelectedIndex = 0;

                this.cbxType.Items.Add(this.symbol.Name);
                this.cbxType.SelectedIndex = 0;

                this.PopulateDataGridView2();
            }
            else
            {
                // New mode: the family combo lists every family name found, and the types come in
                // only after a family is picked.
                _fsList = Rvt.Query.Family.GetAllFamilySymbols();

                cbxFamily.Items.AddRange(_fsList.Keys.ToArray());
            }

            this.pictureBox1.Image = Gen.Section.Images[this.cbxShape.SelectedIndex];

            StringCollection strColSrc = new StringCollection();
            GenExpt.SectionUtil.Instance.GetCodeAll(strColSrc);

            this.cbxCode.Items.AddRange(strColSrc.Cast<string>().ToArray());

            if (this.mode == Mode.Modify && this.result.eMappedBy == MappedBy.Custom_Name)
            {
                // Restore the saved shape first: selecting it clears code and name, then selecting
                // the code refills the name list, then the name is picked. Any other order would
                // leave the name list empty or clear the choices.
                this.result.GenSection.shape = savedShape;
                this.cbxShape.SelectedIndex = this.GetShapeIndex();
                this.cbxCode.SelectedIndex = this.cbxCode.FindStringExact(this.result.GenSection.code);
                this.cbxName.SelectedIndex = this.cbxName.FindStringExact(this.result.GenSection.name);
            }
            else if (this.mode == Mode.Modify && this.result.eMappedBy == MappedBy.Custom_Param)
            {
                this.result.GenSection.shape = savedShape;
                this.cbxShape.SelectedIndex = this.GetShapeIndex();
                // Repopulated after the shape is restored so each row's combo lists the saved
                // shape's parameter names.
                this.PopulateDataGridView1();
            }
        }

        /// <summary>
        /// Groups every family symbol of the given category in the active document by its family's
        /// name, one list of symbols per family.
        /// </summary>
        private Dictionary<string, List<FamilySymbol>> FindFamilyTypes(BuiltInCategory cat)
        {
            return new FilteredElementCollector(ExCmdRvt2DALVITIX.RvtDoc)
                    .WherePasses(new ElementClassFilter(typeof(FamilySymbol)))
                    .WherePasses(new ElementCategoryFilter(cat))
                    .Cast<FamilySymbol>()
                    .GroupBy(e => e.Family.Name) // Group by parent family name
                    .ToDictionary(e => e.Key, e => e.ToList());
        }

        /// <summary>
        /// A new shape resets everything tied to the old one: the shape code in result, the preview
        /// image, the code and name picks, and each grid row's combo, whose value is emptied so no
        /// row keeps a name from the previous shape's list.
        /// </summary>
        private void cbxShape_SelectedIndexChanged(object sender, EventArgs e)
		{
			ComboBox cbx = (ComboBox)sender;
			this.result.GenSection.shape = Gen.Section.Shapes[cbx.SelectedIndex];
			this.pictureBox1.Image = Gen.Section.Images[cbx.SelectedIndex];

			string[] genParams = Gen.Section.Params[cbx.SelectedIndex];
			this.cbxCode.SelectedIndex = -1;
			this.cbxName.SelectedIndex = -1;

			foreach (System.Windows.Forms.DataGridViewRow row in dataGridView1.Rows)
			{
				DataGridViewComboBoxCell cell = row.Cells[1] as DataGridViewComboBoxCell;
				if (cell != null)
				{
					cell.Value = string.Empty;
					cell.Items.Clear();
					foreach (string item in genParams)
					{
						cell.Items.Add(item);
					}
				}
			}
		}

		/// <summary>
		/// Draws the library section with native drawing on a device context. GetHdc and ReleaseHdc
		/// must pair, and e.Graphics must not be used between them.
		/// </summary>
		private void pictureBox2_Paint(object sender, PaintEventArgs e)
		{
			var owner = sender as PictureBox;
			//Draw rectangle on picturebox
			Graphics g = e.Graphics;

			g.FillRectangle(Brushes.Black, 0, 0, owner.Width, owner.Height);

			IntPtr hdc = g.GetHdc();

            // By name, the section info was already set by GetGenParamValues through
            // SetSectionInfo(GenSection); by parameter, it is set here from GenSizes just before
            // drawing.
            if (IsNameMapping() && this.result != null)
			{
				GenExpt.SectionUtil.Instance.DrawSection(hdc, owner);
			}
			if (IsParametricMapping() && this.GenSizes != null)
			{
				GenExpt.SectionUtil.Instance.SetSectionInfo(this.result.GenSection.shape, this.GenSizes);
				GenExpt.SectionUtil.Instance.DrawSection(hdc, owner);
			}

			g.ReleaseHdc(hdc);
		}

		/// <summary>
		/// Draws the analysed Revit profile filled with a white-to-gray diagonal gradient on a
		/// white, black-framed background.
		/// </summary>
		private void pictureBox3_Paint(object sender, PaintEventArgs e)
		{
			var owner = sender as PictureBox;
			//Draw rectangle on picturebox
			Graphics g = e.Graphics;

            if (this.symbol != null)
            {
                // Re-runs the analysis on every paint so RvtSectPath matches the current symbol
                // and box size.
                RexAnalyze();
            }

            g.FillRectangle(Brushes.White, owner.ClientRectangle);  
			g.DrawRectangle(Pens.Black, owner.ClientRectangle);

            LinearGradientBrush lgbr = new LinearGradientBrush(new Point(owner.ClientRectangle.Left, owner.ClientRectangle.Top), new Point(owner.ClientRectangle.Right, owner.ClientRectangle.Bottom),
                                                               Color.White, Color.Gray);  
			if (this.RvtSectPath != null)
            {
				g.FillPath(lgbr, this.RvtSectPath);
				g.DrawPath(Pens.Black, this.RvtSectPath);
			}
			lgbr.Dispose();
        }

        /// <summary>
        /// Maps the REX section type to a library shape code and selects that shape. Types with no
        /// listed shape, and an unknown result after a message box, fall back to "SB".
        /// </summary>
        private void GuessGenSectionShape()
		{
            switch (RexAnalyze())
            {
				case ESectionType.Rectangular:
				case ESectionType.CircleSolid:
				case ESectionType.EccentricCircle:
				case ESectionType.IsoscelesTrapezoid:
					this.result.GenSection.shape = "SB";
					break;
				case ESectionType.CircleHollow:
					this.result.GenSection.shape = "SB";
					break;
				case ESectionType.CircleHP:
					this.result.GenSection.shape = "P";
					break;
				case ESectionType.Cross:
					this.result.GenSection.shape = "SR";
					break;
				case ESectionType.Ishape:
					this.result.GenSection.shape = "H";
					break;
				case ESectionType.IshapeAsymmetric:
					this.result.GenSection.shape = "H";
					break;
				case ESectionType.Tshape:
					this.result.GenSection.shape = "T";
					break;
				case ESectionType.Cshape:
					this.result.GenSection.shape = "C";
					break;
				case ESectionType.Lshape:
					this.result.GenSection.shape = "L";
					break;
				case ESectionType.RegularPolygon:
					this.result.GenSection.shape = "SR";
					break;
				case ESectionType.Unknown:
					MessageBox.Show("Unable to find a parametric section.");
					this.result.GenSection.shape = "SB";
					break;
				case ESectionType.ArbitraryParametric:
				case ESectionType.ComputedProperties:
				default:
                    this.result.GenSection.shape = "SB";
                    break;
            }

			this.cbxShape.SelectedIndex = this.GetShapeIndex();
			// Called directly because setting SelectedIndex to the index the combo already has
			// raises no change event, yet the grid combos still have to be reset.
			this.cbxShape_SelectedIndexChanged(this.cbxShape, null);
		}

        /// <summary>
        /// Returns the REX section type of symbol and, when pictureBox3 exists and the contour has
        /// loops, rebuilds RvtSectPath from the contour. An inactive symbol is activated and the
        /// document regenerated first; the shared transaction is then rolled back and restarted to
        /// discard that change, on both return paths.
        /// </summary>
        private ESectionType RexAnalyze()
        {
			bool activate_flag = false;
			if (!symbol.IsActive)
			{
				symbol.Activate();
				ExCmdRvt2DALVITIX.RvtDoc.Regenerate();
				activate_flag = true;
			}

			var rvtFamType = new REX.ContentGenerator.Converters.RVTFamilyConverter(ExCmdRvt2DALVITIX.RvtCmdContext, false).GetFamily(this.symbol, ECategoryType.OST_StructConnectionProfiles);
            if (rvtFamType == null)
            {
                if (activate_flag)
                {
                    ExCmdRvt2DALVITIX.myTransaction.RollBack();
                    ExCmdRvt2DALVITIX.myTransaction.Start();
                }
                return ESectionType.Unknown;
            }
            else
            {
                // The converter's result is cast to the parametric section family type; Parameters
                // gives both the section type and the contour.
                var paramSection = (rvtFamType as REX.ContentGenerator.Families.REXFamilyType_ParamSection).Parameters;
                ESectionType esType = paramSection.SectionType;

                Contour_Section contour = paramSection.GetContour(true);

                if (contour.Shape.Count > 0 && pictureBox3 != null)
                {
                    if (RvtSectPath != null) RvtSectPath.Dispose();
                    RvtSectPath = new GraphicsPath();

                    BoundingBoxREXxyz BoundBox = null;
                    double coeff = 0.0;
                    double xstart = 0.0, ystart = 0.0;
                    for (int i = 0; i < contour.Shape.Count; i++)
                    {
                        var curves = contour.Shape[i].GetPointList(true);

                        // The scale and offsets come from the first contour loop only and are
                        // reused for every later loop, so inner loops stay placed relative to the
                        // outer one.
                        if (i == 0)
                        {
                            CalcViewFactor(curves, ref BoundBox, ref coeff, ref xstart, ref ystart);
                        }
                        var polyPoints = this.MakePolygon(curves, BoundBox, coeff, xstart, ystart);
                        this.RvtSectPath.AddPolygon(polyPoints.ToArray());
                    }
                }

                if (activate_flag)
                {
                    ExCmdRvt2DALVITIX.myTransaction.RollBack();
                    ExCmdRvt2DALVITIX.myTransaction.Start();
                }

                return esType;
            }
        }

        /// <summary>
        /// Maps model points into picture pixels: shift by the bounding box minimum, scale by
        /// coeff, add the margins, then flip y because screen y grows downward. Example: with coeff
        /// 16, xstart 20, ystart 34, a point 2 above Min.y in a 100-pixel-high box lands at y = 100
        /// - (34 + 32) = 34.
        /// </summary>
        private List<PointF> MakePolygon(List<REXxyz> points, BoundingBoxREXxyz BoundBox, double coeff, double xstart, double ystart)
        {
            List<PointF> polyPoints = new List<PointF>();

            for (int i = 0; i < points.Count; i++)
            {
                REXxyz rex = points[i];
                PointF revit = new PointF((float)(xstart + (rex.x - BoundBox.Min.x) * coeff), (float)(pictureBox3.Height - (ystart + (rex.y - BoundBox.Min.y) * coeff)));
                polyPoints.Add(revit);
            }
            return polyPoints;
        }

        /// <summary>
        /// Fits the box into the middle 80% of pictureBox3 with the smaller of the two axis scales,
        /// leaves 10% margins, and centers along the other axis. Example: a 200x100 box and a 10x2
        /// outline give x scale 16 and y scale 40; 16 wins, xstart = 20 and ystart = 10 + (80 - 32)
        /// / 2 = 34.
        /// </summary>
        private void CalcViewFactor(List<REXxyz> points, ref BoundingBoxREXxyz BoundBox, ref double coeff, ref double xstart, ref double ystart)
        {
            BoundBox = new BoundingBoxREXxyz();
            foreach (var pt in points)
            {
                BoundBox.AddPoint(pt);
            }

            REXxyz diff = BoundBox.Max - BoundBox.Min;
            double tmpCoeff_x = (0.8 * pictureBox3.Width) / diff.x;
            double tmpCoeff_y = (0.8 * pictureBox3.Height) / diff.y;

            if (tmpCoeff_x < tmpCoeff_y)
            {
                coeff = tmpCoeff_x;
                xstart = (0.1) * pictureBox3.Width;
                ystart = (0.1) * pictureBox3.Height + ((0.8 * pictureBox3.Height) - (tmpCoeff_x * diff.y)) / 2.0;
            }
            else
            {
                coeff = tmpCoeff_y;
                ystart = (0.1) * pictureBox3.Height;
                xstart = (0.1) * pictureBox3.Width + ((0.8 * pictureBox3.Width) - (tmpCoeff_y * diff.x)) / 2.0;
            }
        }

        /// <summary>
        /// In Modify with a parameter mapping the rows come from the saved pairs, with their saved
        /// library names selected. Otherwise there is one row per type parameter of the family,
        /// sorted, with nothing selected yet.
        /// </summary>
        private void PopulateDataGridView1()
		{
			this.dataGridView1.Rows.Clear();

			// Populate cells of the second column using genParams
			string[] genParams = this.GetGenParameterNames();
			if (this.mode == Mode.Modify && this.result.eMappedBy == MappedBy.Custom_Param)
			{
				// Populate DataGridView using "this.result.parameters"
				foreach (System.Tuple<string, string> pair in this.result.parameters)
				{
					System.Windows.Forms.DataGridViewRow row = new System.Windows.Forms.DataGridViewRow();
					System.Windows.Forms.DataGridViewTextBoxCell cell1 = new System.Windows.Forms.DataGridViewTextBoxCell();
					cell1.Value = pair.Item1;
					row.Cells.Add(cell1);
					DataGridViewComboBoxCell cell2 = new DataGridViewComboBoxCell();
					foreach (string item in genParams)
					{
						cell2.Items.Add(item);
					}
					cell2.Value = pair.Item2;
					row.Cells.Add(cell2);
					this.dataGridView1.Rows.Add(row);
				}
			}
			else
			{
				string[] famParams = this.GetRevitFamilyParameterNames();

				// Populate first column using famParams
				foreach (string param in famParams)
				{
					System.Windows.Forms.DataGridViewRow row = new System.Windows.Forms.DataGridViewRow();
					System.Windows.Forms.DataGridViewTextBoxCell cell1 = new System.Windows.Forms.DataGridViewTextBoxCell();
					cell1.Value = param;

					DataGridViewComboBoxCell cell2 = new DataGridViewComboBoxCell();
					foreach (string item in genParams)
					{
						cell2.Items.Add(item);
					}
					row.Cells.Add(cell1);
					row.Cells.Add(cell2);

					this.dataGridView1.Rows.Add(row);
				}
			}
		}

		/// <summary>
		/// Converts the start form's length unit text to a Revit unit; any text other than m, mm,
		/// cm, ft or in falls back to millimeters.
		/// </summary>
		private ForgeTypeId GetCurrentDisplayUnit()
		{
			var unit = ExCmdRvt2DALVITIX.start_form.getLengthUnit();
            if (unit == "m")
            {
                return UnitTypeId.Meters;
            }
            else if (unit == "mm")
            {
                return UnitTypeId.Millimeters;
            }
            else if (unit == "cm")
            {
                return UnitTypeId.Centimeters;
            }
            else if (unit == "ft")
            {
                return UnitTypeId.Feet;
            }
            else if (unit == "in")
            {
                return UnitTypeId.Inches;
            }
			return UnitTypeId.Millimeters;
		}

        /// <summary>
        /// Shows the selected type's parameter values in the display unit. Example: an internal
        /// value of 1 (foot) shows as 304.8 when the unit is mm. Shows nothing when no type is
        /// selected or no types were read.
        /// </summary>
        private void PopulateDataGridView2()
        {
			this.dataGridView2.Rows.Clear();

			int idx = this.cbxType.SelectedIndex;
			if (idx >= 0 && this.fam_type_param_values.Count > 0)
			{
				foreach (System.Tuple<string, double> record in fam_type_param_values[idx])
				{
					System.Windows.Forms.DataGridViewRow row = new System.Windows.Forms.DataGridViewRow();
					System.Windows.Forms.DataGridViewTextBoxCell cell1 = new System.Windows.Forms.DataGridViewTextBoxCell();
					cell1.Value = record.Item1;

					System.Windows.Forms.DataGridViewTextBoxCell cell2 = new System.Windows.Forms.DataGridViewTextBoxCell();

					double len = UnitUtils.ConvertFromInternalUnits(record.Item2, GetCurrentDisplayUnit());
					cell2.Value = len;

					row.Cells.Add(cell1);
					row.Cells.Add(cell2);

					this.dataGridView2.Rows.Add(row);
				}
			}
		}

		/// <summary>
		/// Opens symbol's family for editing and caches its types, its type parameters and each
		/// type's values. Closes any family opened before, so only one family document is open at a
		/// time.
		/// </summary>
		private void GetRexRevitFamilyInfo()
		{
			// The shared transaction is rolled back before EditFamily, which Revit does not allow
			// while a transaction is open in the document, and started again once the parameters
			// are read.
			ExCmdRvt2DALVITIX.myTransaction.RollBack();
			if (this.famDoc != null) this.famDoc.Close(false);
			Document FamDoc = this.famDoc = ExCmdRvt2DALVITIX.RvtDoc.EditFamily(this.symbol.Family);

            var dicAll = Rvt.Query.Family.GetAllFamilySymbols();

            // First throws if the document has no family of this name.
            this.loaded_fam_types = dicAll.First(kvp => kvp.Key == this.symbol.Family.Name).Value;

            this.fam_types = new List<FamilyType>();
			foreach (FamilyType famType in FamDoc.FamilyManager.Types)
			{
				this.fam_types.Add(famType);
			}

			// Uses the structural section geometry group when any parameter belongs to it,
			// otherwise the geometry group; only type parameters of the chosen group are kept,
			// instance parameters are skipped.
			ForgeTypeId groupType = GroupTypeId.Geometry;
			foreach (var param in FamDoc.FamilyManager.Parameters)
			{
				if ((param as FamilyParameter).Definition.GetGroupTypeId() == GroupTypeId.StructuralSectionGeometry)
				{
					groupType = GroupTypeId.StructuralSectionGeometry;
					break;
				}
			}

			this.fam_params = new List<FamilyParameter>();
			foreach (FamilyParameter fam_param in FamDoc.FamilyManager.Parameters)
			{
				if (fam_param.Definition.GetGroupTypeId() == groupType && !fam_param.IsInstance)
				{
					this.fam_params.Add(fam_param);
				}
			}

			ExCmdRvt2DALVITIX.myTransaction.Start();

			List<System.Tuple<string, FamilyType>> toSort = new List<Tuple<string, FamilyType>>();
			foreach (FamilyType famType in FamDoc.FamilyManager.Types)
			{
				// Modify and Resolve keep only the symbol's own type, so the single list lines up
				// with cbxType's single item at index 0.
				if (this.mode == Mode.Modify || this.mode == Mode.Resolve)
				{
					if (famType.Name == this.symbol.Name)
					{
						toSort.Add(new System.Tuple<string, FamilyType>(famType.Name, famType));
					}
				}
				else
				{
					toSort.Add(new System.Tuple<string, FamilyType>(famType.Name, famType));
				}
			}
			// Sorted by type name so the list order matches cbxType's name-sorted items in New
			// mode.
			toSort.Sort();

			this.fam_type_param_values = new List<List<System.Tuple<string, double>>>();
            foreach (System.Tuple<string, FamilyType> par in toSort)
            {
				List<System.Tuple<string, double>> paramValues = new List<System.Tuple<string, double>>();

				foreach (FamilyParameter fam_param in this.fam_params)
				{
					// Parameters with no numeric value for this type come back null and are left
					// out, so inner lists can be shorter than fam_params.
					var tmp = par.Item2.AsDouble(fam_param);

					if (tmp != null)
					{
                        paramValues.Add(new System.Tuple<string, double>(fam_param.Definition.Name, (double)tmp));
                    }
				}
                paramValues.Sort();
				this.fam_type_param_values.Add(paramValues);
			}
		}

		/// <summary>
		/// Sorted names of the cached type parameters; these are what the mapping rows and the pair
		/// dialog list on the Revit side.
		/// </summary>
		private string[] GetRevitFamilyParameterNames()
		{
			List<string> famParams = new List<string>();
            foreach (FamilyParameter param in this.fam_params)
            {
                famParams.Add(param.Definition.Name);
            }
            famParams.Sort();

            return famParams.ToArray();
        }

		/// <summary>
		/// Library size parameter names for the shape currently in result.
		/// </summary>
		private string[] GetGenParameterNames()
		{
			int idx = this.GetShapeIndex();
			return Gen.Section.Params[idx];
		}

		private string[] GetRevitFamilyTypeNames()
		{
			List<string> famTypeNames = new List<string>();
			foreach (FamilySymbol fSym in this.loaded_fam_types)
			{
				famTypeNames.Add(fSym.Name);
			}
			famTypeNames.Sort();
			return famTypeNames.ToArray();
		}

		/// <summary>
		/// Finds result's shape code in Gen.Section.Shapes; an unknown or null code gives index 7,
		/// the "Solid Rectangle" entry of ShapeNames.
		/// </summary>
		private int GetShapeIndex()
		{
			for (int i = 0; i < Gen.Section.Num; i++)
			{
				string shape = Gen.Section.Shapes[i];
				if (this.result.GenSection.shape == shape)
				{
					return i;
				}
			}
			return 7;//rectangle
		}

		/// <summary>
		/// Refreshes GenSizes from the grid, then asks the library whether those sizes make a valid
		/// section of the current shape.
		/// </summary>
		private bool CheckGenSectionParams()
		{
			this.GetGenParamValues();
			return GenExpt.SectionUtil.Instance.CheckSectSize(this.result.GenSection.shape, this.GenSizes);
		}

		/// <summary>
		/// Parameter mapping needs a library name in every row and sizes the library accepts, then
		/// stores the rows as (Revit, library) pairs. Name mapping needs a non-empty code and name.
		/// Any failed check shows a message and leaves the dialog open.
		/// </summary>
		private void buttonOK_Click(object sender, EventArgs e)
		{
			if (this.IsParametricMapping())
			{
				if (ParamMappingCompleted() == false)
				{
					MessageBox.Show("Unresolved User Type Mapping Exists.");
					return;
				}

				if (CheckGenSectionParams() == false)
				{
					MessageBox.Show("Invalid User Type Mapping.");
					return;
				}

				this.result.eMappedBy = MappedBy.Custom_Param;

				// Record result by populating SectionMappingResult.parameters
				this.result.parameters.Clear();
				foreach (System.Windows.Forms.DataGridViewRow row in dataGridView1.Rows)
				{
					string rvtParam = row.Cells[0].Value.ToString();
					string genParam = row.Cells[1].Value.ToString();
					this.result.parameters.Add(new System.Tuple<string, string>(rvtParam, genParam));
				}
			}
			else
			{
				if (this.result.GenSection.code == null || this.result.GenSection.code == string.Empty ||
					this.result.GenSection.name == null || this.result.GenSection.name == string.Empty)
				{
					MessageBox.Show("Invalid DB Type Mapping.");
					return;
				}

				this.result.eMappedBy = MappedBy.Custom_Name;
			}

			// Setting DialogResult closes a form shown with ShowDialog and returns OK to the
			// caller.
			this.DialogResult = System.Windows.Forms.DialogResult.OK;
		}

		private void buttonCancel_Click(object sender, EventArgs e)
		{
			this.DialogResult = System.Windows.Forms.DialogResult.Cancel;
		}

		private bool IsNameMapping()
		{
			return this.radioButton1.Checked;
		}

		private bool IsParametricMapping()
		{
			return !this.radioButton1.Checked;
		}

		/// <summary>
		/// False for an empty grid or any row whose library cell is null or empty; a row set to
		/// "Ignore" counts as filled.
		/// </summary>
		private bool ParamMappingCompleted()
		{
			if (this.dataGridView1.Rows.Count == 0)
			{
				return false;
			}

			foreach (System.Windows.Forms.DataGridViewRow row in dataGridView1.Rows)
			{
				if (row.Cells[1].Value == null)
				{
					return false;
				}
				if (row.Cells[1].Value.ToString() == string.Empty)
				{
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Rebuilds the sizes only once every row is mapped, but repaints every time.
		/// </summary>
		private void dataGridView1_CellValidated(object sender, System.Windows.Forms.DataGridViewCellEventArgs e)
		{
			if (this.ParamMappingCompleted())
			{
				this.GetGenParamValues();
			}
			this.pictureBox2.Invalidate();
		}

		/// <summary>
		/// The grid reuses one editing control for its combo cells, so the handler is detached
		/// before it is attached to keep it from firing more than once per close.
		/// </summary>
		private void dataGridView1_EditingControlShowing(System.Object sender, System.Windows.Forms.DataGridViewEditingControlShowingEventArgs e)
		{
			if (dataGridView1.Columns[dataGridView1.CurrentCell.ColumnIndex].Name.Equals("cbxCol"))
			{
				EditingControlCombo = (ComboBox)e.Control;
				EditingControlCombo.DropDownClosed -= new System.EventHandler(dataGridView1_ComboCellTextChanged);
				EditingControlCombo.DropDownClosed += new System.EventHandler(dataGridView1_ComboCellTextChanged);
			}
		}


		/// <summary>
		/// Writes the picked item into the current cell as soon as the drop-down closes, without
		/// waiting for cell validation, so the preview updates straight away once the mapping is
		/// complete.
		/// </summary>
		private void dataGridView1_ComboCellTextChanged(System.Object sender, System.EventArgs e)
		{
			if (this.EditingControlCombo.SelectedItem == null)
			{
				return;
			}

			string text = this.EditingControlCombo.SelectedItem.ToString();
			dataGridView1.CurrentCell.Value = text;

			if (this.ParamMappingCompleted())
			{
				this.GetGenParamValues();
				this.pictureBox2.Invalidate();
			}
		}

		/// <summary>
		/// Rebuilds GenSizes from zero on every call. By name, the library takes its section from
		/// GenSection and GenSizes stays zero. By parameter, each row's Revit parameter is looked
		/// up in the selected type's values and its library name in the shape's parameter list.
		/// Example: a row pairing "b" with the third library name puts the value of "b" in
		/// GenSizes[2]. Rows set to "Ignore", or whose parameter has no value for the type, are
		/// skipped.
		/// </summary>
		private void GetGenParamValues()
		{
            GenSizes = Enumerable.Repeat(0.0, 60).ToArray();

			if (this.IsNameMapping())
			{
				GenExpt.SectionUtil.Instance.SetSectionInfo(this.result.GenSection);
			}
			else
			{
				int idx = this.cbxType.SelectedIndex;
				if (idx >= 0)
				{
					string[] genParams = Gen.Section.Params[this.cbxShape.SelectedIndex];
					List<System.Tuple<string, double>> values = fam_type_param_values[idx];

					foreach (System.Windows.Forms.DataGridViewRow row in dataGridView1.Rows)
					{
						if (row.Cells[1].Value == null) continue;
						int idx1 = -1;
						string param1 = row.Cells[0].Value.ToString().Trim();
						for (int i = 0; i < values.Count; i++)
						{
							if (param1 == values[i].Item1)
							{
								idx1 = i;
								break;
							}
						}

						int idx2 = -1;
						string param2 = row.Cells[1].Value.ToString();
						if (param2 != "Ignore" && idx1 >= 0)
						{
							for (int i = 0; i < genParams.Length; i++)
							{
								if (genParams[i] == param2)
								{
									idx2 = i;
									break;
								}
							}

							if (idx2 >= 0) GenSizes[idx2] = values[idx1].Item2;
						}
					}
				}
			}
        }

		/// <summary>
		/// Draws every shape item with its icon at the left and its name after a gap of 1.5 times
		/// the icon width (a 20-pixel icon puts the text at x = 30). Items without focus are
		/// painted again on white, so only the focused item keeps the silver background.
		/// </summary>
		private void cbxShape_DrawItem(object sender, DrawItemEventArgs e)
		{
			//drawing item image.
			int imageSize = (int)(this.ShapeIcons[e.Index].Width * 1.5);

			//y-axis to draw string.
			int paddingTop = 5;

			//draw selected item
			e.Graphics.FillRectangle(Brushes.Silver, e.Bounds);
			e.Graphics.DrawString(this.ShapeNames[e.Index], this.myFont, Brushes.Black, new Point(imageSize, e.Bounds.Y + (paddingTop)));
			e.Graphics.DrawImage(this.ShapeIcons[e.Index], new Point(e.Bounds.X, e.Bounds.Y));

			//draw unselected item
			if ((e.State & DrawItemState.Focus) == 0)
			{
				e.Graphics.FillRectangle(Brushes.White, e.Bounds);
				e.Graphics.DrawString(this.ShapeNames[e.Index], this.myFont, Brushes.Black, new Point(imageSize, e.Bounds.Y + (paddingTop)));
				e.Graphics.DrawImage(this.ShapeIcons[e.Index], new Point(e.Bounds.X, e.Bounds.Y));
			}
		}

		/// <summary>
		/// Name mapping enables the code and name combos and disables the grid and its buttons;
		/// parameter mapping does the reverse. Outside New mode the family and type combos stay
		/// locked either way.
		/// </summary>
		private void SetControlStates()
		{
			if (IsNameMapping())
			{
				this.labelType.Text = "Selected Type";
				switch (mode)
				{
					case Mode.New:
						this.cbxType.Enabled = true;
						break;
					case Mode.Modify:
					case Mode.Resolve:
						this.cbxFamily.Enabled = false;
						this.cbxType.SelectedItem = this.symbol.Name;
						this.cbxType.Enabled = false;
						break;
				}

				this.label2.Enabled = true;
				this.label5.Enabled = true;
				this.cbxCode.Enabled = true;
				this.cbxName.Enabled = true;

				this.buttonAddRow.Enabled = false;
				this.buttonModRow.Enabled = false;
				this.buttonDelRow.Enabled = false;
				this.dataGridView1.Enabled = false;
			}
			else if (IsParametricMapping())
			{
				this.labelType.Text = "Example Type";
				switch (this.mode)
				{
					case Mode.New:
						this.cbxType.Enabled = true;
						break;
					case Mode.Modify:
					case Mode.Resolve:
						this.cbxFamily.Enabled = false;
						this.cbxType.Enabled = false;
						break;
				}

				this.label2.Enabled = false;
				this.label5.Enabled = false;
				this.cbxCode.Enabled = false;
				this.cbxName.Enabled = false;

				this.buttonAddRow.Enabled = true;
				this.buttonModRow.Enabled = true;
				this.buttonDelRow.Enabled = true;
				this.dataGridView1.Enabled = true;
			}

			this.pictureBox2.Invalidate();
		}

		/// <summary>
		/// Handles both radio buttons. It acts only on the one being checked, unchecks the other
		/// and applies the control states; the uncheck it causes fires this handler again, which
		/// does nothing.
		/// </summary>
		private void radioButton1_CheckedChanged(object sender, EventArgs e)
		{
			System.Windows.Forms.RadioButton rdbChecked = sender as System.Windows.Forms.RadioButton;
			if (rdbChecked != null && rdbChecked.Checked)
			{
				foreach (System.Windows.Forms.RadioButton rdb in radioButtonGroup)
				{
					if (rdb != rdbChecked)
					{
						rdb.Checked = false;
					}
				}

				this.SetControlStates();
			}
		}

		/// <summary>
		/// New mode only: dropping the symbol means nothing is mapped until a type is picked; the
		/// type list is refilled with the family's type names sorted, matching the order of
		/// fam_type_param_values.
		/// </summary>
		private void cbxFamily_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (this.mode != Mode.New) return;

			this.symbol = null;
			this.cbxType.Items.Clear();

            var item = this._fsList[cbxFamily.SelectedItem.ToString()];
            String[] fam_type_items = item.Select(s => s.Name).ToArray();
            Array.Sort(fam_type_items);

            this.cbxType.Items.AddRange(fam_type_items);
        }

		private void cbxCode_SelectedIndexChanged(object sender, EventArgs e)
		{
			this.cbxName.SelectedIndex = -1;   // the name picked before goes with the list
			this.cbxName.Items.Clear();
			if (this.cbxCode.SelectedIndex == -1)
			{
				return;
			}

			// The name list depends on both the code and the current shape, which is why changing
			// the shape clears the code.
			string code = this.cbxCode.SelectedItem.ToString();
			string shape = Gen.Section.Shapes[this.cbxShape.SelectedIndex];
			StringCollection strSrc = new StringCollection();
			GenExpt.SectionUtil.Instance.GetSectionAll(code, shape, strSrc);

			this.cbxName.Items.AddRange(strSrc.Cast<string>().ToArray());


			this.result.GenSection.code = code;

		}

		/// <summary>
		/// New mode only: resolves the picked family and type to a symbol and starts a fresh result
		/// whose mapping kind follows the radio buttons. The steps run in order: family info first,
		/// then the shape guess, then the grids that depend on the shape, then the profile repaint.
		/// </summary>
		private void cbxType_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (this.mode != Mode.New) return;

			if (string.IsNullOrEmpty(this.cbxType.SelectedItem.ToString()))
			{
				return;
            }

            string familyNm = this.cbxFamily.SelectedItem.ToString();
			string typeNm = this.cbxType.SelectedItem.ToString();
			this.symbol = Rvt.Query.Family.GetFamilySymbol(familyNm, typeNm);

			if (this.symbol != null)
			{
				this.result = new SectionMappingResult();
				this.result.eMappedBy = MappedBy.Custom_Name;
				if (IsParametricMapping())
				{
					this.result.eMappedBy = MappedBy.Custom_Param;
				}

				//determine "result.GenSection.shape"
				this.GetRexRevitFamilyInfo();
				this.GuessGenSectionShape();

				this.PopulateDataGridView1();
				this.PopulateDataGridView2();

				this.pictureBox3.Invalidate();
			}
		}

		/// <summary>
		/// With no item selected the name becomes null, which makes OK's name check fail.
		/// </summary>
		private void cbxName_SelectedIndexChanged(object sender, EventArgs e)
		{
			this.result.GenSection.name = this.cbxName.SelectedItem?.ToString();
			this.GetGenParamValues();
			this.pictureBox2.Invalidate();
		}

		/// <summary>
		/// Looks only at the library column: the pair counts as a duplicate when any row already
		/// maps to the same library parameter, whatever its Revit parameter.
		/// </summary>
		private bool ExistDuplicateParamPair(string RvtParam, string GenParam)
		{
			foreach (System.Windows.Forms.DataGridViewRow row in dataGridView1.Rows)
			{
				if (row.Cells[1].Value != null)
				{
					string genParam = row.Cells[1].Value.ToString();
					if (GenParam == genParam)
					{
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Shows a fresh pair dialog until the user cancels or picks a library parameter no row
		/// uses yet; the new row is added only after a pick passes.
		/// </summary>
		private void buttonAddRow_Click(object sender, EventArgs e)
		{
			string[] famParams = this.GetRevitFamilyParameterNames();
			string[] genParams = this.GetGenParameterNames();

			DlgDefineParamMapping child = null;
			bool bFind = false;
			do
			{
				child = new DlgDefineParamMapping(famParams, genParams);
				if (child.ShowDialog() == System.Windows.Forms.DialogResult.Cancel)
				{
					return;
				}

				bFind = ExistDuplicateParamPair(child.RvtParamSelected, child.GenParamSelected);
				if (bFind)
				{
					MessageBox.Show("Coincident Mapping already exists.");
				}
			} while (bFind == true);
			
			this.dataGridView1_addRow(child.RvtParamSelected, child.GenParamSelected);
		}

		/// <summary>
		/// Builds a row with the given pair and a combo listing the current shape's library names,
		/// then refreshes the sizes and preview.
		/// </summary>
		private void dataGridView1_addRow(string RvtParam, string GenParam)
		{
			string[] genParams = this.GetGenParameterNames();

			System.Windows.Forms.DataGridViewRow row = new System.Windows.Forms.DataGridViewRow();

			System.Windows.Forms.DataGridViewTextBoxCell cell1 = new System.Windows.Forms.DataGridViewTextBoxCell();
			cell1.Value = RvtParam;
			row.Cells.Add(cell1);

			DataGridViewComboBoxCell cell2 = new DataGridViewComboBoxCell();
			foreach (string item in genParams)
			{
				cell2.Items.Add(item);
			}
			cell2.Value = GenParam;
			row.Cells.Add(cell2);

			dataGridView1.Rows.Add(row);

			this.GetGenParamValues();
			this.pictureBox2.Invalidate();
		}

		/// <summary>
		/// Needs exactly one selected row that already has a library parameter. The duplicate check
		/// runs only when the library parameter changed, so keeping it does not match against the
		/// row itself.
		/// </summary>
		private void buttonModRow_Click(object sender, EventArgs e)
		{
			int selectedRowCount = this.dataGridView1.Rows.GetRowCount(DataGridViewElementStates.Selected);
			if (selectedRowCount == 0 || selectedRowCount > 1)
			{
				MessageBox.Show("Please select a parameter mapping first.");
				return;
			}

			System.Windows.Forms.DataGridViewRow row = this.dataGridView1.SelectedRows[0];
			if (row.Cells[1].Value == null)
			{
				MessageBox.Show("Please define a parameter mapping first.");
				return;
			}

			string[] famParams = this.GetRevitFamilyParameterNames();
			string[] genParams = this.GetGenParameterNames();

			//if there is any previous selection, it should be set as child's initial value

			DlgDefineParamMapping child = new DlgDefineParamMapping(famParams, genParams);
			child.RvtParamSelected = row.Cells[0].Value.ToString();
			child.GenParamSelected = row.Cells[1].Value.ToString();
			if (child.ShowDialog() == System.Windows.Forms.DialogResult.OK)
			{
				if (child.GenParamSelected != row.Cells[1].Value.ToString() && ExistDuplicateParamPair(child.RvtParamSelected, child.GenParamSelected))
				{
					MessageBox.Show("Coincident Mapping already exists.");
					return;
				}

				this.dataGridView1.SelectedRows[0].Cells[0].Value = child.RvtParamSelected;
				this.dataGridView1.SelectedRows[0].Cells[1].Value = child.GenParamSelected;
				this.GetGenParamValues();
				this.pictureBox2.Invalidate();
			}
		}

		/// <summary>
		/// Removing a row drops it from SelectedRows, so index 0 always yields the next selected
		/// row and the loop runs exactly once per selected row.
		/// </summary>
		private void buttonDelRow_Click(object sender, EventArgs e)
		{
			int selectedRowCount = this.dataGridView1.Rows.GetRowCount(System.Windows.Forms.DataGridViewElementStates.Selected);
			if (selectedRowCount == 0)
			{
				MessageBox.Show("Please select a parameter mapping to delete.");
				return;
			}

			for (int i = 0; i < selectedRowCount; i++)
			{
				System.Windows.Forms.DataGridViewRow row = this.dataGridView1.SelectedRows[0];
				dataGridView1.Rows.Remove(row);
			}

			this.GetGenParamValues();
			this.pictureBox2.Invalidate();
		}
#endregion

		/// <summary>
		/// Closes the family opened for editing without saving, whichever way the dialog ends.
		/// </summary>
		protected override void OnFormClosed(FormClosedEventArgs e)
		{
			if (this.famDoc != null) this.famDoc.Close(false);
			this.famDoc = null;
			base.OnFormClosed(e);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Designer layout: the controls, their resources and the event wiring used by the handlers
		/// above.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DlgDefineSectionMapping));
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.pictureBox2 = new System.Windows.Forms.PictureBox();
			this.pictureBox3 = new System.Windows.Forms.PictureBox();
			this.dataGridView1 = new System.Windows.Forms.DataGridView();
			this.dataGridViewTextBoxColumn1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.cbxCol = new System.Windows.Forms.DataGridViewComboBoxColumn();
			this.label1 = new System.Windows.Forms.Label();
			this.buttonOK = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.dataGridView2 = new System.Windows.Forms.DataGridView();
			this.Parameter = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.Value = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.buttonAddRow = new System.Windows.Forms.Button();
			this.buttonDelRow = new System.Windows.Forms.Button();
			this.radioButton2 = new System.Windows.Forms.RadioButton();
			this.radioButton1 = new System.Windows.Forms.RadioButton();
			this.cbxCode = new System.Windows.Forms.ComboBox();
			this.cbxName = new System.Windows.Forms.ComboBox();
			this.label2 = new System.Windows.Forms.Label();
			this.label5 = new System.Windows.Forms.Label();
			this.cbxFamily = new System.Windows.Forms.ComboBox();
			this.cbxType = new System.Windows.Forms.ComboBox();
			this.labelFamily = new System.Windows.Forms.Label();
			this.labelType = new System.Windows.Forms.Label();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.cbxShape = new System.Windows.Forms.ComboBox();
			this.groupBox3 = new System.Windows.Forms.GroupBox();
			this.groupBox4 = new System.Windows.Forms.GroupBox();
			this.buttonModRow = new System.Windows.Forms.Button();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox3)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.dataGridView2)).BeginInit();
			this.groupBox1.SuspendLayout();
			this.groupBox2.SuspendLayout();
			this.groupBox3.SuspendLayout();
			this.groupBox4.SuspendLayout();
			this.SuspendLayout();
			// 
			// pictureBox1
			// 
			resources.ApplyResources(this.pictureBox1, "pictureBox1");
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.TabStop = false;
			// 
			// pictureBox2
			// 
			resources.ApplyResources(this.pictureBox2, "pictureBox2");
			this.pictureBox2.Name = "pictureBox2";
			this.pictureBox2.TabStop = false;
			this.pictureBox2.Paint += new System.Windows.Forms.PaintEventHandler(this.pictureBox2_Paint);
			// 
			// pictureBox3
			// 
			resources.ApplyResources(this.pictureBox3, "pictureBox3");
			this.pictureBox3.Name = "pictureBox3";
			this.pictureBox3.TabStop = false;
			this.pictureBox3.Paint += new System.Windows.Forms.PaintEventHandler(this.pictureBox3_Paint);
			// 
			// dataGridView1
			// 
			this.dataGridView1.AllowUserToAddRows = false;
			this.dataGridView1.AllowUserToDeleteRows = false;
			this.dataGridView1.AllowUserToResizeColumns = false;
			this.dataGridView1.AllowUserToResizeRows = false;
			this.dataGridView1.ClipboardCopyMode = System.Windows.Forms.DataGridViewClipboardCopyMode.Disable;
			this.dataGridView1.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.dataGridView1.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
			this.dataGridViewTextBoxColumn1,
			this.cbxCol});
			resources.ApplyResources(this.dataGridView1, "dataGridView1");
			this.dataGridView1.Name = "dataGridView1";
			this.dataGridView1.RowHeadersVisible = false;
			this.dataGridView1.RowTemplate.Height = 23;
			this.dataGridView1.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
			this.dataGridView1.CellValidated += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridView1_CellValidated);
			this.dataGridView1.EditingControlShowing += new System.Windows.Forms.DataGridViewEditingControlShowingEventHandler(this.dataGridView1_EditingControlShowing);
			// 
			// dataGridViewTextBoxColumn1
			// 
			resources.ApplyResources(this.dataGridViewTextBoxColumn1, "dataGridViewTextBoxColumn1");
			this.dataGridViewTextBoxColumn1.Name = "dataGridViewTextBoxColumn1";
			this.dataGridViewTextBoxColumn1.ReadOnly = true;
			this.dataGridViewTextBoxColumn1.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			// 
			// cbxCol
			// 
			resources.ApplyResources(this.cbxCol, "cbxCol");
			this.cbxCol.Name = "cbxCol";
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// buttonOK
			// 
			resources.ApplyResources(this.buttonOK, "buttonOK");
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.UseVisualStyleBackColor = true;
			this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
			// 
			// buttonCancel
			// 
			resources.ApplyResources(this.buttonCancel, "buttonCancel");
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.UseVisualStyleBackColor = true;
			this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
			// 
			// dataGridView2
			// 
			this.dataGridView2.AllowUserToAddRows = false;
			this.dataGridView2.AllowUserToDeleteRows = false;
			this.dataGridView2.AllowUserToResizeColumns = false;
			this.dataGridView2.AllowUserToResizeRows = false;
			this.dataGridView2.ClipboardCopyMode = System.Windows.Forms.DataGridViewClipboardCopyMode.Disable;
			this.dataGridView2.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.dataGridView2.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
			this.Parameter,
			this.Value});
			resources.ApplyResources(this.dataGridView2, "dataGridView2");
			this.dataGridView2.Name = "dataGridView2";
			this.dataGridView2.ReadOnly = true;
			this.dataGridView2.RowHeadersVisible = false;
			this.dataGridView2.RowTemplate.Height = 23;
			this.dataGridView2.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
			// 
			// Parameter
			// 
			resources.ApplyResources(this.Parameter, "Parameter");
			this.Parameter.Name = "Parameter";
			this.Parameter.ReadOnly = true;
			this.Parameter.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			// 
			// Value
			// 
			resources.ApplyResources(this.Value, "Value");
			this.Value.Name = "Value";
			this.Value.ReadOnly = true;
			this.Value.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			// 
			// buttonAddRow
			// 
			resources.ApplyResources(this.buttonAddRow, "buttonAddRow");
			this.buttonAddRow.Name = "buttonAddRow";
			this.buttonAddRow.UseVisualStyleBackColor = true;
			this.buttonAddRow.Click += new System.EventHandler(this.buttonAddRow_Click);
			// 
			// buttonDelRow
			// 
			resources.ApplyResources(this.buttonDelRow, "buttonDelRow");
			this.buttonDelRow.Name = "buttonDelRow";
			this.buttonDelRow.UseVisualStyleBackColor = true;
			this.buttonDelRow.Click += new System.EventHandler(this.buttonDelRow_Click);
			// 
			// radioButton2
			// 
			resources.ApplyResources(this.radioButton2, "radioButton2");
			this.radioButton2.Name = "radioButton2";
			this.radioButton2.UseVisualStyleBackColor = true;
			this.radioButton2.CheckedChanged += new System.EventHandler(this.radioButton1_CheckedChanged);
			// 
			// radioButton1
			// 
			resources.ApplyResources(this.radioButton1, "radioButton1");
			this.radioButton1.Checked = true;
			this.radioButton1.Name = "radioButton1";
			this.radioButton1.TabStop = true;
			this.radioButton1.UseVisualStyleBackColor = true;
			this.radioButton1.CheckedChanged += new System.EventHandler(this.radioButton1_CheckedChanged);
			// 
			// cbxCode
			// 
			this.cbxCode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbxCode.FormattingEnabled = true;
			resources.ApplyResources(this.cbxCode, "cbxCode");
			this.cbxCode.Name = "cbxCode";
			this.cbxCode.SelectedIndexChanged += new System.EventHandler(this.cbxCode_SelectedIndexChanged);
			// 
			// cbxName
			// 
			this.cbxName.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbxName.FormattingEnabled = true;
			resources.ApplyResources(this.cbxName, "cbxName");
			this.cbxName.Name = "cbxName";
			this.cbxName.SelectedIndexChanged += new System.EventHandler(this.cbxName_SelectedIndexChanged);
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// label5
			// 
			resources.ApplyResources(this.label5, "label5");
			this.label5.Name = "label5";
			// 
			// cbxFamily
			// 
			this.cbxFamily.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbxFamily.FormattingEnabled = true;
			resources.ApplyResources(this.cbxFamily, "cbxFamily");
			this.cbxFamily.Name = "cbxFamily";
			this.cbxFamily.SelectedIndexChanged += new System.EventHandler(this.cbxFamily_SelectedIndexChanged);
			// 
			// cbxType
			// 
			this.cbxType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbxType.FormattingEnabled = true;
			resources.ApplyResources(this.cbxType, "cbxType");
			this.cbxType.Name = "cbxType";
			this.cbxType.SelectedIndexChanged += new System.EventHandler(this.cbxType_SelectedIndexChanged);
			// 
			// labelFamily
			// 
			resources.ApplyResources(this.labelFamily, "labelFamily");
			this.labelFamily.Name = "labelFamily";
			// 
			// labelType
			// 
			resources.ApplyResources(this.labelType, "labelType");
			this.labelType.Name = "labelType";
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.labelFamily);
			this.groupBox1.Controls.Add(this.labelType);
			this.groupBox1.Controls.Add(this.cbxFamily);
			this.groupBox1.Controls.Add(this.cbxType);
			this.groupBox1.Controls.Add(this.pictureBox3);
			this.groupBox1.Controls.Add(this.dataGridView2);
			resources.ApplyResources(this.groupBox1, "groupBox1");
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.TabStop = false;
			// 
			// groupBox2
			// 
			this.groupBox2.Controls.Add(this.cbxShape);
			this.groupBox2.Controls.Add(this.pictureBox2);
			this.groupBox2.Controls.Add(this.label1);
			this.groupBox2.Controls.Add(this.pictureBox1);
			this.groupBox2.Controls.Add(this.groupBox3);
			this.groupBox2.Controls.Add(this.groupBox4);
			resources.ApplyResources(this.groupBox2, "groupBox2");
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.TabStop = false;
			// 
			// cbxShape
			// 
			this.cbxShape.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
			this.cbxShape.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbxShape.FormattingEnabled = true;
			resources.ApplyResources(this.cbxShape, "cbxShape");
			this.cbxShape.Name = "cbxShape";
			this.cbxShape.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.cbxShape_DrawItem);
			this.cbxShape.SelectedIndexChanged += new System.EventHandler(this.cbxShape_SelectedIndexChanged);
			// 
			// groupBox3
			// 
			this.groupBox3.Controls.Add(this.radioButton1);
			this.groupBox3.Controls.Add(this.cbxName);
			this.groupBox3.Controls.Add(this.label5);
			this.groupBox3.Controls.Add(this.cbxCode);
			this.groupBox3.Controls.Add(this.label2);
			resources.ApplyResources(this.groupBox3, "groupBox3");
			this.groupBox3.Name = "groupBox3";
			this.groupBox3.TabStop = false;
			// 
			// groupBox4
			// 
			this.groupBox4.Controls.Add(this.buttonAddRow);
			this.groupBox4.Controls.Add(this.buttonModRow);
			this.groupBox4.Controls.Add(this.radioButton2);
			this.groupBox4.Controls.Add(this.buttonDelRow);
			this.groupBox4.Controls.Add(this.dataGridView1);
			resources.ApplyResources(this.groupBox4, "groupBox4");
			this.groupBox4.Name = "groupBox4";
			this.groupBox4.TabStop = false;
			// 
			// buttonModRow
			// 
			resources.ApplyResources(this.buttonModRow, "buttonModRow");
			this.buttonModRow.Name = "buttonModRow";
			this.buttonModRow.UseVisualStyleBackColor = true;
			this.buttonModRow.Click += new System.EventHandler(this.buttonModRow_Click);
			// 
			// DlgDefineSectionMapping
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			resources.ApplyResources(this, "$this");
			this.ControlBox = false;
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonOK);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.groupBox2);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "DlgDefineSectionMapping";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.Load += new System.EventHandler(this.OnLoad);
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox3)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.dataGridView2)).EndInit();
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			this.groupBox2.ResumeLayout(false);
			this.groupBox2.PerformLayout();
			this.groupBox3.ResumeLayout(false);
			this.groupBox3.PerformLayout();
			this.groupBox4.ResumeLayout(false);
			this.groupBox4.PerformLayout();
			this.ResumeLayout(false);
		}

		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.PictureBox pictureBox1;
		private System.Windows.Forms.PictureBox pictureBox2;
		private System.Windows.Forms.PictureBox pictureBox3;
		private System.Windows.Forms.DataGridView dataGridView1;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Button buttonOK;
		private System.Windows.Forms.Button buttonCancel;
		private System.Windows.Forms.DataGridView dataGridView2;
		private System.Windows.Forms.Button buttonAddRow;
		private System.Windows.Forms.Button buttonDelRow;
		private System.Windows.Forms.RadioButton radioButton2;
		private System.Windows.Forms.RadioButton radioButton1;
		private System.Windows.Forms.ComboBox cbxCode;
		private System.Windows.Forms.ComboBox cbxName;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.ComboBox cbxFamily;
		private System.Windows.Forms.ComboBox cbxType;
		private System.Windows.Forms.Label labelFamily;
		private System.Windows.Forms.Label labelType;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.ComboBox cbxShape;
		private System.Windows.Forms.Button buttonModRow;
		private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn1;
		private System.Windows.Forms.DataGridViewComboBoxColumn cbxCol;
		private System.Windows.Forms.DataGridViewTextBoxColumn Parameter;
		private System.Windows.Forms.DataGridViewTextBoxColumn Value;
		private System.Windows.Forms.GroupBox groupBox4;
		private System.Windows.Forms.GroupBox groupBox3;
    }
}
