/*
 * Lets the user map the section of a Revit family type to a Gen section, either by picking a
 * catalog code and name or by pairing the family's section parameters with the chosen shape's Gen
 * parameters. The constructor opens the family for editing and caches its type parameters and
 * their values, which the grids read later. OnLoad then guesses a shape from a REX analysis of the
 * symbol, fills the combos and grids, and restores a saved mapping in Modify mode. Combo and grid
 * handlers keep result.GenSection, GenSizes and the two previews in step. OK writes the mapping
 * method and parameter pairs into result.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;

using Autodesk.Revit.DB;

using REX.ContentGenerator;
using REX.ContentGenerator.Families;
using REX.ContentGenerator.Geometry;
using sectUtil = GenExpt.SectionUtil;

namespace DALVITIX.G2R
{
    /// <summary>
    /// Modal dialog whose output is the SectionMappingResult held in result; the caller reads it
    /// after DialogResult.OK.
    /// </summary>
    public class DlgDefineSectionMapping : Form
    {
        /// <summary>
        /// New lets the user pick any family and type. Modify and Resolve lock both combos to the
        /// given symbol, and only that symbol's type is read from the family.
        /// </summary>
        internal enum Mode
        {
            New,
            Modify,
            Resolve
        }

        internal enum Method
        {
            ByName,
            ByParameter
        }

        /// <summary>
        /// Null in New mode until a type is picked in cbxType; picking a family resets it to null.
        /// </summary>
        internal FamilySymbol symbol;
        /// <summary>
        /// Its GenSection shape, code and name are written directly by the combo handlers. OK adds
        /// eMappedBy and parameters. In New mode, picking a type replaces it with a fresh instance.
        /// </summary>
        internal SectionMappingResult result;

        /// <summary>
        /// Family name to its symbols, filled only when the dialog starts without a symbol; its
        /// keys fill cbxFamily.
        /// </summary>
        private Dictionary<string, List<FamilySymbol>> _fsList;
        private List<FamilySymbol> loaded_fam_types;
        private List<FamilyType> fam_types;
        /// <summary>
        /// Non-instance parameters of the chosen section group, found by GetRexRevitFamilyInfo;
        /// they are the Revit names shown in dataGridView1.
        /// </summary>
        private List<FamilyParameter> fam_params;
        /// <summary>
        /// One list per family type, in type-name order, each holding (parameter name, value in
        /// Revit internal units) sorted by name. PopulateDataGridView2 and GetGenParamValues index
        /// it by cbxType.SelectedIndex, so its order is taken as cbxType's item order.
        /// </summary>
        private List<List<Tuple<string, double>>> fam_type_param_values;
        private Document famDoc;   // the family opened for editing, closed with the dialog or when another type is picked
        private string savedShape;   // the shape of the mapping to modify: filling the shape combo and the guess overwrite result's

        internal Mode mode { get; private set; }
        internal Method method { get; private set; }

        /// <summary>
        /// The two mapping radio buttons sit in different group boxes, so Windows Forms does not
        /// make them exclusive; radioButton1_CheckedChanged unchecks the rest of this list by hand.
        /// </summary>
        List<RadioButton> radioButtonGroup = new List<RadioButton>();

        /// <summary>
        /// smr must not be null, since its GenSection shape is saved at once. The family is read
        /// before InitializeComponent, and the saved shape is kept because GuessGenSectionShape
        /// later overwrites result.GenSection.shape.
        /// </summary>
        internal DlgDefineSectionMapping(FamilySymbol fs, SectionMappingResult smr, Mode mode)
        {
            symbol = fs;
            result = smr;
            this.mode = mode;
            savedShape = smr.GenSection.shape;

            // Without a symbol, the family list is built in OnLoad instead and the family is read
            // when a type is picked.
            if (symbol != null)
            {
                GetRexRevitFamilyInfo();
            }

            InitializeComponent();

            this.radioButtonGroup.Add(this.radioButton1);
            this.radioButtonGroup.Add(this.radioButton2);

            // Splits each grid's width evenly between its two columns.
            dataGridView1.Columns[0].Width = dataGridView1.Width / 2;
            dataGridView1.Columns[1].Width = dataGridView1.Width / 2;

            dataGridView2.Columns[0].Width = dataGridView2.Width / 2;
            dataGridView2.Columns[1].Width = dataGridView2.Width / 2;

            myFont = new Font("굴림", 9);
            // Position i in this list is paired with Gen.Section.Shapes[i], Images[i] and
            // Params[i] through cbxShape.SelectedIndex, so the order here must match those arrays.
            ShapeNames = new string[] { "Angle", "Channel", "I-Section", "T-Section", "Box", "Pipe", "Double Angle", "Solid Rectangle", "Solid Round" };

            // cbxShape is owner-drawn at a fixed height, so this height leaves room for each icon
            // drawn by cbxShape_DrawItem.
            cbxShape.ItemHeight = 25;
            cbxShape.DataSource = ShapeNames;

            // Same order as ShapeNames; cbxShape_DrawItem draws icon and name at the same index.
            ShapeIcons = new Image[9];
            ShapeIcons[0] = ResourcesSection.SecRegIcon01;
            ShapeIcons[1] = ResourcesSection.SecRegIcon02;
            ShapeIcons[2] = ResourcesSection.SecRegIcon03;
            ShapeIcons[3] = ResourcesSection.SecRegIcon04;
            ShapeIcons[4] = ResourcesSection.SecRegIcon05;
            ShapeIcons[5] = ResourcesSection.SecRegIcon06;
            ShapeIcons[6] = ResourcesSection.SecRegIcon07;
            ShapeIcons[7] = ResourcesSection.SecRegIcon08;
            ShapeIcons[8] = ResourcesSection.SecRegIcon09;
        }

        /// <summary>
        /// Fixes the mapping method first, since SetControlStates and the later steps depend on it.
        /// With a symbol, it guesses the shape, fills both grids and locks the family and type
        /// combos to single items; without one, it lists all families for New mode. Then it loads
        /// the catalog codes and, in Modify mode, restores the saved mapping.
        /// </summary>
        private void OnLoad(object sender, EventArgs e)
        {
            // Checking radioButton1 first lets the shared CheckedChanged handler uncheck
            // radioButton2 before a switch to parametric mode.
            radioButton1.Checked = true;
            if (this.mode == Mode.Modify && this.result.eMappedBy == MappedBy.Custom_Param)
            {
                radioButton1.Checked = false;
                radioButton2.Checked = true;
            }

            SetControlStates();

            if (symbol != null)
            {
                // Must come before PopulateDataGridView1, because the grid's Gen choices come from
                // the shape this guess selects.
                GuessGenSectionShape();
                PopulateDataGridView1();

                // Setting SelectedIndex raises cbxFamily_SelectedIndexChanged and
                // cbxType_SelectedIndexChanged, which return at once outside New mode.
                this.cbxFamily.Items.Add(symbol.Family.Name);
                this.cbxFamily.SelectedIndex = 0;

                this.cbxType.Items.Add(symbol.Name);
                this.cbxType.SelectedIndex = 0;

                PopulateDataGridView2();
            }
            else
            {
                // Types appear in cbxType only after a family is picked in cbxFamily.
                _fsList = Rvt.Query.Family.GetAllFamilySymbols();
                cbxFamily.Items.AddRange(_fsList.Keys.ToArray());
            }

            this.pictureBox1.Image = Gen.Section.Images[cbxShape.SelectedIndex];

            var codes = new StringCollection();
            sectUtil.Instance.GetCodeAll(codes);
            this.cbxCode.Items.AddRange(codes.Cast<string>().ToArray());

            // Puts the saved shape back over the guessed one. Setting cbxShape clears cbxCode and
            // cbxName, so they are re-selected afterwards. The code goes before the name because
            // picking a code is what fills cbxName's items.
            if (this.mode == Mode.Modify && this.result.eMappedBy == MappedBy.Custom_Name)
            {
                this.result.GenSection.shape = savedShape;
                this.cbxShape.SelectedIndex = GetShapeIndex();
                this.cbxCode.SelectedIndex = this.cbxCode.FindStringExact(this.result.GenSection.code);
                this.cbxName.SelectedIndex = this.cbxName.FindStringExact(this.result.GenSection.name);
            }
            else if (this.mode == Mode.Modify && this.result.eMappedBy == MappedBy.Custom_Param)
            {
                // Re-fills the grid from result.parameters, now offering the restored shape's Gen
                // names.
                this.result.GenSection.shape = savedShape;
                this.cbxShape.SelectedIndex = GetShapeIndex();
                PopulateDataGridView1();
            }
        }

        /// <summary>
        /// Groups every FamilySymbol of the category in the active project by family name; grouping
        /// makes the keys unique, so ToDictionary cannot meet a duplicate key.
        /// </summary>
        private Dictionary<string, List<FamilySymbol>> FindFamilyTypes(BuiltInCategory cat)
        {
            var list = new FilteredElementCollector(ExCmdRvt2DALVITIX.RvtDoc)
                .WherePasses(new ElementClassFilter(typeof(FamilySymbol)))
                .WherePasses(new ElementCategoryFilter(cat))
                .Cast<FamilySymbol>()
                .GroupBy(e => e.Family.Name)
                .ToDictionary(e => e.Key, e => e.ToList());

            return list;
        }

        /// <summary>
        /// Writes the picked shape into result and updates the shape image. Catalog code and name
        /// depend on the shape, so both are cleared. Every Gen choice in the grid is emptied and
        /// its list is replaced with the new shape's names, so ParamMappingCompleted stays false
        /// until each row is chosen again.
        /// </summary>
        private void cbxShape_SelectedIndexChanged(object sender, EventArgs e)
        {
            var combo = sender as ComboBox;
            result.GenSection.shape = Gen.Section.Shapes[combo.SelectedIndex];

            pictureBox1.Image = Gen.Section.Images[combo.SelectedIndex];


            string[] pNames = Gen.Section.Params[combo.SelectedIndex];

            this.cbxCode.SelectedIndex = -1;
            this.cbxName.SelectedIndex = -1;

            foreach (DataGridViewRow row in this.dataGridView1.Rows)
            {
                var combocell = row.Cells[1] as DataGridViewComboBoxCell;
                if (combocell != null)
                {
                    // Value is emptied before Items is replaced, so no cell keeps a name that the
                    // new list lacks.
                    combocell.Value = string.Empty;
                    combocell.Items.Clear();
                    foreach (string pName in pNames) combocell.Items.Add(pName);
                }
            }
        }

        /// <summary>
        /// Draws the Gen section on a black background through a raw device context. In name mode,
        /// sectUtil draws whatever GetGenParamValues last handed it; in parametric mode, the shape
        /// and GenSizes are set first. Nothing runs in parametric mode until GenSizes exists.
        /// </summary>
        private void pictureBox2_Paint(object sender, PaintEventArgs e)
        {
            PictureBox pb = sender as PictureBox;
            Graphics g = e.Graphics;
            g.FillRectangle(Brushes.Black, 0, 0, pb.Width, pb.Height);

            // GetHdc must be paired with ReleaseHdc below; the Graphics object cannot be drawn on
            // in between.
            System.IntPtr dc = g.GetHdc();

            if (this.IsNameMapping() && this.result != null)
            {
                sectUtil.Instance.DrawSection(dc, pb);
            }
            if (this.IsParametricMapping() && GenSizes != null)
            {
                sectUtil.Instance.SetSectionInfo(this.result.GenSection.shape, GenSizes);
                sectUtil.Instance.DrawSection(dc, pb);
            }
            g.ReleaseHdc(dc);
        }

        /// <summary>
        /// Reads the symbol with REX to get its section type, and rebuilds RvtSectPath from its
        /// contours for pictureBox3. An inactive symbol is activated and the document regenerated
        /// so it can be read. The open transaction is then rolled back, which drops the activation,
        /// and restarted so the caller still has one open. It runs on every repaint of pictureBox3.
        /// </summary>
        ESectionType RexAnalyze()
        {
            bool bTrx = false;
            if (!symbol.IsActive)
            {
                symbol.Activate();
                ExCmdRvt2DALVITIX.RvtDoc.Regenerate();
                bTrx = true;
            }

            REXConversion converter = new REX.ContentGenerator.Converters.RVTFamilyConverter(ExCmdRvt2DALVITIX.RvtCmdContext, false);
            var param = converter.GetFamily(symbol, REX.ContentGenerator.Families.ECategoryType.Column) as REXFamilyType_ParamSection;
            REXSectionParamDescription sectionParam = param.Parameters;

            ESectionType estyp = sectionParam.SectionType;
            Contour_Section data = sectionParam.GetContour(true); // 좌표계 변환시 곡선(arc, elipse)는 로컬좌표계에서 다각형으로 처리후 변환

            // When the contour is empty, the previous path is kept and painted again.
            if (data.Shape.Count > 0 && pictureBox3 != null)
            {
                // The old path holds GDI+ resources, so it is disposed before it is replaced.
                if (this.RvtSectPath != null) this.RvtSectPath.Dispose();
                this.RvtSectPath = new GraphicsPath();

                REX.Common.Geometry.BoundingBoxREXxyz bound = null;
                double coeff = 0;
                double xstart = 0;
                double ystart = 0;

                for (int idx = 0; idx < data.Shape.Count; idx++)
                {
                    List<REX.Common.Geometry.REXxyz> list = data.Shape[idx].GetPointList(true);
                    // The scale and offsets are computed once from the first contour and shared by
                    // all later ones, so every contour keeps the same position relative to the
                    // others.
                    if (idx == 0) CalcViewFactor(list, ref bound, ref coeff, ref xstart, ref ystart);
                    List<PointF> polygon = MakePolygon(list, bound, coeff, xstart, ystart);
                    this.RvtSectPath.AddPolygon(polygon.ToArray());
                }
            }

            if (bTrx)
            {
                ExCmdRvt2DALVITIX.myTransaction.RollBack();
                ExCmdRvt2DALVITIX.myTransaction.Start();
            }

            return estyp;
        }

        /// <summary>
        /// Maps model x to (x - min.x) * coeff + xstart, and flips y because screen y grows
        /// downward. Example: with pictureBox3 200 high, ystart 20 and a point at min.y, y = 200 -
        /// 20 = 180.
        /// </summary>
        List<PointF> MakePolygon(List<REX.Common.Geometry.REXxyz> points, REX.Common.Geometry.BoundingBoxREXxyz BoundBox, double coeff, double xstart, double ystart)
        {
            List<PointF> list = new List<PointF>();

            for (int i = 0; i < points.Count; i++) //시계방향으로 저장된 데이터를 반시계방향으로 변환
            {
                REX.Common.Geometry.REXxyz data = points[i];
                PointF pt = new PointF((float)((data.x - BoundBox.Min.x) * coeff + xstart),
                                       (float)(pictureBox3.Height - ((data.y - BoundBox.Min.y) * coeff + ystart)));
                list.Add(pt);
            }
            return list;
        }

        /// <summary>
        /// Fits the bounding box of the points into the central 80% of pictureBox3 with one scale,
        /// the smaller of the two axis ratios, and centres the shape on the other axis. Example:
        /// box 200x200 and a section 0.5 wide and 1.0 high give xcoeff 320 and ycoeff 160. So coeff
        /// is 160, ystart is 20 and xstart is 20 + (160 - 80) / 2 = 60. A zero extent on one axis
        /// makes that ratio infinite, so the other ratio is used.
        /// </summary>
        void CalcViewFactor(List<REX.Common.Geometry.REXxyz> points, ref REX.Common.Geometry.BoundingBoxREXxyz BoundBox, ref double coeff, ref double xstart, ref double ystart)
        {
            BoundBox = new REX.Common.Geometry.BoundingBoxREXxyz();
            foreach (var point in points) BoundBox.AddPoint(point);
            REX.Common.Geometry.REXxyz dif = BoundBox.Max - BoundBox.Min;

            double xcoeff = 0.8 * pictureBox3.Width / dif.x;   //Gdi+ is able to draw outto the edge of the bitmap
            double ycoeff = 0.8 * pictureBox3.Height / dif.y;

            if (xcoeff < ycoeff)
            {
                coeff = xcoeff;
                xstart = pictureBox3.Width * 0.1;
                ystart = pictureBox3.Height * 0.1 + (pictureBox3.Height * 0.8 - xcoeff * dif.y) / 2;
            }
            else
            {
                coeff = ycoeff;
                ystart = pictureBox3.Height * 0.1;
                xstart = pictureBox3.Width * 0.1 + (pictureBox3.Width * 0.8 - ycoeff * dif.x) / 2;
            }
        }

        /// <summary>
        /// Runs RexAnalyze again before painting, so the outline follows the current symbol;
        /// without a symbol, any earlier path is painted as it is.
        /// </summary>
        private void pictureBox3_Paint(object sender, PaintEventArgs e)
        {
            PictureBox pb = sender as PictureBox;
            Graphics g = e.Graphics;

            if (this.symbol != null)
            {
                RexAnalyze();
            }

            g.FillRectangle(Brushes.White, pb.ClientRectangle);
            g.DrawRectangle(Pens.Black, pb.ClientRectangle);

            LinearGradientBrush linGrBrush = new LinearGradientBrush(new Point(pb.ClientRectangle.Left, pb.ClientRectangle.Top),
                                                                     new Point(pb.ClientRectangle.Right, pb.ClientRectangle.Bottom),
                                                                     Color.White, Color.Gray);
            if (this.RvtSectPath != null)
            {
                g.FillPath(linGrBrush, this.RvtSectPath);
                g.DrawPath(Pens.Black, this.RvtSectPath);
            }
            // The gradient brush is created on each paint and released here.
            linGrBrush.Dispose();
        }

        /// <summary>
        /// Turns the REX section type into a Gen shape code; types not listed fall back to the
        /// default branch. SelectedIndex is then set, and the change handler is called directly
        /// because setting an unchanged index raises no event, yet the grid's Gen choices must
        /// still be refilled.
        /// </summary>
        private void GuessGenSectionShape()
        {
            ESectionType estyp = RexAnalyze();

            switch (estyp)
            {
                case ESectionType.Rectangle:
                case ESectionType.Square:
                case ESectionType.Hexagon:
                case ESectionType.Trapezoid:
                    result.GenSection.shape = "B";
                    break;
                case ESectionType.Round:
                    result.GenSection.shape = "SB";
                    break;
                case ESectionType.Tube:
                    result.GenSection.shape = "P";
                    break;
                case ESectionType.Oval:
                    result.GenSection.shape = "SR";
                    break;
                case ESectionType.I_Shape:
                case ESectionType.H_Shape:
                    result.GenSection.shape = "H";
                    break;
                case ESectionType.T_Shape:
                    result.GenSection.shape = "T";
                    break;
                case ESectionType.U_Shape:
                    result.GenSection.shape = "C";
                    break;
                case ESectionType.L_Shape:
                    result.GenSection.shape = "L";
                    break;
                case ESectionType.DoubleAngle:
                    result.GenSection.shape = "SR";
                    break;
                default:
                    result.GenSection.shape = "SB";
                    break;
            }

            this.cbxShape.SelectedIndex = GetShapeIndex();
            cbxShape_SelectedIndexChanged(cbxShape, null);
        }

        /// <summary>
        /// Holds 60 Gen size values, each at its parameter's position in Gen.Section.Params for the
        /// current shape. It is null until GetGenParamValues first runs.
        /// </summary>
        double[] GenSizes;
        GraphicsPath RvtSectPath;

        /// <summary>
        /// In Modify mode with a parametric mapping, rows come from the saved (Revit, Gen) pairs
        /// with their Gen choice set. Otherwise there is one row per Revit section parameter, in
        /// name order, with no Gen choice. Either way, the Gen combo offers the current shape's
        /// names, so the shape must be set first.
        /// </summary>
        private void PopulateDataGridView1()
        {
            dataGridView1.Rows.Clear();
            string[] namesGS = this.GetGenParameterNames();

            if (mode == Mode.Modify && result.eMappedBy == MappedBy.Custom_Param)
            {
                foreach (Tuple<string, string> tuple in result.parameters)
                {
                    DataGridViewRow row = new DataGridViewRow();

                    var cell1 = new DataGridViewTextBoxCell();
                    cell1.Value = tuple.Item1;
                    row.Cells.Add(cell1);

                    var cell2 = new DataGridViewComboBoxCell();
                    foreach (string name in namesGS) cell2.Items.Add(name);
                    cell2.Value = tuple.Item2;
                    row.Cells.Add(cell2);
                    dataGridView1.Rows.Add(row);
                }
            }
            else
            {
                string[] namesRF = this.GetRevitFamilyParameterNames();
                foreach (string item in namesRF)
                {
                    DataGridViewRow row = new DataGridViewRow();

                    var cell1 = new DataGridViewTextBoxCell();
                    cell1.Value = item;
                    row.Cells.Add(cell1);

                    var cell2 = new DataGridViewComboBoxCell();
                    foreach (string name in namesGS) cell2.Items.Add(name);

                    row.Cells.Add(cell2);
                    dataGridView1.Rows.Add(row);
                }
            }
        }

        /// <summary>
        /// Turns the start form's length unit text into a Revit unit id; any text not listed is
        /// shown as millimetres.
        /// </summary>
        private ForgeTypeId GetCurrentDisplayUnit()
        {
            string unit = ExCmdRvt2DALVITIX.start_form.getLengthUnit();
            if (unit == "m") return UnitTypeId.Meters;
            if (unit == "mm") return UnitTypeId.Millimeters;
            if (unit == "cm") return UnitTypeId.Centimeters;
            if (unit == "ft") return UnitTypeId.Feet;
            if (unit == "in") return UnitTypeId.Inches;
            return UnitTypeId.Millimeters;
        }

        /// <summary>
        /// Shows the parameter values of the type at cbxType.SelectedIndex in the display unit.
        /// Example: a length stored internally as 1.0 foot shows as 304.8 when the unit is mm. No
        /// selection leaves the grid empty.
        /// </summary>
        private void PopulateDataGridView2()
        {
            dataGridView2.Rows.Clear();

            int index = cbxType.SelectedIndex;
            if (index >= 0)
            {
                foreach (Tuple<string, double> tuple in fam_type_param_values[index])
                {
                    DataGridViewRow row = new DataGridViewRow();

                    var cell1 = new DataGridViewTextBoxCell();
                    cell1.Value = tuple.Item1;

                    var cell2 = new DataGridViewTextBoxCell();
                    var dataCon = UnitUtils.ConvertFromInternalUnits(tuple.Item2, GetCurrentDisplayUnit());
                    cell2.Value = dataCon;

                    row.Cells.Add(cell1);
                    row.Cells.Add(cell2);

                    dataGridView2.Rows.Add(row);
                }
            }
        }

        /// <summary>
        /// EditFamily needs no transaction open on the project, so the running one is rolled back
        /// first and restarted once parameters are read. Any family document opened earlier is
        /// closed unsaved before the new one replaces it. Parameters come from the structural
        /// section geometry group when any parameter uses it, and from the geometry group
        /// otherwise. Only type parameters are kept.
        /// </summary>
        private void GetRexRevitFamilyInfo()
        {
            ExCmdRvt2DALVITIX.myTransaction.RollBack();

            if (famDoc != null) famDoc.Close(false);
            Document document = famDoc = ExCmdRvt2DALVITIX.RvtDoc.EditFamily(symbol.Family);
            var fsList = Rvt.Query.Family.GetAllFamilySymbols();

            // First throws when no family in the project has the symbol's family name.
            KeyValuePair<string, List<FamilySymbol>> familyTypes = fsList.First(kvp => kvp.Key == symbol.Family.Name);

            this.loaded_fam_types = familyTypes.Value;

            this.fam_types = new List<FamilyType>();
            foreach (FamilyType type in document.FamilyManager.Types)
            {
                this.fam_types.Add(type);
            }

            // Sort out Structural Section Parameters
            ForgeTypeId structSectionGroupDef = GroupTypeId.Geometry;
            foreach (FamilyParameter param in document.FamilyManager.Parameters)
            {
                if (param.Definition.GetGroupTypeId() == GroupTypeId.StructuralSectionGeometry)
                {
                    structSectionGroupDef = GroupTypeId.StructuralSectionGeometry;
                    break;
                }
            }

            this.fam_params = new List<FamilyParameter>();
            foreach (FamilyParameter param in document.FamilyManager.Parameters)
            {
                bool isSectionParam = (param.Definition.GetGroupTypeId() == structSectionGroupDef);
                bool isTypeParam = (param.IsInstance == false);

                if (isSectionParam && isTypeParam)
                {
                    this.fam_params.Add(param);
                }
            }

            ExCmdRvt2DALVITIX.myTransaction.Start();

            List<Tuple<string, FamilyType>> name_type_tupleList = new List<Tuple<string, FamilyType>>();

            foreach (FamilyType _fs in document.FamilyManager.Types)
            {
                // Modify and Resolve keep only the symbol's own type, so the list then has one
                // entry and matches cbxType's single item at index 0.
                if (this.mode == Mode.Modify || this.mode == Mode.Resolve)
                {
                    if (_fs.Name == symbol.Name)
                        name_type_tupleList.Add(new Tuple<string, FamilyType>(_fs.Name, _fs));
                }
                else
                {
                    name_type_tupleList.Add(new Tuple<string, FamilyType>(_fs.Name, _fs));
                }
            }

            // Tuple sorting compares the names first, so the types end up in name order.
            name_type_tupleList.Sort();

            this.fam_type_param_values = new List<List<Tuple<string, double>>>();
            foreach (Tuple<string, FamilyType> name_type_tuple in name_type_tupleList)
            {
                List<Tuple<string, double>> param_value_tupleList = new List<Tuple<string, double>>();

                foreach (FamilyParameter fam_param in this.fam_params)
                {
                    double? val = name_type_tuple.Item2.AsDouble(fam_param);
                    // A type with no double value for a parameter leaves it out, so the lists can
                    // differ in length between types.
                    if (!val.HasValue) continue;
                    param_value_tupleList.Add(new Tuple<string, double>(fam_param.Definition.Name, val.Value));
                }

                // Name order here is what GetGenParamValues searches by name; dataGridView1 rows
                // list the same names sorted.
                param_value_tupleList.Sort();

                this.fam_type_param_values.Add(param_value_tupleList);
            }
        }

        private string[] GetRevitFamilyParameterNames()
        {
            List<string> namesRF = new List<string>();
            foreach (FamilyParameter param in this.fam_params)
            {
                namesRF.Add(param.Definition.Name);
            }
            namesRF.Sort();

            return namesRF.ToArray();
        }

        /// <summary>
        /// Takes the current shape from result; an unknown shape code gives index 7.
        /// </summary>
        private string[] GetGenParameterNames()
        {
            int index = this.GetShapeIndex();
            return Gen.Section.Params[index];
        }

        private string[] GetRevitFamilyTypeNames()
        {
            List<string> names = new List<string>();
            foreach (FamilySymbol fs in this.loaded_fam_types)
            {
                names.Add(fs.Name);
            }
            names.Sort();

            return names.ToArray();
        }

        /// <summary>
        /// Linear search of the Gen shape codes for result's shape. No match gives 7, which is the
        /// "Solid Rectangle" entry of ShapeNames.
        /// </summary>
        private int GetShapeIndex()
        {
            for (int i = 0; i < Gen.Section.Num; ++i)
            {
                string str = Gen.Section.Shapes[i];
                if (this.result.GenSection.shape == str)
                {
                    return i;
                }
            }

            return 7;
        }

        /// <summary>
        /// GenSizes is rebuilt first, so the check sees the grid as it is now.
        /// </summary>
        private bool CheckGenSectionParams()
        {
            GetGenParamValues();
            return sectUtil.Instance.CheckSectSize(result.GenSection.shape, GenSizes);
        }

        /// <summary>
        /// A parametric mapping is accepted only when every row has a Gen choice and sectUtil
        /// accepts the sizes; result.parameters is then rebuilt in grid row order. A name mapping
        /// only records the method, since code and name were written to result as they were picked.
        /// Each failed check shows a message and keeps the dialog open.
        /// </summary>
        private void buttonOK_Click(object sender, EventArgs e)
        {
            if (IsParametricMapping())
            {
                if (!ParamMappingCompleted())
                {
                    MessageBox.Show("Unresolved Parameter Mapping Exists.");
                    return;
                }
                if (!CheckGenSectionParams())
                {
                    MessageBox.Show("Invalid Parameter Mapping.");
                    return;
                }

                result.eMappedBy = MappedBy.Custom_Param;
                result.parameters.Clear();
                foreach (DataGridViewRow row in this.dataGridView1.Rows)
                {
                    string pRevit = row.Cells[0].Value.ToString();
                    string pGen = row.Cells[1].Value.ToString();
                    result.parameters.Add(new Tuple<string, string>(pRevit, pGen));
                }
            }
            else
            {
                result.eMappedBy = MappedBy.Custom_Name;
            }

            this.DialogResult = DialogResult.OK;
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
        }

        private bool IsNameMapping()
        {
            return this.radioButton1.Checked;
        }

        private bool IsParametricMapping()
        {
            // Anything that is not a name mapping counts as parametric, since only radioButton1 is
            // read.
            return !this.radioButton1.Checked;
        }

        /// <summary>
        /// An empty grid counts as incomplete. A row chosen as "Ignore" counts as filled.
        /// </summary>
        private bool ParamMappingCompleted()
        {
            if (this.dataGridView1.Rows.Count == 0) return false;
            foreach (DataGridViewRow row in this.dataGridView1.Rows)
            {
                if (row.Cells[1].Value == null) return false;
                if (row.Cells[1].Value.ToString() == string.Empty) return false;
            }
            return true;
        }

        /// <summary>
        /// Refreshes sizes only when every row is mapped, but always repaints the Gen preview.
        /// </summary>
        private void dataGridView1_CellValidated(object sender, DataGridViewCellEventArgs e)
        {
            if (ParamMappingCompleted())
            {
                GetGenParamValues();
            }

            this.pictureBox2.Invalidate();
        }

        /// <summary>
        /// The grid reuses its editing control, so the handler is removed before it is added, to
        /// keep it from being attached more than once.
        /// </summary>
        private void dataGridView1_EditingControlShowing(object sender, DataGridViewEditingControlShowingEventArgs e)
        {
            if (this.dataGridView1.Columns[this.dataGridView1.CurrentCell.ColumnIndex].Name.Equals("cbxCol"))
            {
                EditingControlCombo = e.Control as ComboBox;
                EditingControlCombo.DropDownClosed -= dataGridView1_ComboCellTextChanged;
                EditingControlCombo.DropDownClosed += dataGridView1_ComboCellTextChanged;
            }
        }

        ComboBox EditingControlCombo;
        /// <summary>
        /// Copies the picked item into the cell as soon as the drop-down closes, so the preview
        /// updates without the user leaving the cell.
        /// </summary>
        void dataGridView1_ComboCellTextChanged(object sender, EventArgs e)
        {
            if (EditingControlCombo.SelectedItem == null) return;
            string pName = EditingControlCombo.SelectedItem.ToString();
            this.dataGridView1.CurrentCell.Value = pName;

            if (ParamMappingCompleted())
            {
                GetGenParamValues();
                this.pictureBox2.Invalidate();
            }
        }

        /// <summary>
        /// Resets GenSizes to 60 zeros. In name mode it hands the catalog section to sectUtil and
        /// stops. Otherwise each row looks up its Revit value in the selected type's list and puts
        /// it at its Gen name's position, in internal units with no conversion. Example: if the
        /// Revit name is found with 0.25 and the Gen name is paras[1], then GenSizes[1] = 0.25.
        /// Rows that are unset, "Ignore" or not found leave zeros.
        /// </summary>
        private void GetGenParamValues()
        {
            GenSizes = Enumerable.Repeat(0.0, 60).ToArray();

            if (IsNameMapping())
            {
                sectUtil.Instance.SetSectionInfo(result.GenSection);
                return;
            }

            int index = cbxType.SelectedIndex;
            if (index >= 0)
            {
                string[] paras = Gen.Section.Params[this.cbxShape.SelectedIndex];
                List<Tuple<string, double>> list = fam_type_param_values[index];

                foreach (DataGridViewRow row in dataGridView1.Rows)
                {
                    if (row.Cells[1].Value == null) continue;
                    int rvtIndex = -1;
                    // The Revit name is trimmed before matching; the Gen name is compared as it
                    // stands.
                    string rvpara = row.Cells[0].Value.ToString().Trim();
                    for (int ii = 0; ii < list.Count; ii++)
                    {
                        if (rvpara == list[ii].Item1)
                        {
                            rvtIndex = ii;
                            break;
                        }
                    }
                    int genIndex = -1;
                    string genpara = row.Cells[1].Value.ToString();
                    if (genpara == "Ignore") continue;
                    for (int jj = 0; jj < paras.Length; jj++)
                    {
                        if (paras[jj] == genpara)
                        {
                            genIndex = jj;
                            break;
                        }
                    }

                    if (rvtIndex < 0 || genIndex < 0) continue;
                    GenSizes[genIndex] = list[rvtIndex].Item2;
                }
            }
        }

        #region - functor for drawing the shape combo

        /// <summary>
        /// Draws the icon at the left and the name 1.5 icon widths in. The item with focus keeps a
        /// silver background; every other item is painted over in white.
        /// </summary>
        private void cbxShape_DrawItem(object sender, DrawItemEventArgs e)
        {
            int x = (int)(ShapeIcons[e.Index].Width * 1.5f);
            int y = 5;

            e.Graphics.FillRectangle(Brushes.Silver, e.Bounds);
            e.Graphics.DrawString(ShapeNames[e.Index], myFont, Brushes.Black, new Point(x, e.Bounds.Y + y));
            e.Graphics.DrawImage(ShapeIcons[e.Index], new Point(e.Bounds.X, e.Bounds.Y));

            if ((e.State & DrawItemState.Focus) == 0)
            {
                e.Graphics.FillRectangle(Brushes.White, e.Bounds);
                e.Graphics.DrawString(ShapeNames[e.Index], myFont, Brushes.Black, new Point(x, e.Bounds.Y + y));
                e.Graphics.DrawImage(ShapeIcons[e.Index], new Point(e.Bounds.X, e.Bounds.Y));
            }
        }

        Font myFont;
        string[] ShapeNames;
        Image[] ShapeIcons;
        #endregion

        /// <summary>
        /// Switches controls between the catalog pickers and the parameter grid with its buttons,
        /// following the mapping method. Outside New mode, the family and type combos are locked.
        /// The Gen preview is repainted at the end because what it draws depends on the method.
        /// </summary>
        private void SetControlStates()
        {
            if (this.IsNameMapping())
            {
                this.labelType.Text = "Selected Type";

                switch (this.mode)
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
                    default:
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
            else if (this.IsParametricMapping())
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
                    default:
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
        /// Shared by both radio buttons. Only the button becoming checked acts; unchecking the
        /// other raises its own event with Checked false, which does nothing.
        /// </summary>
        private void radioButton1_CheckedChanged(object sender, EventArgs e)
        {
            RadioButton rb = sender as RadioButton;
            if (rb != null && rb.Checked == true)
            {
                foreach (RadioButton _rb in this.radioButtonGroup)
                {
                    if (_rb == rb) continue;
                    _rb.Checked = false;
                }

                SetControlStates();
            }
        }

        /// <summary>
        /// Only in New mode. Clears the symbol and lists the family's types sorted by name; picking
        /// one of them loads everything else.
        /// </summary>
        private void cbxFamily_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (this.mode != Mode.New) return;

            this.symbol = null;
            this.cbxType.Items.Clear();

            var names = _fsList[cbxFamily.SelectedItem.ToString()]
                .Select(s => s.Name)
                .ToArray();

            Array.Sort(names);

            cbxType.Items.AddRange(names);
        }

        /// <summary>
        /// The section names depend on both code and shape. When the code is cleared, the name list
        /// stays empty and result's code is left unchanged.
        /// </summary>
        private void cbxCode_SelectedIndexChanged(object sender, EventArgs e)
        {
            cbxName.SelectedIndex = -1;   // the name picked before goes with the list
            cbxName.Items.Clear();
            if (cbxCode.SelectedIndex == -1) return;

            string code = this.cbxCode.SelectedItem.ToString();
            string shape = Gen.Section.Shapes[cbxShape.SelectedIndex];
            var names = new StringCollection();
            sectUtil.Instance.GetSectionAll(code, shape, names);
            cbxName.Items.AddRange(names.Cast<string>().ToArray());

            result.GenSection.code = code;
        }

        /// <summary>
        /// Only in New mode. Looks up the picked symbol and starts a fresh result with the method
        /// matching the radio buttons. The family data must be read before the shape guess and both
        /// grids, because they read fam_params and fam_type_param_values.
        /// </summary>
        private void cbxType_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (this.mode != Mode.New) return;
            if (string.IsNullOrEmpty(cbxType.SelectedItem.ToString())) return;

            string famName = cbxFamily.SelectedItem.ToString();
            string typName = cbxType.SelectedItem.ToString();

            symbol = Rvt.Query.Family.GetFamilySymbol(famName, typName);

            if (symbol != null)
            {
                result = new SectionMappingResult();
                result.eMappedBy = MappedBy.Custom_Name;
                if (IsParametricMapping()) result.eMappedBy = MappedBy.Custom_Param;

                GetRexRevitFamilyInfo();
                GuessGenSectionShape();
                PopulateDataGridView1();
                PopulateDataGridView2();

                pictureBox3.Invalidate();
            }
        }

        private void cbxName_SelectedIndexChanged(object sender, EventArgs e)
        {
            // A cleared selection stores null as the name before the preview is refreshed.
            result.GenSection.name = cbxName.SelectedItem?.ToString();
            GetGenParamValues();
            this.pictureBox2.Invalidate();
        }

        /// <summary>
        /// A pair counts as a duplicate when any row already uses the same Gen parameter, whatever
        /// its Revit side; the Revit name given here is not compared.
        /// </summary>
        private bool ExistDuplicateParamPair(string RvtParam, string GenParam)
        {
            foreach (DataGridViewRow row in this.dataGridView1.Rows)
            {
                if (row.Cells[1].Value == null) continue;

                string _GenParam = row.Cells[1].Value.ToString();

                if (GenParam == _GenParam) return true;
            }
            return false;
        }

        /// <summary>
        /// Shows the pair picker again after each duplicate, until the pair is new or the user
        /// cancels. Each round uses a fresh dialog, so earlier picks are not kept.
        /// </summary>
        private void buttonAddRow_Click(object sender, EventArgs e)
        {
            var rvtNames = GetRevitFamilyParameterNames();
            var genNames = GetGenParameterNames();

            DlgDefineParamMapping dlg = null;
            bool Dup;
            do
            {
                dlg = new DlgDefineParamMapping(rvtNames, genNames);
                if (dlg.ShowDialog() == DialogResult.Cancel) return;
                Dup = this.ExistDuplicateParamPair(dlg.RvtParamSelected, dlg.GenParamSelected);
                if (Dup) MessageBox.Show("Coincident Mapping already exists.");
            } while (Dup);

            this.dataGridView1_addRow(dlg.RvtParamSelected, dlg.GenParamSelected);
        }

        /// <summary>
        /// The new row's Gen combo offers the current shape's names, and the preview is refreshed
        /// at once.
        /// </summary>
        private void dataGridView1_addRow(string RvtParam, string GenParam)
        {
            string[] namesGS = this.GetGenParameterNames();

            DataGridViewRow row = new DataGridViewRow();

            var cell1 = new DataGridViewTextBoxCell();
            cell1.Value = RvtParam;
            row.Cells.Add(cell1);

            var cell2 = new DataGridViewComboBoxCell();
            foreach (string name in namesGS) cell2.Items.Add(name);
            cell2.Value = GenParam;
            row.Cells.Add(cell2);

            dataGridView1.Rows.Add(row);

            GetGenParamValues();
            pictureBox2.Invalidate();
        }

        /// <summary>
        /// Works only on exactly one selected row that already has a Gen choice. The duplicate
        /// check runs only when the Gen side changed, because the row itself would otherwise match.
        /// </summary>
        private void buttonModRow_Click(object sender, EventArgs e)
        {
            int selRows = this.dataGridView1.Rows.GetRowCount(DataGridViewElementStates.Selected);

            if (selRows == 0 || selRows > 1)
            {
                MessageBox.Show("Please select a parameter mapping first.");
                return;
            }

            var selRow = this.dataGridView1.SelectedRows[0];

            if (selRow.Cells[1].Value == null)
            {
                MessageBox.Show("Please define a parameter mapping first.");
                return;
            }

            string[] rvtNames = this.GetRevitFamilyParameterNames();
            string[] genNames = this.GetGenParameterNames();
            var dlg = new DlgDefineParamMapping(rvtNames, genNames);
            dlg.RvtParamSelected = selRow.Cells[0].Value.ToString();
            dlg.GenParamSelected = selRow.Cells[1].Value.ToString();

            if (dlg.ShowDialog() == DialogResult.OK)
            {
                if (dlg.GenParamSelected != selRow.Cells[1].Value.ToString() && this.ExistDuplicateParamPair(dlg.RvtParamSelected, dlg.GenParamSelected))
                {
                    MessageBox.Show("Coincident Mapping already exists.");
                    return;
                }
                this.dataGridView1.SelectedRows[0].Cells[0].Value = dlg.RvtParamSelected;
                this.dataGridView1.SelectedRows[0].Cells[1].Value = dlg.GenParamSelected;

                GetGenParamValues();
                pictureBox2.Invalidate();
            }
        }

        /// <summary>
        /// The count is taken before removal. Removing SelectedRows[0] each pass shrinks the
        /// selection, so every selected row is deleted in turn.
        /// </summary>
        private void buttonDelRow_Click(object sender, EventArgs e)
        {
            int selRows = this.dataGridView1.Rows.GetRowCount(DataGridViewElementStates.Selected);

            if (selRows == 0)
            {
                MessageBox.Show("Please select a parameter mapping to delete.");
                return;
            }

            for (int i = 0; i < selRows; ++i)
            {
                DataGridViewRow row = this.dataGridView1.SelectedRows[0];
                this.dataGridView1.Rows.Remove(row);
            }

            GetGenParamValues();
            pictureBox2.Invalidate();
        }

        /// <summary>
        /// The family document opened for editing is closed without saving and the field cleared,
        /// so it is closed only once.
        /// </summary>
        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            if (famDoc != null) famDoc.Close(false);
            famDoc = null;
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

        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Builds the controls and wires their events. The column named "cbxCol" is the one
        /// dataGridView1_EditingControlShowing looks for. Both radio buttons use one CheckedChanged
        /// handler, and cbxShape is owner-drawn.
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

        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.PictureBox pictureBox2;
        private System.Windows.Forms.PictureBox pictureBox3;
        private System.Windows.Forms.DataGridView dataGridView1;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.Button buttonCancel;
        /// <summary>
        /// Read-only list of the selected type's values, shown in the display unit.
        /// </summary>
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
        /// <summary>
        /// Gen parameter column of dataGridView1; rows carry their own combo cells, whose items are
        /// set per row from the current shape.
        /// </summary>
        private System.Windows.Forms.DataGridViewComboBoxColumn cbxCol;
        private System.Windows.Forms.DataGridViewTextBoxColumn Parameter;
        private System.Windows.Forms.DataGridViewTextBoxColumn Value;
        private System.Windows.Forms.GroupBox groupBox4;
        private System.Windows.Forms.GroupBox groupBox3;
    }
}
