/*
 * Exports the structural analytical model of the active Revit document into an in-memory Gen
 * export database, then converts and exports that database. Execute first sets shared static state
 * (documents, window handle, start form, mapping rules, intersection manager), then gets file
 * names and units from the start dialog. It then runs a fixed sequence: collect analytical
 * elements, build Member objects with their end nodes, map sections, materials and thicknesses,
 * find intersecting member pairs, and mesh each member. Each step reads what the earlier steps
 * stored in ListMember and the static fields, so the order cannot change. A Revit transaction
 * stays open through these steps and is rolled back at the end, and members that failed to mesh
 * are listed in a summary window.
 */
namespace DALVITIX
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Text;
	using System.Diagnostics;
	using System.Reflection;
	using System.Globalization;
	using Autodesk.Revit.UI;
	using Autodesk.Revit.DB;
	using Autodesk.Revit.DB.Structure;
	using Autodesk.Revit.DB.IFC;
	using Autodesk.Revit.Attributes;
	using Autodesk.Revit.DB.Analysis;
	using Autodesk.REX.Framework;
	using System.IO;
	using System.Windows;
	using System.Windows.Forms;

	using DALVITIX.R2G;

	/// <summary>
	/// Manual mode lets Execute open its own Transaction. Each failure return and the normal path
	/// roll it back, so anything the steps change in the Revit document is discarded.
	/// </summary>
	[Transaction(TransactionMode.Manual)]
	public class ExCmdRvt2DALVITIX : IExternalCommand
	{

		//외부명령의 Execute( ) 메소드의 시작부 등 필요한 부분에서 초기화
		internal static ExternalCommandData RvtCmdContext = null;

		/// <summary>
		/// Set by Initialize from the command data and read by every later step, so no step may run
		/// before Initialize.
		/// </summary>
		internal static UIDocument RvtUIDoc = null;
		internal static Document RvtDoc = null;
		/// <summary>
		/// Wraps Revit's main window handle so the dialogs and progress forms are owned by the
		/// Revit window.
		/// </summary>
		internal static JtWindowHandle JtHndle = null;

		/// <summary>
		/// Created fresh in each Initialize; later steps read its options (export_all, mesh track
		/// bar, units) after the user closes it.
		/// </summary>
		internal static StartExportMgtForm start_form = null;

		/// <summary>
		/// Filled by CreateMemberList; the position of each member is recorded in
		/// amID2ListMemberIdx, so items must only be appended, never reordered.
		/// </summary>
		internal static List<Member> ListMember = null;

		internal static Transaction myTransaction = null;

		/// <summary>
		/// Rules are loaded and the automatic rules derived in Initialize, before
		/// FindSectionMapping and FindMaterialMapping query them.
		/// </summary>
		internal static MappingRule myMappingRule = null;

		/// <summary>
		/// Set twice in ShowStartFormDialog: once from the form's defaults before it opens, and
		/// again from the user's final choice after OK.
		/// </summary>
		internal static string MgtFileName = "";
		internal static string RmgFileName = "";
		/// <summary>
		/// Derived from MgtFileName by replacing ".mct" with ".log", e.g. "Model.mct" becomes
		/// "Model.log"; a name without ".mct" is returned unchanged.
		/// </summary>
		internal static string LogFileName = "";

		/// <summary>
		/// Built only after the start dialog returns OK; LengthRatio scales Revit lengths for
		/// section offsets and dimensions.
		/// </summary>
		internal static UnitConvFactors UnitFactor;

		/// <summary>
		/// Same signature as GetMaterial: returns success and passes the found material out through
		/// m.
		/// </summary>
		private delegate bool MaterialGetDelegator(Element e, ref Material m);
		private Dictionary<string, MaterialGetDelegator> MaterialGetters = new Dictionary<string, MaterialGetDelegator>();

		internal static string DisplayUnitType = "";
		/// <summary>
		/// Maps an analytical element id to that member's index in ListMember; CreateMemberList
		/// uses it to skip duplicates and FindIntersections uses it to find the Member of an
		/// intersecting element.
		/// </summary>
		private Dictionary<ElementId, int> amID2ListMemberIdx;

		/// <summary>
		/// Collects member pairs in FindIntersections and later supplies each member's intersection
		/// points and curves to GenerateMesh.
		/// </summary>
		internal static Rvt.IntersectionManager ixmgr = null;

		//////////////////////////////////////////////////////////////////////////////////
		public ExCmdRvt2DALVITIX()					 
		{
			MaterialGetters.Clear();
			// Registers the material getters keyed by Revit element class name: walls and floors
			// read their compound structure, family instances search their parameters.
			MaterialGetters.Add("Wall", new MaterialGetDelegator(GetWallMaterial));
			MaterialGetters.Add("FamilyInstance", new MaterialGetDelegator(GetFamilyInstanceMaterial));
			MaterialGetters.Add("Floor", new MaterialGetDelegator(GetFloorMaterial));
		}

		/// <summary>
		/// Runs the export steps in order and stops at the first step that returns false, rolling
		/// back the transaction and returning Failed. Every step after the start dialog shows its
		/// own message box on failure.
		/// </summary>
		public Result Execute(ExternalCommandData RvtExtCmdData, ref string message, ElementSet elements)
		{
			// Must run first: it sets RvtDoc, which the transaction below needs.
			Initialize(RvtExtCmdData);

			myTransaction = new Autodesk.Revit.DB.Transaction(RvtDoc, "Send Revit To norbevia Civil");
			myTransaction.Start();

			// A cancelled dialog or missing file name ends the command before any element is
			// collected.
			if (!ShowStartFormDialog()) {
				myTransaction.RollBack();
				return Result.Failed;
			}

			ICollection<Element> AnalyticalModels = CollectAnalyticalModels();

			if (!CreateMemberList(AnalyticalModels)) {
				System.Windows.Forms.MessageBox.Show("Failed to collect analytical models.");
				myTransaction.RollBack(); return Result.Failed;
			}

			if (!FindMappings()) {
				System.Windows.Forms.MessageBox.Show("Failed to find mappings.");
				myTransaction.RollBack(); return Result.Failed;
			}

			if (!FindIntersections()) {
				System.Windows.Forms.MessageBox.Show("Failed to find model intersections.");
				myTransaction.RollBack(); return Result.Failed;
			}

			if (!GenerateMesh()) {
				System.Windows.Forms.MessageBox.Show("Failed to generate elements.");
				myTransaction.RollBack(); return Result.Failed;
			}

			// Everything the export needs is now in the Gen database, so the Revit document is
			// restored before converting and exporting.
			myTransaction.RollBack();

			// norbevia Gen 메모리에 구조요소 입력 및 컨버팅 명령 실행
			Gen.ExptDatabase.Convert();
			Gen.ExptDatabase.Export();

			// Formats the failure lines with a fixed culture, so the report does not change with
			// the user's regional settings.
			CultureInfo usCulture = new CultureInfo("en-US");
			StringBuilder sb_failure = new StringBuilder();
			sb_failure.Append("Failed to send following Revit elements:\n");
			bool bAppend = false;

			// bMeshSuccess is set by MakeMesh in GenerateMesh; each member whose meshing did not
			// succeed adds one line with its analytical id, physical id (0 when none) and name.
			foreach (Member mb in ListMember) {
				if (mb.bMeshSuccess == false) {
					bAppend = true;
					sb_failure.AppendFormat(usCulture,
											  "\tAnalytical model [{0}] of physical model [{1}] named as {2}\n",
											  mb.AMID.ToString(), mb.PMID.ToString(), mb.SourceElement.Name);
				}
			}

			if (bAppend) {
				// The text ends with a newline, so the split yields the header line, one entry per
				// failed member, and a final empty entry.
				string[] failureLogs = sb_failure.ToString().Split('\n');

				ExportSummaryForm frm = new ExportSummaryForm();
				frm.HideLogButton();
				frm.updateSummaryInfo(failureLogs);
				frm.TopMost = false;
				// Shown non-modally with Revit as owner; Execute returns Succeeded while the
				// summary window stays open.
				frm.Show(JtHndle);
			}
			else {
				System.Windows.Forms.MessageBox.Show("Sending Revit Model to norbevia Civil has been done.");
			}

			return Result.Succeeded;
		}

		/// <summary>
		/// Prepares the shared static state for one run: assembly resolution, window owner, UI
		/// culture, documents, fresh start form and intersection manager, the Gen database, and the
		/// mapping rules.
		/// </summary>
		private void Initialize(ExternalCommandData RvtExtCmdData)
		{
			if (AppDomain.CurrentDomain != null) {
				// Removing before adding keeps exactly one handler when the command runs several
				// times in the same AppDomain.
				AppDomain.CurrentDomain.AssemblyResolve -= new ResolveEventHandler(OnAssemblyResolve);
				AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(OnAssemblyResolve);
			}

			RvtCmdContext = RvtExtCmdData;

			JtHndle = new JtWindowHandle(RvtExtCmdData.Application.MainWindowHandle);

			LocalizationUtilities.setUICulturePerRegistrySetting();
			LocalizationUtilities.initializeRevitString();

			RvtUIDoc = RvtCmdContext.Application.ActiveUIDocument;
			RvtDoc = RvtCmdContext.Application.ActiveUIDocument.Document;

			start_form = new StartExportMgtForm();
			ixmgr = new Rvt.IntersectionManager();

			// The Gen database instance is prepared here, before CreateMemberList adds nodes and
			// the mapping steps add sections, materials and thicknesses.
			Gen.ExptDatabase.instance.Initialize();

			//DB파일 읽기
			myMappingRule = new MappingRule();
			myMappingRule.LoadMappingRules();

			// 데이터베이스 정보로부터 자동 매핑
			myMappingRule.MakeAutomaticRule();
		}

		/// <summary>
		/// Returns true only when the user confirms with OK and both the model file name and the
		/// backup file name are non-empty.
		/// </summary>
		bool ShowStartFormDialog()
		{
			// Defaults are taken from the document's display units and its path and title before
			// the dialog opens.
			start_form.setDefaultUnits(Rvt.Query.Unit.getDefaultUnit(RvtUIDoc));
			start_form.setInitialPath(RvtDoc.PathName, RvtDoc.Title);
			MgtFileName = start_form.getMgtFileName();
			RmgFileName = start_form.getBackupFileName();
			LogFileName = MgtFileName.Replace(".mct", ".log");

			if (start_form.ShowDialog(JtHndle) != DialogResult.OK) {
				return false;
			}

			if (start_form.getMgtFileName() == "" || start_form.getBackupFileName() == "") {
				System.Windows.Forms.MessageBox.Show(JtHndle, RevitMgtText.EnterNecessaryFileName);
				return false;
			}

			// Built only on success, so UnitFactor stays as it was when the dialog is cancelled.
			UnitFactor = new UnitConvFactors(start_form.getLengthUnit(), start_form.getForceUnit());
			
			MgtFileName = start_form.getMgtFileName();
			RmgFileName = start_form.getBackupFileName();
			LogFileName = MgtFileName.Replace(".mct", ".log");
			return true;
		}

		/// <summary>
		/// Returns every AnalyticalElement in the document when the start form asks to export all,
		/// otherwise only those visible in the active view; the result may be empty.
		/// </summary>
		ICollection<Element> CollectAnalyticalModels()
		{
			ICollection<Element> AnalyticalModels = null;

			if (start_form.export_all) 
			{
				FilteredElementCollector filter = new FilteredElementCollector(RvtDoc);
				AnalyticalModels = filter.OfClass(typeof(AnalyticalElement)).ToElements();
			}
			else 
			{
				FilteredElementCollector filter = new FilteredElementCollector(RvtDoc, RvtDoc.ActiveView.Id);
				AnalyticalModels = filter.OfClass(typeof(AnalyticalElement)).ToElements();
			}

			return AnalyticalModels;
		}

		#region ASSEMBLY / DLL

		/// <summary>
		/// REX assembly(dll..) resolve
		/// </summary>
		static Assembly OnAssemblyResolve(object sender, ResolveEventArgs args)
		{
			Assembly executingAssembly = System.Reflection.Assembly.GetExecutingAssembly();


			// Hands assembly resolution to the REX helper, using this add-in's assembly as the
			// reference for where to look.
			return REXAssemblies.Resolve(sender, args, "2024", executingAssembly);
		}

		#endregion

		/// <summary>
		/// Meshes every member with one common mesh size and advances the progress form once per
		/// member. Any exception closes the form and returns false, which makes Execute roll back.
		/// </summary>
		private bool GenerateMesh()
		{
			ExportMgtProgressForm frm = new ExportMgtProgressForm();
			frm.ProgressBarLableTitle = "Generating Elements...";
			frm.progressStep = 1;
			frm.progressMaximum = ListMember.Count;
			frm.Show(JtHndle);

			// Find Valid appropriate mesh size
			double modelSpaceDiagonal = Rvt.Query.Geom.GetModelSpaceDiagonal(ListMember);

			try {
				// The size is 1% of the model diagonal times half the track bar value, e.g.
				// diagonal 200 and track bar 3 give 200 × 0.01 × 1.5 = 3.
				double meshSize = modelSpaceDiagonal * 0.01 * (start_form.GetTrackBarVal() * 0.5);

				// Mesh for Surface
				foreach (Member mb in ListMember) {
					if (mb.IsCurve == false) {
						mb.MeshSize = meshSize;
						List<XYZ> mypoints = new List<XYZ>();
						List<Curve> mycurves = new List<Curve>();
						// The lists start empty and are filled by the intersection manager with
						// this member's intersection points and curves, which MakeMesh uses
						// together with the member's own geometry.
						ixmgr.GetMyIntersections(mb, mypoints, mycurves);
						mb.MakeMesh(mypoints, mycurves);
						frm.performStep();
						frm.Update();
					}
				}

				// Mesh for Curves
				foreach (Member mb in ListMember) {
					if (mb.IsCurve == true) {
						mb.MeshSize = meshSize;
						List<XYZ> mypoints = new List<XYZ>();
						List<Curve> mycurves = new List<Curve>();
						ixmgr.GetMyIntersections(mb, mypoints, mycurves);
						mb.MakeMesh(mypoints, mycurves);
						frm.performStep();
						frm.Update();
					}
				}
			}
			catch {
				frm.Close();
				return false;
			}

			frm.Close();

			return true;
		}

		/// <summary>
		/// For each member, takes the elements whose bounding boxes overlap it, keeps only
		/// analytical elements that are in ListMember, and registers each unordered pair once with
		/// ixmgr. FindVirtualIntersections runs once, after all pairs are known.
		/// </summary>
		private bool FindIntersections()
		{
			ExportMgtProgressForm frm = new ExportMgtProgressForm();
			frm.ProgressBarLableTitle = "Finding Model Intersections...";
			frm.progressStep = 1;
			frm.progressMaximum = ListMember.Count;
			frm.Show(JtHndle);

			var added = new HashSet<Tuple<int, int>>(); // (Id1, Id2)보다 (Id2, Id1)가 크다고 보장

			try {

				foreach (Member mb in ListMember) {

					IEnumerable<Element> IXElements = FindIntersectingElements(RvtDoc, mb);
					// A member without a bounding box has no candidates and is skipped, but it
					// still advances the progress bar.
					if (IXElements == null)
						continue;

					foreach (Element e in IXElements) {

						AnalyticalElement ams = e as AnalyticalElement;
						if (ams != null && amID2ListMemberIdx.ContainsKey(ams.Id)) {
							Member mbIX = ListMember[amID2ListMemberIdx[ams.Id]];

							// search inside the list
							int min_Id = Math.Min(mb.ae.Id.IntegerValue, mbIX.ae.Id.IntegerValue);
							int max_Id = Math.Max(mb.ae.Id.IntegerValue, mbIX.ae.Id.IntegerValue);

							// Equal ids mean the member found itself through its own bounding box,
							// and no pair is added.
							if (min_Id != max_Id) {
								Tuple<int, int> newTuple = Tuple.Create(min_Id, max_Id);

								// 이전에 처리되지 않은 경우에만 AddIxPair
								if (!added.Contains(newTuple)) {
									added.Add(newTuple);
									ixmgr.AddIXPair(mb, mbIX);
								}
							}
						}
					}

					frm.performStep();
					frm.Update();
				}

				ixmgr.FindVirtualIntersections();

			}
			catch {
				frm.Close();
				return false;
			}

			frm.Close();

			return true;
		}

		/// <summary>
		/// Turns each analytical element into a Member: panels become surface members, everything
		/// else becomes a curve member. Foundations and openings are skipped. Each member gets its
		/// physical element, ids, element type and end nodes. Any exception shows its message and
		/// returns false.
		/// </summary>
		private bool CreateMemberList(ICollection<Element> AnalyticalModels)
		{
			Options MyOptions = new Options();

			ExportMgtProgressForm frm = new ExportMgtProgressForm();
			frm.ProgressBarLableTitle = "Preparing Model Export...";
			frm.progressStep = 1;
			frm.progressMaximum = AnalyticalModels.Count;
			frm.Show(JtHndle);

			amID2ListMemberIdx = new Dictionary<ElementId, int>();
			ListMember = new List<Member>();

			try {

				foreach (Element elem in AnalyticalModels) {

					AnalyticalElement ae = elem as AnalyticalElement;

					// Foundations are left out of the export but still advance the progress bar.
					if (Rvt.Query.Type.IsFoundation(ae.Category.Id.IntegerValue) == true) {
						frm.performStep();
						frm.Update();
						continue;
					}

					// physcial
					Element pe = RvtDoc.GetElement(
								AnalyticalToPhysicalAssociationManager.GetAnalyticalToPhysicalAssociationManager(RvtDoc).GetAssociatedElementId(elem.Id));

					// analytical
					AnalyticalPanel ams = elem as AnalyticalPanel;

					Member mb;

					// Openings take this branch only so that they can be skipped by the continue
					// below; they never become members.
					if (ams != null || elem is AnalyticalOpening) {
						if (ams == null)
							continue;

						mb = new Member2D();
						mb.ams = ams;
						mb.SetAsSurface();

						// Walks the panel's geometry and uses the first face of the first solid;
						// the loop stops at the break further down once a face has been found.
						IEnumerator<GeometryObject> solidit = mb.ams.get_Geometry(MyOptions).GetEnumerator();
						while (solidit.MoveNext()) {
							GeometryObject sol1 = solidit.Current;

							Solid solid = sol1 as Solid;
							if (null == solid) {
								continue;
							}

							foreach (Face face in solid.Faces) {
								mb.amFace = face;
								break;
							}

							if (mb.amFace != null) {

								// Each edge loop of the face becomes a CurveLoop, with each edge
								// taken as a curve oriented along the face, so the loops can be
								// sorted by ExporterIFCUtils.
								var curveArr1 = new CurveArrArray();
								var curveLoops = new List<CurveLoop>();

								for (var edgeArrayIdx = 0; edgeArrayIdx < mb.amFace.EdgeLoops.Size; edgeArrayIdx++) {
									var edgeArr = mb.amFace.EdgeLoops[edgeArrayIdx];
									var curveLoop = new CurveLoop();
									foreach (var obj in edgeArr) {
										var edge = (Edge)obj;
										var curve = edge.AsCurveFollowingFace(mb.amFace);
										curveLoop.Append(curve);
									}
									curveLoops.Add(curveLoop);
								}

								var sortedCurveLoops = ExporterIFCUtils.SortCurveLoops(curveLoops);
								if (sortedCurveLoops.Count > 0)  // it is true when there is a problem in finding smallest area loop from CurveLoops
								{
									// In the first sorted group, loop 0 replaces amCurves and the
									// curves of every following loop are appended to it, so
									// amCurves ends up holding the outer loop followed by the hole
									// curves in one list.
									for (var i = 0; i < sortedCurveLoops.First().Count; i++)  // since it is sorted, the first one(sortedCurveLoops.First()) is smallest area loop 
									{
										if (i == 0)     // if the index is 0, it is the most outer curve loop, so treat as a boundary contour curve to input
										{
											IList<Curve> curves = new List<Curve>();
											foreach (var curve in sortedCurveLoops.First()[i])
											{
												curves.Add(curve);
											}
											mb.amCurves = curves;
										}
										else      // if the index is not 0, it is not the most outer curve loop, so treat as hole curve loop
										{
											var curveArr = new CurveArray();
											foreach (var curve in sortedCurveLoops.First()[i])
											{
												mb.amCurves.Add(curve);
											}
											curveArr1.Append(curveArr);
										}
									}
								}
								else
								{
									// Fallback that uses the face's raw edge loops in their given
									// order: loop 0 is taken as the outer boundary and the curves
									// of later loops are appended, using plain AsCurve
									// orientation.
									for (var edgeArrayIdx = 0; edgeArrayIdx < mb.amFace.EdgeLoops.Size; edgeArrayIdx++)
									{
										var edgeArr = mb.amFace.EdgeLoops[edgeArrayIdx];

										if (edgeArrayIdx == 0)
										{
											IList<Curve> curves = new List<Curve>();
											foreach (var obj in edgeArr)
											{
												var edge = (Edge)obj;
												var curve = edge.AsCurve();
												curves.Add(curve);
											}

											mb.amCurves = curves;
										}
										else
										{
											var curveArr = new CurveArray();
											foreach (var obj in edgeArr)
											{
												var edge = (Edge)obj;
												var curve = edge.AsCurve();
												mb.amCurves.Add(curve);
											}

											curveArr1.Append(curveArr);
										}
									}
								}

								break; // found
                            }
                        }
					}
					else {
						mb = new Member1D();
						mb.ams = null;
						mb.amFace = null;
						mb.SetAsCurve();
						mb.amCurves = new List<Curve>();
						// A curve member takes the physical element's location curve when there is
						// one, otherwise the analytical element's own curve; either way amCurves
						// holds exactly one curve.
						LocationCurve lc = pe?.Location as LocationCurve;
						if (lc != null) {
							mb.amCurves.Add(lc.Curve);
						}
						else {
							mb.amCurves.Add(ae.GetCurve());
						}
					}

					mb.pe = RvtDoc.GetElement(
								AnalyticalToPhysicalAssociationManager.GetAnalyticalToPhysicalAssociationManager(RvtDoc).GetAssociatedElementId(elem.Id));
					mb.ae = ae;
					mb.AMID = mb.ae.Id.IntegerValue;
					// A member without an associated physical element gets physical id 0.
					mb.PMID = mb.pe != null ? mb.pe.Id.IntegerValue : 0;

					Gen.ElementType elemType = Gen.ElementType.BEAM;

					// Retaining walls, floor plates and undefined roles become PLATE; columns
					// become COLUMN and braces BRACE; beams and every other role fall back to
					// BEAM.
					switch (mb.ae.StructuralRole) {
						case AnalyticalStructuralRole.RetainingWall:
							elemType = Gen.ElementType.PLATE;
							break;
						case AnalyticalStructuralRole.PlateFloor:
						case AnalyticalStructuralRole.Undefined:
							elemType = Gen.ElementType.PLATE;
							break;
						case AnalyticalStructuralRole.Column:
							elemType = Gen.ElementType.COLUMN;
							break;
						case AnalyticalStructuralRole.Brace:
							elemType = Gen.ElementType.BRACE;
							break;
						case AnalyticalStructuralRole.Beam:
						default:
							elemType = Gen.ElementType.BEAM;
							break;
					}
					mb.eElemType = elemType;

					// Add Nodes
					foreach (Curve c in mb.amCurves) {
						for (int i = 0; i < 2; i++) {
							XYZ p = c.GetEndPoint(i);
							int nodeId = Gen.ExptDatabase.cmdNode.addNode(p.X, p.Y, p.Z);
							if (nodeId > 0) {
								mb.AddNode(nodeId);
							}
						}
					}

					// A second element with the same analytical id is dropped and does not advance
					// the progress bar.
					if (!amID2ListMemberIdx.ContainsKey(mb.ae.Id)) {
						amID2ListMemberIdx.Add(mb.ae.Id, ListMember.Count);
						ListMember.Add(mb);

						frm.performStep();
						frm.Update();
					}
				}
			}
			catch (Exception ex) {
				System.Windows.Forms.MessageBox.Show(ex.Message);
				frm.Close();
				return false;
			}

			frm.Close();

			return true;
		}

		/// <summary>
		/// Runs section, material and thickness mapping in that order and stops at the first false.
		/// Only section mapping can return false, when its dialog is cancelled.
		/// </summary>
		private bool FindMappings()
		{
			if (!FindSectionMapping()) {
				return false;
			}

			if (!FindMaterialMapping()) {
				return false;
			}

			if (!FindThicknessMapping()) {
				return false;
			}

			return true;
		}

		/// <summary>
		/// Groups curve members by the FamilySymbol of their physical FamilyInstance. Each group is
		/// matched by a user rule, otherwise by normalized name against every Gen section, and the
		/// user can change the result in the dialog. Each member then gets a Gen section id.
		/// </summary>
		private bool FindSectionMapping()
		{
			// 단면 매핑 과정
			// (1) 모델에서 사용되는 FamilySymbol 종류 찾기
			// (2) 사용자 정의 규칙을 적용하여 단면매핑 찾기
			// (3) 사용자 정의 규칙이 없으면 DB에 있는 단면과 명칭 비교
			// (4) 단면 매핑 대화상자 보여주고 사용자 입력 받기


			// 전체 단면 종류 찾기
			// dictGenSection은 처음에 Revit 단면만 모아줌
			Dictionary<FamilySymbol, SectionMappingResult> dictGenSection = new Dictionary<FamilySymbol, SectionMappingResult>(new Rvt.MyElementComparer());

			// 면 요소를 제외한 부재의 physical 요소만 대상
			foreach (Member mb in ListMember) {
				// Surface members and members whose physical element is not a FamilyInstance get
				// no section here, so their iSect is not set by this method.
				if (mb.IsSurface) continue;

				FamilyInstance fi = mb.pe as FamilyInstance;
				if (fi != null) {
					FamilySymbol fs = fi.Symbol;
					if (dictGenSection.ContainsKey(fs)) {
						dictGenSection[fs].members.Add(mb);
					}
					else {
						var sectMapResult = new SectionMappingResult();
						sectMapResult.GenSection = new GenExpt.GenSectEntry();
						sectMapResult.members.Add(mb);
						dictGenSection.Add(fs, sectMapResult);
					}
				}
			}


			// 전체 norbevia Gen 단면 종류 찾기
			List<GenExpt.GenSectEntry> listGenSection = new List<GenExpt.GenSectEntry>();
			GenExpt.SectionUtil.Instance.GetSectionAll(listGenSection);


			// Revit과 norbevia Gen의 단면을 매칭
			foreach (KeyValuePair<FamilySymbol, SectionMappingResult> kv in dictGenSection) {
				FamilySymbol fs = kv.Key;
				SectionMappingResult smr = kv.Value;

				// 사용자 정의 매핑 규칙으로 구할 수 있는가?
				if (!myMappingRule.FindSectMapping(fs, smr)) {

					// 단면 명칭이 동일한지 살펴보고 자동 매핑
					string fsName = fs.Name;
					// Both names go through the same conversion, so spelling differences it
					// removes do not stop a match; the first Gen section whose converted name
					// matches wins.
					MappingRule.DelegateConvSect(ref fsName);

					foreach (GenExpt.GenSectEntry gse in listGenSection) {
						string sectName2 = gse.name;
						MappingRule.DelegateConvSect(ref sectName2);

						// A symbol with no rule and no name match keeps the empty GenSectEntry
						// created above and its unchanged eMappedBy, and is shown that way in the
						// dialog.
						if (fsName == sectName2) {
							smr.eMappedBy = MappedBy.Automatic;
							smr.GenSection = gse;
							break;
						}
					}
				}
			}


			// norbevia Gen 데이터베이스에 Revit의 단면 추가 - 매핑 대화상자 열기
			DlgSectionMappingResult frm = new DlgSectionMappingResult(dictGenSection);
			DialogResult result = frm.ShowDialog();
			if (result != DialogResult.OK) {
				return false;
			}


			//단면인 경우만 처리
			foreach (KeyValuePair<FamilySymbol, SectionMappingResult> kv in dictGenSection) {
				FamilySymbol fs = kv.Key;
				SectionMappingResult smr = kv.Value;

				foreach (Member mb in smr.members) {


					// One section is built per member rather than per symbol, because the offset
					// depends on each member's justification; getSection below lets identical
					// sections share one id.
					Gen.Section gen_section = new Gen.Section();

					// Automatic and Custom_Name mappings refer to a database section by code and
					// name, so the ten dimensions are zeroed; other mappings take their dimensions
					// from the family type's parameters.
					if (smr.eMappedBy == MappedBy.Automatic || smr.eMappedBy == MappedBy.Custom_Name) {

						gen_section.sName = Utils.GetMgtSectionName(fs.Family.Name, fs.Name);

						GetSectionOffset(mb, gen_section);

						gen_section.shape = smr.GenSection.shape;
						gen_section.DB = smr.GenSection.code;
						gen_section.name = smr.GenSection.name;

						gen_section.D1 = 0;
						gen_section.D2 = 0;
						gen_section.D3 = 0;
						gen_section.D4 = 0;
						gen_section.D5 = 0;
						gen_section.D6 = 0;
						gen_section.D7 = 0;
						gen_section.D8 = 0;
						gen_section.D9 = 0;
						gen_section.D10 = 0;
					}
					else {

						gen_section.sName = Utils.GetMgtSectionName(fs.Family.Name, fs.Name);

						GetSectionOffset(mb, gen_section);

						gen_section.shape = smr.GenSection.shape;
						
						GetSectionDimension(fs, smr, gen_section);
					}


					// A negative result means no equal section exists yet, so one is added; the id
					// stored on the member can still be -1 if the add fails.
					int gen_id = Gen.ExptDatabase.cmdSection.getSection(gen_section);
					if (gen_id < 0) {
						gen_id = Gen.ExptDatabase.cmdSection.addSection(gen_section);
					}

					mb.iSect = gen_id;

					if (gen_id != -1) {
						// The symbol-to-section link is recorded only for a valid id, once per
						// member in the group.
						Gen.ExptDatabase.IDs.Add(new IDMAP(fs.Id, gen_id, "section"));
					}
				}

			}

			return true;
		}


		/// <summary>
		/// Sets the section's offset code from the physical element's justification parameters and
		/// user offsets from its Y and Z offset values. Columns always get "CC" with all reference
		/// and user offset values zero.
		/// </summary>
		private void GetSectionOffset(Member mb, Gen.Section s)
		{

			if (mb.eElemType == Gen.ElementType.COLUMN) {
				s.offset = "CC";
				s.iCent = 0;

				s.iRef = 0;

				s.iHorz = 0;
				s.hUser = 0;

				s.iVert = 0;
				s.vUser = 0;
				return;
			}

			Parameter typeYJustification = mb.pe.get_Parameter(BuiltInParameter.Y_JUSTIFICATION);
			Parameter typeZJustification = mb.pe.get_Parameter(BuiltInParameter.Z_JUSTIFICATION);

			// If either justification parameter is missing, the offset code and iCent keep
			// whatever values the section already had.
			if (typeYJustification != null && typeZJustification != null) {

				YJustification typeY = (YJustification)typeYJustification.AsInteger();
				ZJustification typeZ = (ZJustification)typeZJustification.AsInteger();

				// The code is the horizontal letter (L, C, R) followed by the vertical letter (T,
				// C, B); Origin is written as the center letter with iCent = 1. For example Left
				// with Bottom gives "LB" and iCent 0, and Origin with Top gives "CT" and iCent 1.
				switch (typeY) {

					case YJustification.Center:
						switch (typeZ) {
							case ZJustification.Center:
								s.offset = "CC";
								s.iCent = 0;
								break;

							case ZJustification.Top:
								s.offset = "CT";
								s.iCent = 0;
								break;

							case ZJustification.Origin:
								s.offset = "CC";
								s.iCent = 1;
								break;

							case ZJustification.Bottom:
								s.offset = "CB";
								s.iCent = 0;
								break;
						}

						break;

					
					case YJustification.Left:
						switch (typeZ)
						{
							case ZJustification.Center:
								s.offset = "LC";
								s.iCent = 0;
								break;

							case ZJustification.Top:
								s.offset = "LT";
								s.iCent = 0;
								break;

							case ZJustification.Origin:
								s.offset = "LC";
								s.iCent = 1;
								break;

							case ZJustification.Bottom:
								s.offset = "LB";
								s.iCent = 0;
								break;
						}
						break;


					case YJustification.Origin:
						switch (typeZ)
						{
							case ZJustification.Center:
								s.offset = "CC";
								s.iCent = 1;
								break;

							case ZJustification.Top:
								s.offset = "CT";
								s.iCent = 1;
								break;

							case ZJustification.Origin:
								s.offset = "CC";
								s.iCent = 1;
								break;

							case ZJustification.Bottom:
								s.offset = "CB";
								s.iCent = 1;
								break;
						}

						break;


					case YJustification.Right:
						switch (typeZ)
						{
							case ZJustification.Center:
								s.offset = "RC";
								s.iCent = 0;
								break;

							case ZJustification.Top:
								s.offset = "RT";
								s.iCent = 0;
								break;

							case ZJustification.Origin:
								s.offset = "RC";
								s.iCent = 1;
								break;

							case ZJustification.Bottom:
								s.offset = "RB";
								s.iCent = 0;
								break;
						}
						break;
				}
			}

			Parameter refHeightAboveRef = mb.pe.get_Parameter(BuiltInParameter.Y_OFFSET_VALUE);
			Parameter refOffsetFromLine = mb.pe.get_Parameter(BuiltInParameter.Z_OFFSET_VALUE);

			if (refHeightAboveRef != null && refOffsetFromLine != null) {

				double dm1 = refHeightAboveRef.AsDouble();
				double dm2 = refOffsetFromLine.AsDouble();

				// Each offset whose absolute value exceeds ZERO_TOL switches on the user reference
				// and is converted with LengthRatio, e.g. a horizontal offset of 0.5 with ratio
				// 304.8 gives hUser 152.4; smaller offsets leave those fields as they were.
				if (Math.Abs(dm1) > Member.ZERO_TOL) {
					s.iRef = 1;
					s.iHorz = 1;
					s.hUser = dm1 * UnitFactor.LengthRatio;
				}

				if (Math.Abs(dm2) > Member.ZERO_TOL) {
					s.iRef = 1;
					s.iVert = 1;
					s.vUser = dm2 * UnitFactor.LengthRatio;
				}

			}

		}

		/// <summary>
		/// Fills D1 to D10 from the family type's parameters, following the parameter pairs chosen
		/// in the mapping dialog, and converts every value with LengthRatio.
		/// </summary>
		private void GetSectionDimension(FamilySymbol fs, SectionMappingResult smr, Gen.Section s)
		{
			// If the mapped shape is not in Gen.Section.Shapes, index 0 and its parameter names
			// are used.
			int gen_section_index = 0;

			for (var i = 0; i < Gen.Section.Num; i++)
			{
				string ss = Gen.Section.Shapes[i];
				if (smr.GenSection.shape == ss)
				{
					gen_section_index = i;
					break;
				}
			}

			var params_for_shape = Gen.Section.Params[gen_section_index];

			// Slots that no pair fills stay 0.
			double[] mvs = Enumerable.Repeat(0.0, 10).ToArray();

			// Each pair names a Revit type parameter (trimmed before lookup) and the Gen dimension
			// it fills; pairs set to "Ignore" are skipped. For example, if the shape's parameter
			// list is H, B, tw and a pair maps "d" to "B", the value of d goes to slot 1 and
			// becomes D2.
			foreach (var (rvt_type_param, gen_shape_param) in smr.parameters)
			{
				Parameter revit_param = fs.ParametersMap[rvt_type_param.Trim()];
				string secDim = gen_shape_param;
				if (secDim != "Ignore")
				{
					int sdint = 0;
					for (int i = 0; i < params_for_shape.Length; i++)
					{
						if (params_for_shape[i] == secDim)
						{
							// A Gen name not in the shape's list falls back to slot 0, and a later
							// pair writing the same slot replaces the earlier value.
							sdint = i;
							break;
						}
					}

					mvs[sdint] = revit_param.AsDouble();
				}
			}

			s.D1 = mvs[0] * UnitFactor.LengthRatio;
			s.D2 = mvs[1] * UnitFactor.LengthRatio;
			s.D3 = mvs[2] * UnitFactor.LengthRatio;
			s.D4 = mvs[3] * UnitFactor.LengthRatio;
			s.D5 = mvs[4] * UnitFactor.LengthRatio;
			s.D6 = mvs[5] * UnitFactor.LengthRatio;
			s.D7 = mvs[6] * UnitFactor.LengthRatio;
			s.D8 = mvs[7] * UnitFactor.LengthRatio;
			s.D9 = mvs[8] * UnitFactor.LengthRatio;
			s.D10 = mvs[9] * UnitFactor.LengthRatio;
		}

		/// <summary>
		/// Used by FindMaterialMapping: reads the material assigned to the analytical element
		/// itself and reports whether that id resolves to a Material.
		/// </summary>
		public bool GetMaterial(Element e, ref Material m)
		{
			AnalyticalElement ae = e as AnalyticalElement;
			m = RvtDoc.GetElement(ae.MaterialId) as Material;

			if (m != null) {
				return true;
			}

			return false;
		}

        /// <summary>
        /// A material counts as structural when it has a structural asset assigned.
        /// </summary>
        private bool ValidStructuralMaterial(Material material)
        {
            if (material.StructuralAssetId != ElementId.InvalidElementId)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// A material found at any step is accepted only if it has a structural asset. If none
        /// qualifies the method returns false, and m may still hold the last non-structural
        /// material it looked at.
        /// </summary>
        private bool GetFamilyInstanceMaterial(Element e, ref Material m)
        {

            // FamilyInstance의 경우
            // 1. instance parameter에서 material을 찾는다.
            // 2. FamilyInstance의 StructuralMaterial을 찾는다.
            // 3. FamilyInstance의 Type에서 material을 찾는다.
            // 4. category의 material을 찾는다.

            // 각 단계에서 찾은 material은 structural asset이 있는 경우에만 사용한다.

            FamilyInstance fi = e as FamilyInstance;

            try
            {
				if (fi is null)
				{
					return false;
				}

				// Only ElementId parameters in the Materials group with the material data type are
				// tried, and the first one with a structural asset is returned. A failure while
				// reading the instance parameters returns false without trying the later steps.
				foreach (Parameter p in fi.Parameters)
                {
					var pDef = p.Definition;
                    if (p.StorageType == StorageType.ElementId
						&& pDef.GetGroupTypeId() == GroupTypeId.Materials
						&& pDef.GetDataType() == SpecTypeId.Reference.Material)
                    {
                        var materialId = p.AsElementId();

                        if (null != materialId && ElementId.InvalidElementId != materialId)
                        {
							m = RvtDoc.GetElement(materialId) as Material;
						}

						if (null != m && ValidStructuralMaterial(m))
						{
							return true;
						}
					}
				}
			}
            catch (Exception)
            {
				return false;
            }


			// 2. FamilyInstance의 StructuralMaterial을 찾는다.
			if (null != m && ValidStructuralMaterial(m))
			{
				return true;
			}
            else
            { 
				m = RvtDoc.GetElement(fi.StructuralMaterialId) as Material;
				if (m != null)
				{
					if (ValidStructuralMaterial(m))
					{
						return true;
					}
				}
            }

			// 3. FamilyInstance의 Type에서 material을 찾는다.
			ElementType eType = RvtDoc.GetElement(e.GetTypeId()) as ElementType;

			foreach (Parameter p in eType.Parameters) {

				var pDef = p.Definition;

				if (p.StorageType == StorageType.ElementId
					&& pDef.GetGroupTypeId() == GroupTypeId.Materials
					&& pDef.GetDataType() == SpecTypeId.Reference.Material) {
					var materialId = p.AsElementId();

					if (null != materialId && ElementId.InvalidElementId != materialId) {
						m = RvtDoc.GetElement(materialId) as Material;
					}

					if (m != null && ValidStructuralMaterial(m))
					{
						return true;
					}
				}
			}

			// Last fallback is the material set on the element's category.
			m = e.Category.Material;

			if (m != null)
			{
				if (ValidStructuralMaterial(m))
				{
					return true;
				}

			}

			return false;
		}

		/// <summary>
		/// Reads the wall type's compound structure and returns the material of its structural
		/// layer. It returns false when there is no structural layer or that layer has no material;
		/// otherwise it returns true without checking for a structural asset.
		/// </summary>
		private bool GetWallMaterial(Element e, ref Material m)
		{
			Wall wl = e as Wall;
			if (wl == null) {
				return false;
			}

			CompoundStructure cs = wl.WallType.GetCompoundStructure();
			int materialLayerIndex = cs.StructuralMaterialIndex;
			if (materialLayerIndex < 0) {
				return false;
			}

			ElementId matId = cs.GetMaterialId(materialLayerIndex);
			if (matId == ElementId.InvalidElementId) {
				return false;
			}

			m = RvtDoc.GetElement(matId) as Material;
			return true;
		}

		/// <summary>
		/// Same lookup as for walls, using the floor type's compound structure.
		/// </summary>
		private bool GetFloorMaterial(Element e, ref Material m)
		{
			Floor fl = e as Floor;
			if (fl == null) {
				return false;
			}

			CompoundStructure cs = fl.FloorType.GetCompoundStructure();
			int materialLayerIndex = cs.StructuralMaterialIndex;
			if (materialLayerIndex < 0) {
				return false;
			}

			ElementId matId = cs.GetMaterialId(materialLayerIndex);
			if (matId == ElementId.InvalidElementId) {
				// When the structural layer has no material, the category material is used if it
				// has a structural asset.
				m = e.Category.Material;

				if (m != null)
				{
					if (ValidStructuralMaterial(m))
					{
						return true;
					}

				}
			}

			m = RvtDoc.GetElement(matId) as Material;
			return true;
		}

		/// <summary>
		/// Groups members by their analytical material and looks up a mapping rule for each
		/// material. It then turns each material into a Gen material id and writes that id to every
		/// member in its group. Members with no material get an id after the loop.
		/// </summary>
		private bool FindMaterialMapping()
		{
			//모델에서 사용되는 Material 종류 찾기
			Dictionary<Material, MaterialMappingResult> dictGenMaterial = 
				new Dictionary<Material, MaterialMappingResult>(new Rvt.MyElementComparer());
			foreach (Member mb in ListMember) {
				Material m = null;

				if (GetMaterial(mb.ae, ref m) && m != null) {
					if (dictGenMaterial.ContainsKey(m)) {
						dictGenMaterial[m].members.Add(mb);
					}
					else {
						var matMapResult = new MaterialMappingResult();
						matMapResult.GenMaterial = new GenExpt.GenMatlEntry();

						matMapResult.members.Add(mb);
						dictGenMaterial.Add(m, matMapResult);
					}
				}
			}


			// Rvt의 material 정보를 가지고 사용자 정의 규칙에 의해 norbevia Gen material 찾기
			foreach (KeyValuePair<Material, MaterialMappingResult> kv in dictGenMaterial)
				myMappingRule.FindMatlMapping(kv.Key, kv.Value);


			// norbevia Gen material로 매핑 못한 경우
			int usrMatlId = 9999;
			foreach (KeyValuePair<Material, MaterialMappingResult> kv in dictGenMaterial) {
				Material m = kv.Key;
				MaterialMappingResult mmr = kv.Value;
				int iMatl = -1;

				// Material Association이 지정되어 있지 않으면...(Revit 자체 Material만...)
				if (m.StructuralAssetId == null || m.StructuralAssetId.IntegerValue == -1) {
					iMatl = usrMatlId++;
				}
				else {

					StructuralAsset structAsset = null;
					PropertySetElement prtyElmStruct = RvtDoc.GetElement(m.StructuralAssetId) as PropertySetElement;
					if (prtyElmStruct != null) {
						structAsset = prtyElmStruct.GetStructuralAsset();
					}

					ThermalAsset thermalAsset = null;
					PropertySetElement prtyElmThermal = RvtDoc.GetElement(m.ThermalAssetId) as PropertySetElement;
					if (prtyElmThermal != null) {
						thermalAsset = prtyElmThermal.GetThermalAsset();
					}

					Gen.Material gen_material = new Gen.Material();

					// Metal assets become STEEL, concrete CONC and every other asset class USER.
					switch (structAsset.StructuralAssetClass) {
						case StructuralAssetClass.Metal:
							gen_material.type = Gen.MaterialType.STEEL;
							break;
						case StructuralAssetClass.Concrete:
							gen_material.type = Gen.MaterialType.CONC;
							break;
						default:
							gen_material.type = Gen.MaterialType.USER;
							break;
					}

					// 만약 사용자 정의 규칙에 의해서 norbevia Gen Material 매핑 못한 경우
					if (mmr.eMappedBy == MappedBy.Automatic) {
						gen_material.mName = Utils.GetMgtMaterialName("USER_" + m.Name);

						// if Isotropic, 
						if (structAsset.Behavior == StructuralBehavior.Isotropic
							|| structAsset.Behavior == StructuralBehavior.TransverseIsotropic)
						{
							gen_material.dataOption = 2;

							if (structAsset != null) {
								gen_material.elast = structAsset.YoungModulus.X;
								gen_material.poisn = structAsset.PoissonRatio.X;
								gen_material.thermal = structAsset.ThermalExpansionCoefficient.X;
								gen_material.den = structAsset.Density;
							}
							if (thermalAsset != null) {
								gen_material.spHeat = thermalAsset.SpecificHeat;
								gen_material.heatCo = thermalAsset.ThermalConductivity;
							}
						}
						else  // if Orthotropic 
						{
							gen_material.dataOption = 3;

							if (structAsset != null) {
								gen_material.Ex = structAsset.YoungModulus.X;
								gen_material.Ey = structAsset.YoungModulus.Y;
								gen_material.Ez = structAsset.YoungModulus.Z;
								gen_material.Tx = structAsset.ThermalExpansionCoefficient.X;
								gen_material.Ty = structAsset.ThermalExpansionCoefficient.Y;
								gen_material.Tz = structAsset.ThermalExpansionCoefficient.Z;
								gen_material.Sxy = structAsset.ShearModulus.X;
								gen_material.Sxz = structAsset.ShearModulus.Y;
								gen_material.Syz = structAsset.ShearModulus.Z;
								gen_material.Pxy = structAsset.PoissonRatio.X;
								gen_material.Pxz = structAsset.PoissonRatio.Y;
								gen_material.Pyz = structAsset.PoissonRatio.Z;
								gen_material.den = structAsset.Density;
							}
							if (thermalAsset != null) {
								gen_material.spHeat = thermalAsset.SpecificHeat;
								gen_material.heatCo = thermalAsset.ThermalConductivity;
							}
						}
					}
					else {
						// A rule-mapped material only refers to a database entry by its standard,
						// code and name.
						gen_material.dataOption = 1;
						gen_material.DB = mmr.GenMaterial.standard;
						gen_material.name = mmr.GenMaterial.code;
						gen_material.mName = mmr.GenMaterial.db;
					}

					// getMaterial returns an existing equal material, so members with the same
					// mapping share one id; otherwise a new one is added.
					iMatl = Gen.ExptDatabase.cmdMaterial.getMaterial(gen_material);
					if (iMatl < 0) {
						iMatl = Gen.ExptDatabase.cmdMaterial.addMaterial(gen_material);
					}
				}

				// The Revit-to-Gen material link is recorded only for a valid id, including the
				// user ids counted up from 9999.
				if (iMatl != -1) {
					Utils.AddMappingRvtGen(m.Id, iMatl, "material");
				}

				foreach (object o in mmr.members) {
					Member mb = o as Member;
					mb.iMatl = iMatl;
				}

			}

			foreach (Member mb in ListMember) {
				if (mb.iMatl < 0) {
					mb.iMatl = usrMatlId;
				}
			}

			return true;
		}

		/// <summary>
		/// Returns the width of the floor type's structural layer; false when the element is not a
		/// floor or its type has no structural layer.
		/// </summary>
		private bool GetFloorThickness(Element e, ref double t)
		{
			Floor fl = e as Floor;
			if (fl == null) {
				return false;
			}

			CompoundStructure cs = fl.FloorType.GetCompoundStructure();
			int materialLayerIndex = cs.StructuralMaterialIndex;
			if (materialLayerIndex < 0) {
				return false;
			}

			t = cs.GetLayerWidth(materialLayerIndex);
			return true;
		}

		/// <summary>
		/// Gives each analytical panel a Gen thickness from the panel's own thickness. Retaining
		/// walls become Wall and floor plates and undefined roles become Slab. Members that are not
		/// panels, or whose role gives neither type, keep their current iThik. The method always
		/// returns true.
		/// </summary>
		private bool FindThicknessMapping()
		{
			// SLAB, WALL only
			double TOL = Gen.MGTNode.PRECISION / 10.01;

			foreach (Member mb in ListMember) {

				int iThik = 9999;

				AnalyticalPanel ams = mb.ae as AnalyticalPanel;
				if (ams != null) {

					Gen.Thickness gen_thickness = new Gen.Thickness();
					gen_thickness.dTHIK_IN = ams.Thickness;

					AnalyticalStructuralRole structuralRole = ams.StructuralRole;

					switch (structuralRole) {
						case AnalyticalStructuralRole.RetainingWall:
							gen_thickness.type = Gen.ThicknessType.Wall;
							break;

						case AnalyticalStructuralRole.PlateFloor:

							// Slab의 Level과, Analytical Level의 차이
							Parameter param = ams.get_Parameter(BuiltInParameter.STRUCTURAL_ANALYTICAL_PANEL_LEVEL_OFFSET);
							if (param != null) {
								double p1 = param.AsDouble();
								// Only a level offset larger than TOL is stored, shifted by half
								// the thickness because the offset is given to the mid plane:
								// offset 0.5 with thickness 0.3 gives 0.5 − 0.15 = 0.35.
								if (Math.Abs(p1) > TOL) {
									gen_thickness.bOffs = true;
									gen_thickness.iOffsType = 1;

									p1 -= gen_thickness.dTHIK_IN * 0.5;		//Offset type : Mid

									gen_thickness.dOffs = p1;
								}
							}

							gen_thickness.type = Gen.ThicknessType.Slab;
							break;

						case AnalyticalStructuralRole.Undefined:
							gen_thickness.type = Gen.ThicknessType.Slab;
							break;
					}

					if(gen_thickness.type == Gen.ThicknessType.Slab || gen_thickness.type == Gen.ThicknessType.Wall) {


						// An equal existing thickness is reused. The type-to-thickness mapping is
						// recorded only when a new thickness is added and the member has a
						// physical element, and a failed add leaves the member with 9999.
						iThik = Gen.ExptDatabase.cmdThickness.getThickness(gen_thickness);
						if (iThik == -1) {
							iThik = Gen.ExptDatabase.cmdThickness.addThickness(gen_thickness);
							if (iThik != -1) {
								if (gen_thickness.type == Gen.ThicknessType.Slab && mb.pe != null) {

									Utils.AddMappingRvtGen(mb.pe.GetTypeId(), iThik, "s-thickness");
								}
								if (gen_thickness.type == Gen.ThicknessType.Wall && mb.pe != null) {
									Utils.AddMappingRvtGen(mb.pe.GetTypeId(), iThik, "w-thickness");
								}
							}
							else {
								// -1 일때, 9999 로 컨버팅
								iThik = 9999;
							}
						}
						mb.iThik = iThik;
					}
				}
			}

			return true;
		}

		/// <summary>
		/// Returns the elements of the export scope whose bounding boxes overlap the member's
		/// source element, or null if that element has no bounding box. Overlap of boxes is only a
		/// candidate test, which is why FindIntersections filters the result.
		/// </summary>
		private FilteredElementCollector FindIntersectingElements(Document RvtDoc, Member mb)
		{
			//Member -> BoundingBox -> BoundingBoxIntersectsFilter -> FilteredElementCollector 검색 
			BoundingBoxXYZ bb = mb.SourceElement.get_BoundingBox(null);
			if (bb == null) {
				return null;
			}

			BoundingBoxIntersectsFilter bbFilter = new BoundingBoxIntersectsFilter(new Outline(bb.Min, bb.Max));

			FilteredElementCollector elemCollector = null;

			// Uses the same scope as CollectAnalyticalModels, so an element hidden from the active
			// view is not found when only the view is exported.
			if (start_form.export_all) {
				elemCollector = new FilteredElementCollector(RvtDoc);
			}
			else {
				elemCollector = new FilteredElementCollector(RvtDoc, RvtDoc.ActiveView.Id);
			}

			elemCollector.WherePasses(bbFilter);

			return elemCollector;
		}

		/// <summary>
		/// Returns the log name derived in ShowStartFormDialog; it is empty before that dialog has
		/// run.
		/// </summary>
		internal static string getLogFilePath()
		{
			return LogFileName;
		}

	}
}
