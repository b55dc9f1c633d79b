/*
 * Applies the differences between an original and a revised structural analysis model to the open
 * Revit document. Run first indexes Revit levels and structural column and framing types, loads
 * the mapping rules and takes the changed elements and nodes. It then rewrites materials and
 * section types; the section step can stop the run through a dialog. Only after that does it
 * delete, rebuild, edit or add members, and finally it edits members touched by moved nodes.
 * Tables filled by the early steps (levels, types, revised materials and sections) are read by the
 * later placement and edit methods, and Summary collects the counts that BuildUpdateSummary turns
 * into report lines.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Drawing;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.REX.Framework;
using REX.GeometryLT;

namespace DALVITIX.G2R
{
    /// <summary>
    /// Holds all state for one update pass. Apart from the static mapping rule, every table is
    /// filled during Run and read by methods called later in that same Run, so most private methods
    /// assume Run has already reached the point where their tables exist.
    /// </summary>
    internal class RvtUpdater
    {
        /// <summary>
        /// Static, so every instance shares one rule set. Run replaces it on each call, before
        /// FindMatlMapping and FindSectMapping are used in UpdateMaterials and UpdateSections.
        /// </summary>
        internal static MappingRule myMappingRule;

        #region Members

        /// <summary>
        /// Revit levels keyed by elevation in Revit internal units, rounded to an integer. Levels
        /// at 9.8 and 10.2 both land on key 10, and only the first one collected is kept.
        /// GetBaseTopLevelsByNodes adds the levels it creates under the same rounding.
        /// </summary>
        private Hashtable RvtLevels = new Hashtable();
        /// <summary>
        /// Structural framing types keyed by their Revit ElementId, filled once by
        /// CollectLevelAndSymbol. Lookups use the Revit id that IDMAP gives for a section; a
        /// missing key makes the Hashtable indexer return null, which the ?? chains rely on.
        /// </summary>
        private Hashtable RvtBeamSections = new Hashtable();
        /// <summary>
        /// Structural column types keyed by their Revit ElementId, filled by CollectLevelAndSymbol
        /// and read with the same null-on-missing behaviour as RvtBeamSections.
        /// </summary>
        private Hashtable RvtColumnSections = new Hashtable();
        /// <summary>
        /// Types chosen for sections whose members need a family of another category than the
        /// section's mapped type, keyed by analysis section number. AddNewRevitElement falls back
        /// to this table when neither the revised type nor the collected type is found.
        /// </summary>
        private Hashtable RvtDiffFamilySections = new Hashtable();
        /// <summary>
        /// Revit material per analysis material number, written by UpdateMaterials.
        /// SetRevisedMaterial for family instances reads it before it searches the id map.
        /// </summary>
        private Hashtable RvtRevisedMaterials = new Hashtable();
        /// <summary>
        /// Framing type (beam or brace) chosen per analysis section number by UpdateSections. It
        /// takes precedence over RvtBeamSections when new or rebuilt beams and braces are placed or
        /// retyped.
        /// </summary>
        private Hashtable RvtRevisedBeamSections = new Hashtable();
        /// <summary>
        /// Column type chosen per analysis section number by UpdateSections. It takes precedence
        /// over RvtColumnSections for new and retyped columns.
        /// </summary>
        private Hashtable RvtRevisedColumnSections = new Hashtable();
        /// <summary>
        /// Changed elements and nodes from the analysis database, set at the start of Run. Every
        /// node-position lookup and change test reads DiffNodes. UpdateMemberElements may re-flag
        /// or append entries of DiffElems before UpdateElements walks it.
        /// </summary>
        private ArrayList DiffNodes, DiffElems;
        /// <summary>
        /// Tolerance used in two kinds of units. In the change tests it is compared against raw
        /// model coordinates and angle degrees, for example a node moved 0.05 in Z counts as
        /// unmoved. In IsBeam and IsColumn it is compared against coordinates already converted to
        /// Revit units.
        /// </summary>
        private const double PRECISION = 0.1;
        /// <summary>
        /// Fallback framing type. It is first set to the first framing type the collector returns
        /// and is used when no section-specific type can be found; such placements are counted as
        /// default-section ones.
        /// </summary>
        private FamilySymbol DefaultBeamSection;
        /// <summary>
        /// Fallback column type, set to the first structural column type collected and used like
        /// DefaultBeamSection.
        /// </summary>
        private FamilySymbol DefaultColumnSection;
        /// <summary>
        /// Revit element ids already modified in this run. An element reached both from DiffElems
        /// and through a moved node is therefore edited only once.
        /// </summary>
        private HashSet<int> ElementsProcessed = new HashSet<int>();
        /// <summary>
        /// Template types the user picked in SelectReferenceSymbolDlg; they are duplicated for new
        /// rectangular user sections. Once one is set, its dialog is not shown again for the life
        /// of this instance.
        /// </summary>
        private FamilySymbol ColumnSymbolRef;
        private FamilySymbol BeamSymbolRef;
        /// <summary>
        /// Material setters and getters keyed by the element's runtime type name as given by
        /// GetType().Name. Only Wall, FamilyInstance and Floor have entries.
        /// </summary>
        private Dictionary<string, MaterialEditDelegator> MaterialEditors = new Dictionary<string, MaterialEditDelegator>();
        private Dictionary<string, MaterialGetDelegator> MaterialGetters = new Dictionary<string, MaterialGetDelegator>();
        /// <summary>
        /// Counters that BuildUpdateSummary reports, incremented by the material, section, delete,
        /// add and edit steps.
        /// </summary>
        private UpdateSummaryInfo Summary;
        #endregion

        #region Constructor/Destructor
        /// <summary>
        /// Registers one setter and one getter per supported element kind. ChangeMaterial and
        /// GetMaterial dispatch through these dictionaries, so any Revit class not listed here
        /// makes the Dictionary indexer throw KeyNotFoundException.
        /// </summary>
        public RvtUpdater()
        {
            // initialize delegators for given element types
            MaterialEditors.Add("Wall", EditWallMaterial);
            MaterialEditors.Add("FamilyInstance", EditFamilyInstanceMaterial);
            MaterialEditors.Add("Floor", EditFloorMaterial);

            MaterialGetters.Add("Wall", GetWallMaterial);
            MaterialGetters.Add("FamilyInstance", GetFamilyInstanceMaterial);
            MaterialGetters.Add("Floor", GetFloorMaterial);
        }
        #endregion


        //---------------------------------------------------------------------------------------
        #region New methods considering Sections
        public bool Run()
        {
            // Collect Levels and Section FamilySymbols in advance ....
            CollectLevelAndSymbol();

            // Make Mapping Rule
            myMappingRule = new MappingRule();
            // The rule file is loaded before the automatic rules are added, and both happen before
            // any material or section is mapped.
            myMappingRule.LoadMappingRules();
            myMappingRule.MakeAutomaticRule();

            // Find Changed members
            DiffElems = ImptDatabase.Elems.FindChanges();// get different members
            // DiffNodes must be filled before UpdateSections, because that step classifies
            // not-yet-placed members through GetNodeEndPoint, which reads the changed node list.
            DiffNodes = ImptDatabase.Nodes.FindChanges();// get different nodes

            // Update Materials
            if (!UpdateMaterials())
            {
                // A failed mapping step ends the run before any member geometry is touched.
                // UpdateSections returns false when the user does not confirm the section mapping
                // dialog.
                return false;
            }

            if (!UpdateSections())
            {
                return false;
            }
            if (!UpdateThicknesses())
            {
                return false;
            }

            // The progress maximum allows one step per changed element and node. It is taken
            // before UpdateMemberElements can append elements to DiffElems.
            int total = DiffElems.Count + DiffNodes.Count;
            ExCmdDALVITIX2Rvt.ProgressForm.progressMaximum = total;
            ExCmdDALVITIX2Rvt.ProgressForm.progressStep = 1;
            // The progress form is shown only after the dialogs of the mapping steps have closed,
            // and it is owned by the host window handle.
            ExCmdDALVITIX2Rvt.ProgressForm.Show(ExCmdDALVITIX2Rvt.JtHndle);

            // Order matters here. UpdateMemberElements deletes the Revit members of edited or
            // deleted multi-element members and flags their elements New, so UpdateElements then
            // recreates them. UpdateNodes runs last and relies on ElementsProcessed to skip
            // anything already edited.
            UpdateMemberElements();
            UpdateElements();
            UpdateNodes();
            ExCmdDALVITIX2Rvt.ProgressForm.Close();
            return true;
        }

        /// <summary>
        /// Maps every new or changed analysis material to a Revit material and applies it to the
        /// Revit members that use it. Mapping runs first for all materials, then materials are
        /// found or created and filled, then members are changed. It always returns true.
        /// </summary>
        private bool UpdateMaterials()
        {
            Autodesk.Revit.DB.Categories cs = ExCmdDALVITIX2Rvt.RvtDoc.Settings.Categories;
            Autodesk.Revit.DB.Material defaultRevitMaterial = cs[
                Autodesk.Revit.DB.BuiltInCategory.OST_Walls].Material;

            //---- get changed Gen Materials

            List<int> changedGenMaterials = new List<int>();
            // A material number is collected if it has no original entry (a new material) or if
            // its revised data compares unequal to the original.
            foreach (KeyValuePair<int, Gen.Material> pair in ImptDatabase.RevisedMaterials)
            {
                Gen.Material revised = pair.Value;
                if (ImptDatabase.Materials.Originals.ContainsKey(pair.Key))
                {
                    Gen.Material original = ImptDatabase.Materials.Originals[pair.Key] as Gen.Material;
                    if (original.CompareTo(revised) != 0) changedGenMaterials.Add(pair.Key);
                }
                else
                {
                    changedGenMaterials.Add(pair.Key);// add new material key
                }
            }

            // Make Mapping of Revit Material
            Dictionary<int, MaterialMappingResult> matMapResult = new Dictionary<int, MaterialMappingResult>();
            foreach (int iMat in changedGenMaterials)
            {
                // The mapping entry passed to FindMatlMapping is built from the material's
                // database standard, name and database material name.
                Gen.Material revised = ImptDatabase.RevisedMaterials[iMat];

                // determine Mapping Table
                GenExpt.GenMatlEntry  codeGenMatl = new GenExpt.GenMatlEntry();

                codeGenMatl.standard  = revised.DB;
                codeGenMatl.code      = revised.name;
                codeGenMatl.db        = revised.mName;

                // determine revit material for changed entries
                MaterialMappingResult result = new MaterialMappingResult();

                List<ElementId> members = new List<ElementId>();
                // Gathers the Revit elements currently mapped to revised elements that use this
                // material. Elements not yet in Revit are left out because GetElement returns null
                // for them, and Distinct below removes repeated ids.
                foreach (Gen.MGTElement e in ImptDatabase.Elems.Reviseds)
                {
                    if (e.iMAT == iMat)
                    {
                        ElementId id = IDMAP.GetRevitID(e.iEL, "element");
                        Element re = ExCmdDALVITIX2Rvt.RvtDoc.GetElement(id);
                        if (re != null)
                        {
                            members.Add(id);
                        }

                    }
                }

                result.members.AddRange(members.Distinct().ToList());

                // When FindMatlMapping returns false the entry is marked Unmapped. Further down,
                // this makes the Revit material be looked up or created under the analysis
                // database material name.
                if (!myMappingRule.FindMatlMapping(codeGenMatl, result))
                {
                    result.eMappedBy = MappedBy.Unmapped; // mapping to default
                }

                matMapResult.Add(iMat, result);
            }

            foreach (KeyValuePair<int, MaterialMappingResult> pair in matMapResult)
            {
                Gen.Material revised = ImptDatabase.RevisedMaterials[pair.Key];
                MaterialMappingResult mmr = pair.Value;

                // Make new Revit material or, Find Existence...
                if (mmr.RvtMaterial == null)
                {
                    // for Auto or Default
                    //
                    if(mmr.eMappedBy == MappedBy.Unmapped)
                    {
                        // An unmapped material takes the analysis database material name, which
                        // the lookup right below then searches for.
                        mmr.RvtMatlName = revised.mName;
                    }

                    // Searches every Material in the document for one whose name equals the target
                    // name exactly.
                    var exists = from e in new FilteredElementCollector(
                                    ExCmdDALVITIX2Rvt.RvtDoc).OfClass(typeof(Autodesk.Revit.DB.Material)).Cast<Autodesk.Revit.DB.Material>()
                                 where e.Name == mmr.RvtMatlName
                                 select e;

                    // A Revit material with that name is reused; otherwise one is created with
                    // that name. In both cases Convert then writes the analysis properties into
                    // it, while a Revit material supplied directly by the mapping keeps its own
                    // properties.
                    if (exists.Any())
                    {
                        mmr.RvtMaterial = exists.First();
                    }
                    else
                    {
                        ElementId newRevitMatlId = Autodesk.Revit.DB.Material.Create(
                                               ExCmdDALVITIX2Rvt.RvtDoc, mmr.RvtMatlName);
                        mmr.RvtMaterial = ExCmdDALVITIX2Rvt.RvtDoc.GetElement(newRevitMatlId) as Autodesk.Revit.DB.Material;
                    }

                    // Update Revit Material Data
                    Convert(revised, mmr.RvtMaterial);
                }
                // Recorded even when the mapping supplied the material, so SetRevisedMaterial can
                // find it for members that are placed later in the run.
                RvtRevisedMaterials[pair.Key] = mmr.RvtMaterial;
            }

            // The log header is written only when at least one material was mapped.
            if (matMapResult.Count > 0)
            {
                Trace.WriteLine(String.Format("{0:G} {1}", DateTime.Now.ToString(),
                    RevitMgtText.StartModifyElement + " material:"));
            }

            foreach (KeyValuePair<int, MaterialMappingResult> pair in matMapResult)
            {
                MaterialMappingResult result = pair.Value;

                // Each member's material is replaced through ChangeMaterial. For walls and floors
                // this edits the compound structure of their type, so every wall or floor of that
                // type changes with it.
                foreach (ElementId id in result.members)
                {
                    Element re = ExCmdDALVITIX2Rvt.RvtDoc.GetElement(id);
                    if (re != null)
                    {
                        ChangeMaterial(re, result.RvtMaterial);
                        Summary.NumEditMem.NumEditByMaterialID++;
                        Trace.WriteLine(String.Format("\t{0}", id.ToString()));
                    }
                }

                // NumEditMaterial counts mapped materials, including materials that have no Revit
                // members.
                Summary.NumEditMaterial++;
            }
            return true;
        }

        /// <summary>
        /// Signatures of the per-type setter and getter stored in MaterialEditors and
        /// MaterialGetters. The getter returns the material through ref and reports success through
        /// its result.
        /// </summary>
        private delegate bool MaterialEditDelegator(Element e, Material m);
        private delegate bool MaterialGetDelegator(Element e, ref Material m);
        /// <summary>
        /// Dispatches on the runtime type name of e. For classes other than Wall, FamilyInstance
        /// and Floor the dictionary lookup throws before any getter runs.
        /// </summary>
        public bool GetMaterial(Element e, ref Material m)
        {
            return MaterialGetters[e.GetType().Name](e, ref m);
        }
        /// <summary>
        /// Reads the first parameter whose data type is a material reference. It returns false if e
        /// is not a family instance, if that parameter holds no material, or if anything throws. If
        /// there is no material parameter at all, the loop finds nothing, m stays as passed in and
        /// the result is true.
        /// </summary>
        private bool GetFamilyInstanceMaterial(Element e, ref Material m)
        {
            try
            {
                var i = e as FamilyInstance;

                if (i == null)
                    return false;

                foreach (Parameter p in i.Parameters)
                {
                    if (p.Definition.GetDataType() == SpecTypeId.Reference.Material)
                    {
                        var materialId = p.AsElementId();

                        if (materialId == ElementId.InvalidElementId)
                            return false;

                        // The cast assumes the referenced element is a Material; anything else
                        // throws and is caught above as false.
                        m = (Material)ExCmdDALVITIX2Rvt.RvtDoc.GetElement(materialId);
                        break;
                    }                   
                }
            }
            catch(Exception ex)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Reads the material of the structural layer in the wall type's compound structure. An
        /// invalid id, meaning no material is assigned, returns false.
        /// </summary>
        private bool GetWallMaterial(Element e, ref Material m)
        {
            var wall = e as Wall;

            if (wall == null)
                return false;

            CompoundStructure cs = wall.WallType.GetCompoundStructure();
            ElementId idmat = cs.GetMaterialId(cs.StructuralMaterialIndex);

            if (idmat == ElementId.InvalidElementId)
                return false;

            m = (Material)ExCmdDALVITIX2Rvt.RvtDoc.GetElement(idmat);
            return true;
        }
        /// <summary>
        /// Same as GetWallMaterial, using the structural layer of the floor type's compound
        /// structure.
        /// </summary>
        private bool GetFloorMaterial(Element e, ref Material m)
        {
            var floor = e as Floor;

            if (floor == null)
                return false;

            CompoundStructure cs = floor.FloorType.GetCompoundStructure();
            ElementId idmat = cs.GetMaterialId(cs.StructuralMaterialIndex);

            if (idmat == ElementId.InvalidElementId)
                return false;

            m = (Material)ExCmdDALVITIX2Rvt.RvtDoc.GetElement(idmat);
            return true;
        }
        /// <summary>
        /// Dispatches by runtime type name like GetMaterial and returns the setter's result.
        /// </summary>
        public bool ChangeMaterial(Element e, Material m)
        {
            return MaterialEditors[e.GetType().Name](e, m);
        }
        /// <summary>
        /// Writes the material id into only the first material-reference parameter and then stops.
        /// It returns true even when the instance has no such parameter, and false when the cast
        /// fails or Set throws.
        /// </summary>
        private bool EditFamilyInstanceMaterial(Element e, Material m)
        {
            try
            {
                var i = e as FamilyInstance;

                if (i == null)
                    return false;

                var parameters = i.Parameters;
                IEnumerable<Parameter> materialParams =

                    from Parameter param in parameters
                    where param.Definition.GetDataType() == SpecTypeId.Reference.Material
                    select param;

                foreach (Parameter p in materialParams)
                {
                    var materialId = m.Id;
                    p.Set(materialId);
                    break;
                }
            }
            catch (Exception ex)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// GetCompoundStructure hands back a structure to edit; the new structural-layer material
        /// reaches the document only when SetCompoundStructure writes it back onto the type. Every
        /// wall of that type is affected.
        /// </summary>
        private bool EditWallMaterial(Element e, Material m)
        {
            var wall = e as Wall;

            if (wall == null)
                return false;

            CompoundStructure cs = wall.WallType.GetCompoundStructure();
            cs.SetMaterialId(cs.StructuralMaterialIndex, m.Id);
            wall.WallType.SetCompoundStructure(cs);
            return true;
        }
        /// <summary>
        /// Same as EditWallMaterial, applied to the floor type, so every floor of that type takes
        /// the material.
        /// </summary>
        private bool EditFloorMaterial(Element e, Material m)
        {
            var floor = e as Floor;

            if (floor == null)
                return false;

            CompoundStructure cs = floor.FloorType.GetCompoundStructure();
            cs.SetMaterialId(cs.StructuralMaterialIndex, m.Id);
            floor.FloorType.SetCompoundStructure(cs);
            return true;
        }
        /// <summary>
        /// Builds size letters. 26 * NextDouble() + 65 lies in [65, 91), so Floor gives 65 to 90,
        /// which are 'A' to 'Z'. For example, NextDouble 0.5 gives 78, 'N'. lowerCase turns the
        /// result to lowercase.
        /// </summary>
        private string RandomString(int size, bool lowerCase)
        {
            StringBuilder builder = new StringBuilder();
            Random random = new Random();
            char ch;
            for (int i = 0; i < size; i++)
            {
                ch = System.Convert.ToChar(System.Convert.ToInt32(Math.Floor(26 * random.NextDouble() + 65)));
                builder.Append(ch);
            }
            if (lowerCase)
                return builder.ToString().ToLower();
            return builder.ToString();
        }
        /// <summary>
        /// bExist is true when no property set element carries the current name. While the name is
        /// taken, a space and six random lowercase letters are appended and the check repeats. The
        /// result is the base name if it is free, otherwise for example 'New Structural Asset
        /// qzkfmd'. A further clash appends another suffix after the first.
        /// </summary>
        private string GetUniqueStructuralAssetName()
        {
            string myName = "New Structural Asset";
            bool bExist = false;

            do
            {
                // Check material name existence
                bExist = !(from e in new FilteredElementCollector(ExCmdDALVITIX2Rvt.RvtDoc)
                            .OfClass(typeof(Autodesk.Revit.DB.PropertySetElement))
                               .Cast<Autodesk.Revit.DB.PropertySetElement>()
                           where (e.Name == myName)
                           select e).Any();
                if (!bExist)
                {
                    myName += " ";
                    myName += RandomString(6, true);
                }
            } while (bExist == false);

            return myName;
        }
        /// <summary>
        /// Same search as for structural asset names, with its own base name, so thermal and
        /// structural assets are named independently.
        /// </summary>
        private string GetUniqueThermalAssetName()
        {
            string myName = "New Thermal Asset";
            bool bExist = false;

            do
            {
                // Check material name existence
                bExist = !(from e in new FilteredElementCollector(ExCmdDALVITIX2Rvt.RvtDoc)
                            .OfClass(typeof(Autodesk.Revit.DB.PropertySetElement))
                               .Cast<Autodesk.Revit.DB.PropertySetElement>()
                           where (e.Name == myName)
                           select e).Any();
                if (!bExist)
                {
                    myName += " ";
                    myName += RandomString(6, true);
                }
            } while (bExist == false);

            return myName;
        }
        /// <summary>
        /// Same loop over all family types. The given name comes back unchanged when no type uses
        /// it, otherwise with random suffixes appended until a free name is found.
        /// </summary>
        private string GetUniqueFamilyTypeName(string typename)
        {
            bool bExist = false;

            do
            {
                // Check material name existence
                bExist = !(from e in new FilteredElementCollector(ExCmdDALVITIX2Rvt.RvtDoc)
                            .OfClass(typeof(Autodesk.Revit.DB.FamilySymbol))
                               .Cast<Autodesk.Revit.DB.FamilySymbol>()
                           where (e.Name == typename)
                           select e).Any();
                if (!bExist)
                {
                    typename += " ";
                    typename += RandomString(6, true);
                }
            } while (bExist == false);

            return typename;
        }
        /// <summary>
        /// Writes analysis material properties into the structural and thermal assets of a Revit
        /// material, creating the assets when the material has none.
        /// </summary>
        private void Convert(Gen.Material gm, Autodesk.Revit.DB.Material rm)
        {
            StructuralAsset structAsset = null;

            // A null id or value -1 (the invalid id) means the material has no structural asset
            // yet. A new asset is built with a class taken from the analysis type: STEEL gives
            // Metal, CONC gives Concrete, and any other type gives Generic.
            if (rm.StructuralAssetId == null || rm.StructuralAssetId.Value == -1)
            {
                StructuralAssetClass sc = StructuralAssetClass.Undefined;
                Gen.MaterialType ty = gm.type;
                switch (ty)
                {
                    case Gen.MaterialType.STEEL:
                        sc = StructuralAssetClass.Metal;
                        break;
                    case Gen.MaterialType.CONC:
                        sc = StructuralAssetClass.Concrete;
                        break;
                    default:
                        sc = StructuralAssetClass.Generic;
                        break;
                }

                structAsset = new StructuralAsset(GetUniqueStructuralAssetName(), sc);
            }
            else
            {
                //structAsset Exist
                PropertySetElement pse = ExCmdDALVITIX2Rvt.RvtDoc.GetElement(
                    rm.StructuralAssetId) as PropertySetElement;
                // For an existing asset, the object GetStructuralAsset returns is edited, and the
                // changes reach the document only through SetStructuralAsset at the end.
                if (pse != null)
                {
                    structAsset = pse.GetStructuralAsset();
                }
            }

            ThermalAsset thermalAsset = null;

            // A material without a thermal asset gets a new solid thermal asset under a unique
            // name. Otherwise the existing asset is read and later written back, as for the
            // structural asset.
            if (rm.ThermalAssetId == null || rm.ThermalAssetId.Value == -1)
            {
                thermalAsset = new ThermalAsset(
                    GetUniqueThermalAssetName(),
                    ThermalMaterialType.Solid);
            }
            else
            {
                //thermalAsset Exist
                PropertySetElement pse = ExCmdDALVITIX2Rvt.RvtDoc.GetElement(
                    rm.ThermalAssetId) as PropertySetElement;
                if (pse != null)
                {
                    thermalAsset = pse.GetThermalAsset();
                }
            }

            // dataOption 1 takes elastic modulus, Poisson ratio, expansion coefficient and density
            // from the material database by standard and name, in the order data[0] to data[3].
            // Any type other than CONC or STEEL leaves all four at zero.
            if (gm.dataOption == 1)
            {
                UnitConvFactors uf2 = new UnitConvFactors("mm", "n");

 
                double[] data = new double[4] { 0, 0, 0, 0 };
                if (gm.type == Gen.MaterialType.CONC)
                {
                    GenExpt.MaterialUtil.Instance.GetConcreteData(gm.DB, gm.mName, data);
                }
                else if (gm.type == Gen.MaterialType.STEEL)
                {
                    GenExpt.MaterialUtil.Instance.GetSteelData(gm.DB, gm.mName, data);
                }
                // The database values overwrite the analysis material's own fields before they are
                // scaled into the asset.
                gm.elast = data[0];
                gm.poisn = data[1];
                gm.thermal = data[2];
                gm.den = data[3];

                // Scaling here uses ratios built for mm and N, not the model's unit factor used by
                // the other two options.
                structAsset.SetYoungModulus(gm.elast / uf2.StressRatio);
                structAsset.SetPoissonRatio(gm.poisn);
                structAsset.SetThermalExpansionCoefficient(gm.thermal);
                structAsset.Density = gm.den / uf2.UnitWeightRatio;
                thermalAsset.SpecificHeat = gm.spHeat;
                thermalAsset.ThermalConductivity = gm.heatCo;
            }
            else if (gm.dataOption == 2) // Isotropic
            {
                // Isotropic data comes from the analysis material itself and is scaled by the
                // model's unit factors.
                structAsset.Behavior = StructuralBehavior.Isotropic;
                structAsset.SetYoungModulus(gm.elast / MgtCompareBase.UnitFactor.StressRatio);
                structAsset.SetPoissonRatio(gm.poisn);
                structAsset.SetThermalExpansionCoefficient(gm.thermal);
                structAsset.Density = gm.den / MgtCompareBase.UnitFactor.UnitWeightRatio;

                thermalAsset.SpecificHeat = gm.spHeat;
                thermalAsset.ThermalConductivity = gm.heatCo;
            }
            else // OrthotropicEngineering
            {
                // Any dataOption other than 1 or 2 is treated as orthotropic. Moduli per axis use
                // the stress ratio, shear moduli use the area-load ratio, and expansion
                // coefficients and Poisson ratios are passed on unscaled.
                structAsset.Behavior = StructuralBehavior.Orthotropic;

                double Ex = gm.Ex / MgtCompareBase.UnitFactor.StressRatio;
                double Ey = gm.Ey / MgtCompareBase.UnitFactor.StressRatio;
                double Ez = gm.Ez / MgtCompareBase.UnitFactor.StressRatio;
                double Sxy = gm.Sxy / MgtCompareBase.UnitFactor.AreaLoadRatio;
                double Sxz = gm.Sxz / MgtCompareBase.UnitFactor.AreaLoadRatio;
                double Syz = gm.Syz / MgtCompareBase.UnitFactor.AreaLoadRatio;

                // Each direction-dependent property is set as one XYZ, with components in the X,
                // Y, Z or XY, XZ, YZ order shown.
                structAsset.YoungModulus = new XYZ(Ex, Ey, Ez);
                structAsset.ThermalExpansionCoefficient = new XYZ(gm.Tx, gm.Ty, gm.Tz);
                structAsset.ShearModulus = new XYZ(Sxy, Sxz, Syz);
                structAsset.PoissonRatio = new XYZ(gm.Pxy, gm.Pxz, gm.Pyz);
                structAsset.Density = gm.den / MgtCompareBase.UnitFactor.UnitWeightRatio;

                thermalAsset.SpecificHeat = gm.spHeat;
                thermalAsset.ThermalConductivity = gm.heatCo;
            }

            // Re-tests the same condition as at the top, since the material's asset ids have not
            // changed in between. A newly built asset becomes a property set element and is
            // attached as the structural aspect.
            if (rm.StructuralAssetId == null || rm.StructuralAssetId.Value == -1) // new material
            {
                PropertySetElement pse = PropertySetElement.Create(
                    ExCmdDALVITIX2Rvt.RvtDoc, structAsset);

                rm.SetMaterialAspectByPropertySet(
                    MaterialAspect.Structural, pse.Id);
            }
            else // the asset got is a copy: write it back
            {
                (ExCmdDALVITIX2Rvt.RvtDoc.GetElement(rm.StructuralAssetId) as PropertySetElement).SetStructuralAsset(structAsset);
            }

            // Same choice for the thermal asset: create and attach it, or write the edited copy
            // back into its existing property set element.
            if (rm.ThermalAssetId == null || rm.ThermalAssetId.Value == -1) // new material
            {
                PropertySetElement pse = PropertySetElement.Create(
                    ExCmdDALVITIX2Rvt.RvtDoc, thermalAsset);

                rm.SetMaterialAspectByPropertySet(
                    MaterialAspect.Thermal, pse.Id);
            }
            else
            {
                (ExCmdDALVITIX2Rvt.RvtDoc.GetElement(rm.ThermalAssetId) as PropertySetElement).SetThermalAsset(thermalAsset);
            }
        }

        public void GetWallLayerMaterial(Document document, Wall wall)
        {
            // designate a default Material here

            WallType wallType = wall.WallType;
            if (wallType.Kind == WallKind.Basic)
            {
                CompoundStructure cs = wallType.GetCompoundStructure();
                Categories cts = document.Settings.Categories;
                var defaultMat = cts[
                    BuiltInCategory.OST_Walls].Material;
                IList<CompoundStructureLayer> layers = cs.GetLayers();
                foreach(CompoundStructureLayer cl in layers)
                {
                    Material mat = document.GetElement(cl.MaterialId) as Material;
                    if (mat == null)
                    {
                        switch (cl.Function)
                        {
                            case MaterialFunctionAssignment.Finish1:
                                mat = cts[
                                    BuiltInCategory.OST_WallsFinish1].Material;
                                break;
                            case MaterialFunctionAssignment.Finish2:
                                mat = cts[
                                    BuiltInCategory.OST_WallsFinish2].Material;
                                break;
                            case MaterialFunctionAssignment.Membrane:
                                mat = cts[
                                    BuiltInCategory.OST_WallsMembrane].Material;
                                break;
                            case MaterialFunctionAssignment.Structure:
                                mat = cts[
                                    BuiltInCategory.OST_WallsStructure].Material;
                                break;
                            case MaterialFunctionAssignment.Substrate:
                                mat = cts[
                                    BuiltInCategory.OST_WallsSubstrate].Material;
                                break;
                            case MaterialFunctionAssignment.Insulation:
                                mat = cts[
                                    BuiltInCategory.OST_WallsInsulation].Material;
                                break;
                        }

                        if (mat == null)
                        {
                            mat = defaultMat;
                        }
                    }

                }
            }
        }

        /// <summary>
        /// Decides, per analysis section and member kind, which Revit type the members must use. It
        /// lets the user review the rows, builds new types for rows not mapped by hand, and then
        /// swaps the type of every affected Revit member. It returns false only if the dialog is
        /// not confirmed, which ends Run.
        /// </summary>
        private bool UpdateSections()
        {
            // One row per pair of section number and structural type. A section whose members are
            // columns and beams therefore gets two rows, each with its own result object.
            Dictionary<SectionMappingKey, SectionMappingResult> secMapResult = new Dictionary<SectionMappingKey, SectionMappingResult>();
            List<int> changedGenSections = new List<int>();

            // find changed section info in Gen database ....
            foreach (KeyValuePair<int, Gen.Section> pair in ImptDatabase.RevisedSections)
            {
                Gen.Section genRevised = pair.Value;
                // An unchanged section is still examined, because the Revit type mapped to it may
                // belong to a category that does not suit every member using it.
                if (ImptDatabase.OriginalSections.ContainsKey(pair.Key))
                {
                    Gen.Section original = ImptDatabase.OriginalSections[pair.Key];
                    if (original.CompareTo(genRevised) == 0)
                    {
                        // section data is unchanged, but the members using it
                        // may need a family of a different category
                        ElementId revitRefEleId = IDMAP.GetRevitID(pair.Key, "section");
                        // A section without a Revit type in the id map, or mapped to something
                        // other than a family type, is skipped on this path.
                        FamilySymbol rvtRefSymbol = ExCmdDALVITIX2Rvt.RvtDoc.GetElement(revitRefEleId) as FamilySymbol;
                        if (rvtRefSymbol != null)
                        {
                            BuiltInCategory category =
                                (BuiltInCategory)(rvtRefSymbol.Category.Id.Value);
                            // Section mapped to a column type: members that are, or would be
                            // placed as, beams or braces need a framing type. They are gathered
                            // into rows flagged bDiffFamily.
                            if (category == BuiltInCategory.OST_StructuralColumns)
                            {
                                SectionMappingResult result = new SectionMappingResult();
                                List<ElementId> membersB = new List<ElementId>();
                                List<ElementId> membersBr = new List<ElementId>();

                                foreach (Gen.MGTElement e in ImptDatabase.Elems.Reviseds)
                                {
                                    if (e.iPRO == pair.Key)
                                    {
                                        ElementId id = IDMAP.GetRevitID(e.iEL, "element");
                                        Autodesk.Revit.DB.Element re = ExCmdDALVITIX2Rvt.RvtDoc.GetElement(id);
                                        // No Revit element yet, so the member kind is guessed from
                                        // the end points converted to Revit units, the same way
                                        // AddNewRevitElement will guess it. Level ends make a
                                        // beam. Vertical ends are skipped because a column type
                                        // already suits them. Anything else is a brace.
                                        if (re == null)
                                        {
                                            // new element ..... determine what type of member is changed
                                            XYZ pt1 = GetNodeEndPoint(e.iN1);
                                            XYZ pt2 = GetNodeEndPoint(e.iN2);
                                            double xx1 = pt1.X / MgtCompareBase.UnitFactor.LengthRatio;
                                            double yy1 = pt1.Y / MgtCompareBase.UnitFactor.LengthRatio;
                                            double zz1 = pt1.Z / MgtCompareBase.UnitFactor.LengthRatio;
                                            pt1 = new XYZ(xx1, yy1, zz1);
                                            double xx2 = pt2.X / MgtCompareBase.UnitFactor.LengthRatio;
                                            yy1 = pt2.Y / MgtCompareBase.UnitFactor.LengthRatio;
                                            zz1 = pt2.Z / MgtCompareBase.UnitFactor.LengthRatio;
                                            pt2 = new XYZ(xx2, yy1, zz1);

                                            // For example, ends (0,0,3) and (5,0,3) differ by 0 in
                                            // Z and count as a beam, while (0,0,0) and (5,0,3)
                                            // make a brace.
                                            if (IsBeam(ref pt1, ref pt2))
                                            {
                                                result.bNeedBeam = true;
                                                membersB.Add(id);
                                            }
                                            else if (IsColumn(ref pt1, ref pt2))
                                            {
                                                // managed on the other block ....
                                            }
                                            else
                                            {
                                                // Brace(not perfectly horizontal or vertizal member)
                                                result.bNeedBrace = true;
                                                membersBr.Add(id);
                                            }
                                        }
                                        else
                                        {
                                            // An element already in Revit is classified by its own
                                            // structural type. Columns and other types are not
                                            // collected here.
                                            FamilyInstance fi = re as FamilyInstance;
                                            if (fi != null)
                                            {
                                                if (fi.StructuralType == Autodesk.Revit.DB.Structure.StructuralType.Beam)
                                                {
                                                    result.bNeedBeam = true;
                                                    membersB.Add(id);
                                                }
                                                else if (fi.StructuralType == Autodesk.Revit.DB.Structure.StructuralType.Brace)
                                                {
                                                    result.bNeedBrace = true;
                                                    membersBr.Add(id);
                                                }
                                            }
                                        }
                                    }
                                }

                                // The beam row reuses the result object that collected the flags,
                                // and carries only the beam members.
                                if (membersB.Count > 0)
                                {
                                    SectionMappingKey key = new SectionMappingKey();
                                    key.GenSectionKey = pair.Key;
                                    key.type = Autodesk.Revit.DB.Structure.StructuralType.Beam;
                                    key.bDiffFamily = true;

                                    result.members.AddRange(membersB.Distinct().ToList());
                                    GenExpt.GenSectEntry codeGenSect = new GenExpt.GenSectEntry();
                                    codeGenSect.code    = pair.Value.DB;
                                    codeGenSect.shape   = pair.Value.shape;
                                    codeGenSect.name    = pair.Value.name;

                                    // If a rule matched but left no beam type in the result,
                                    // bNeedLoad is set on the row.
                                    if (!myMappingRule.FindSectMapping(codeGenSect, result))
                                    {
                                        result.eMappedBy = MappedBy.Unmapped; // mapping to default
                                    }
                                    else if (result.RvtSymbolBeam == null)
                                    {
                                        result.bNeedLoad = true;
                                    }

                                    secMapResult.Add(key, result);
                                }

                                // Braces get a separate row and result object, so their type can
                                // differ from the beams of the same section.
                                if (membersBr.Count > 0)
                                {
                                    SectionMappingKey key = new SectionMappingKey();
                                    key.GenSectionKey = pair.Key;
                                    key.type = Autodesk.Revit.DB.Structure.StructuralType.Brace;
                                    key.bDiffFamily = true;

                                    result = new SectionMappingResult { bNeedBrace = true }; // a row of its own, apart from the beams
                                    result.members.AddRange(membersBr.Distinct().ToList());
                                    GenExpt.GenSectEntry codeGenSect = new GenExpt.GenSectEntry();
                                    codeGenSect.code    = pair.Value.DB;
                                    codeGenSect.shape   = pair.Value.shape;
                                    codeGenSect.name    = pair.Value.name;

                                    if (!myMappingRule.FindSectMapping(codeGenSect, result))
                                    {
                                        result.eMappedBy = MappedBy.Unmapped; // mapping to default
                                    }
                                    else if (result.RvtSymbolBrace == null)
                                    {
                                        result.bNeedLoad = true;
                                    }

                                    secMapResult.Add(key, result);
                                }
                            }
                            else if (category == BuiltInCategory.OST_StructuralFraming)
                            {
                                // Section mapped to a framing type: only members that are, or
                                // would be, columns need a column type here.
                                SectionMappingResult result = new SectionMappingResult();
                                List<ElementId> members = new List<ElementId>();

                                foreach (Gen.MGTElement e in ImptDatabase.Elems.Reviseds)
                                {
                                    if (e.iPRO == pair.Key)
                                    {
                                        ElementId id = IDMAP.GetRevitID(e.iEL, "element");
                                        Autodesk.Revit.DB.Element re = ExCmdDALVITIX2Rvt.RvtDoc.GetElement(id);
                                        if (re == null)
                                        {
                                            // new element ..... determine what type of member is changed
                                            XYZ pt1 = GetNodeEndPoint(e.iN1);
                                            XYZ pt2 = GetNodeEndPoint(e.iN2);
                                            double xx1 = pt1.X / MgtCompareBase.UnitFactor.LengthRatio;
                                            double yy1 = pt1.Y / MgtCompareBase.UnitFactor.LengthRatio;
                                            double zz1 = pt1.Z / MgtCompareBase.UnitFactor.LengthRatio;
                                            pt1 = new XYZ(xx1, yy1, zz1);
                                            double xx2 = pt2.X / MgtCompareBase.UnitFactor.LengthRatio;
                                            yy1 = pt2.Y / MgtCompareBase.UnitFactor.LengthRatio;
                                            zz1 = pt2.Z / MgtCompareBase.UnitFactor.LengthRatio;
                                            pt2 = new XYZ(xx2, yy1, zz1);

                                            // For members not yet in Revit, only the column test
                                            // is made on this path.
                                            if (IsColumn(ref pt1, ref pt2))
                                            {
                                                result.bNeedColumn = true;
                                                members.Add(id);
                                            }
                                        }
                                        else
                                        {
                                            FamilyInstance fi = re as FamilyInstance;
                                            if (fi != null)
                                            {
                                                if (fi.StructuralType == Autodesk.Revit.DB.Structure.StructuralType.Column)
                                                {
                                                    result.bNeedColumn = true;
                                                    members.Add(id);
                                                }
                                            }
                                        }
                                    }
                                }

                                if (members.Count > 0)
                                {
                                    SectionMappingKey key = new SectionMappingKey();
                                    key.GenSectionKey = pair.Key;
                                    key.type = Autodesk.Revit.DB.Structure.StructuralType.Column;
                                    key.bDiffFamily = true;

                                    result.members.AddRange(members.Distinct().ToList());
                                    GenExpt.GenSectEntry codeGenSect = new GenExpt.GenSectEntry();
                                    codeGenSect.code = pair.Value.DB;
                                    codeGenSect.shape = pair.Value.shape;
                                    codeGenSect.name = pair.Value.name;

                                    if (!myMappingRule.FindSectMapping(codeGenSect, result))
                                    {
                                        result.eMappedBy = MappedBy.Unmapped; // mapping to default
                                    }
                                    else if(result.RvtSymbolColumn == null)
                                    {
                                        result.bNeedLoad = true;
                                    }

                                    secMapResult.Add(key, result);
                                }

                            }
                        } // if(rvtRefSymbol != null)
                    }
                    else // Section Changed
                    {
                        // Changed sections go to the second pass together with new ones.
                        changedGenSections.Add(pair.Key);
                    }
                }
                else // original does not exist!!
                {
                    changedGenSections.Add(pair.Key);
                }
            }

            // Second pass over changed or new sections. Existing Revit members of each section are
            // split by structural type into separate rows. Members not yet in Revit are not
            // listed; they pick up the type later through RvtRevisedColumnSections or
            // RvtRevisedBeamSections.
            foreach (int secId in changedGenSections)
            {
                Gen.Section s = ImptDatabase.RevisedSections[secId];
                GenExpt.GenSectEntry codeGenSect = new GenExpt.GenSectEntry();
                codeGenSect.code    = s.DB;
                codeGenSect.shape   = s.shape;
                codeGenSect.name    = s.name;

                SectionMappingResult result = new SectionMappingResult();
                List<ElementId> membersC = new List<ElementId>();
                List<ElementId> membersB = new List<ElementId>();
                List<ElementId> membersBr = new List<ElementId>();
                foreach (Gen.MGTElement e in ImptDatabase.Elems.Reviseds)
                {
                    if (e.iPRO == secId)
                    {
                        ElementId id = IDMAP.GetRevitID(e.iEL, "element");
                        Autodesk.Revit.DB.Element re = ExCmdDALVITIX2Rvt.RvtDoc.GetElement(id);
                        if (re != null)
                        {
                            FamilyInstance fi = re as FamilyInstance;
                            if (fi != null)
                            {
                                if (fi.StructuralType == Autodesk.Revit.DB.Structure.StructuralType.Column)
                                {
                                    result.bNeedColumn = true;
                                    membersC.Add(id);
                                }
                                else if (fi.StructuralType == Autodesk.Revit.DB.Structure.StructuralType.Beam)
                                {
                                    result.bNeedBeam = true;
                                    membersB.Add(id);
                                }
                                else if (fi.StructuralType == Autodesk.Revit.DB.Structure.StructuralType.Brace)
                                {
                                    result.bNeedBrace = true;
                                    membersBr.Add(id);
                                }
                            }
                        }
                    }
                }
                // The column row keeps the result object created above. The beam and brace rows
                // below start new ones, so the three rows never share members or types.
                if (membersC.Count > 0)
                {
                    SectionMappingKey key = new SectionMappingKey();
                    key.GenSectionKey = secId;
                    key.type = Autodesk.Revit.DB.Structure.StructuralType.Column;
                    result.members.AddRange(membersC.Distinct().ToList());

                    if (!myMappingRule.FindSectMapping(codeGenSect, result))
                    {
                        result.eMappedBy = MappedBy.Unmapped; // mapping to default
                    }
                    else if (result.RvtSymbolColumn == null)
                    {
                        result.bNeedLoad = true;
                    }

                    secMapResult.Add(key, result);
                }

                if (membersB.Count > 0)
                {
                    SectionMappingKey key = new SectionMappingKey();
                    key.GenSectionKey = secId;
                    key.type = Autodesk.Revit.DB.Structure.StructuralType.Beam;
                    result = new SectionMappingResult { bNeedBeam = true }; // a row of its own, apart from the columns
                    result.members.AddRange(membersB.Distinct().ToList());

                    if (!myMappingRule.FindSectMapping(codeGenSect, result))
                    {
                        result.eMappedBy = MappedBy.Unmapped; // mapping to default
                    }
                    else if (result.RvtSymbolBeam == null)
                    {
                        result.bNeedLoad = true;
                    }

                    secMapResult.Add(key, result);
                }
                if (membersBr.Count > 0)
                {
                    SectionMappingKey key = new SectionMappingKey();
                    key.GenSectionKey = secId;
                    key.type = Autodesk.Revit.DB.Structure.StructuralType.Brace;
                    result = new SectionMappingResult { bNeedBrace = true }; // a row of its own, apart from the beams
                    result.members.AddRange(membersBr.Distinct().ToList());
                    if (!myMappingRule.FindSectMapping(codeGenSect, result))
                    {
                        result.eMappedBy = MappedBy.Unmapped; // mapping to default
                    }
                    else if (result.RvtSymbolBrace == null)
                    {
                        result.bNeedLoad = true;
                    }

                    secMapResult.Add(key, result);
                }

            }


            // With nothing to map there is no dialog, no new type and no member change.
            if (secMapResult.Count == 0)
            {
                return true;
            }

            // A result other than OK returns false before any type is created or any member is
            // changed.
            DlgSectionMappingResult dlg = new DlgSectionMappingResult(secMapResult);
            if (dlg.ShowDialog() != DialogResult.OK)
            {
                return false;
            }

            foreach (KeyValuePair<SectionMappingKey, SectionMappingResult> pair in secMapResult)
            {
                Gen.Section revised = ImptDatabase.RevisedSections[pair.Key.GenSectionKey];
                SectionMappingResult result = pair.Value;

                // Rows mapped by hand keep the chosen type. A row flagged bDiffFamily also records
                // it in RvtDiffFamilySections, taking the column, beam or brace slot according to
                // the row's need flags, in that order.
                if (result.eMappedBy == MappedBy.Manual)
                {
                    if (pair.Key.bDiffFamily)
                    {
                        if (result.bNeedColumn)
                        {
                            RvtDiffFamilySections[pair.Key.GenSectionKey] = result.RvtSymbolColumn;
                        }
                        else if (result.bNeedBeam)
                        {
                            RvtDiffFamilySections[pair.Key.GenSectionKey] = result.RvtSymbolBeam;
                        }
                        else if (result.bNeedBrace)
                        {
                            RvtDiffFamilySections[pair.Key.GenSectionKey] = result.RvtSymbolBrace;
                        }
                        else // ??? --> default section...
                        {
                            RvtDiffFamilySections[pair.Key.GenSectionKey] = result.RvtSymbolBeam;
                        }
                    }
                }
                else
                {
                    // data
                    double[] dbDimData = null;
                    // Any row not mapped by hand gets a new type built from section dimensions. A
                    // section without a database name uses its own dimension array in model units;
                    // a database section reads up to ten values from the section library in cm,
                    // each with its matching length factor.
                    double factor = 1;
                    if (revised.DB == "")
                    {
                        dbDimData = revised.GetDimensionArray();
                        factor = MgtCompareBase.UnitFactor.LengthRatio;
                    }
                    else
                    {
                        dbDimData = new double[10];
                        GenExpt.SectionUtil.Instance.GetSectionInfo(revised.DB, revised.name, dbDimData);
                        UnitConvFactors uniConv = new UnitConvFactors("cm",
                                                                      "n");
                        factor = uniConv.LengthRatio;
                    }

                    // important --- check the happening of index changing between NORBEVIA and Revit
                    int index = Gen.Section.GetSectionIndex(revised.shape);
                    // A shape with no known index gets no new type, and the row's symbols stay as
                    // the mapping left them.
                    if (index >= 0)
                    {
                        // dbRole[i] names the Revit parameter that receives dimension i. For each
                        // parameter of the new type the first matching role is used; for example,
                        // if dbRole[0] equals the parameter name, that parameter gets dbDimData[0]
                        // / factor.
                        String[] dbRole = Gen.Section.Params[index] as string[];
                        FamilySymbol newSection = null;

                        if (pair.Key.type == Autodesk.Revit.DB.Structure.StructuralType.Column)
                        {
                            // A base type of the shape's family is taken according to the row
                            // kind: columns use the column family, beams and braces the framing
                            // family.
                            newSection = Rvt.Query.Family.GetColumnFamilySymbol(revised.shape);
                        }
                        else
                        {
                            newSection = Rvt.Query.Family.GetBeamFamilySymbol(revised.shape);
                        }
                        // The duplicate is named for example 'Shape H New Type', with random
                        // suffixes when that name is already in use.
                        string typeName = "Shape " + revised.shape + " New Type";
                        typeName = GetUniqueFamilyTypeName(typeName);
                        newSection = newSection.Duplicate(typeName) as FamilySymbol;
                        foreach (Parameter p in newSection.Parameters)
                        {
                            for(int i=0; i<dbRole.Length; i++)
                            {
                                if (dbRole[i] == p.Definition.Name)
                                {
                                    double targetVal = dbDimData[i] / factor;
                                    p.Set(targetVal);
                                    break;
                                }
                            }
                        }

                        // preventing zero dimensional data of NORBEVIA's 
                        if (revised.shape == "C") CheckChannelSize(revised, newSection);
                        else if (revised.shape == "H") CheckHbeamSize(revised, newSection);
                        else if (revised.shape == "B") CheckBoxSize(revised, newSection);
                        else if (revised.shape == "2L") CheckDoubleAngleSize(revised, newSection);

                        // After fixing dimensions that came out zero for C, H, B and 2L shapes,
                        // the new type fills the result slot that matches the row's key, which the
                        // member loop below reads.
                        if (pair.Key.type == Autodesk.Revit.DB.Structure.StructuralType.Column)
                        {
                            result.RvtSymbolColumn = newSection;
                        }
                        else if (pair.Key.type == Autodesk.Revit.DB.Structure.StructuralType.Beam)
                        {
                            result.RvtSymbolBeam = newSection;
                        }
                        else if (pair.Key.type == Autodesk.Revit.DB.Structure.StructuralType.Brace)
                        {
                            result.RvtSymbolBrace = newSection;
                        }
                        else // ??? --> default beam framing
                        {
                            result.RvtSymbolBeam = newSection;
                        }

                        // Rows for members needing another family also record the new type for
                        // placements made later in this run.
                        if (pair.Key.bDiffFamily)
                        {
                            RvtDiffFamilySections[pair.Key.GenSectionKey] = newSection;
                        }
                    }
                }   
            }


            Trace.WriteLine(String.Format("{0:G} {1}", DateTime.Now.ToString(),
                                                   RevitMgtText.StartModifyElement + " section:"));

            // For every row, the type is first recorded for placements later in the run, then
            // assigned to each listed member.
            foreach (KeyValuePair<SectionMappingKey, SectionMappingResult> pair in secMapResult)
            {
                SectionMappingResult result = pair.Value;

                // new and re-made members of this section take the new type too
                if (pair.Key.type == Autodesk.Revit.DB.Structure.StructuralType.Column) RvtRevisedColumnSections[pair.Key.GenSectionKey] = result.RvtSymbolColumn;
                else RvtRevisedBeamSections[pair.Key.GenSectionKey] = pair.Key.type == Autodesk.Revit.DB.Structure.StructuralType.Brace ? result.RvtSymbolBrace : result.RvtSymbolBeam;

                // Members deleted since the rows were built come back null from GetElement and are
                // skipped.
                foreach (ElementId id in result.members)
                {
                    Element re = ExCmdDALVITIX2Rvt.RvtDoc.GetElement(id);
                    if (re != null)
                    {
                        FamilyInstance fi = re as FamilyInstance;

                        if(fi != null)
                        {
                            // Backup Original Material
                            Material mat = null;
                            // The member's current material is read before the type change and
                            // written back afterwards, so the member keeps its material across the
                            // type swap.
                            bool ret = GetMaterial(re, ref mat);

                            // The slot is chosen by the instance's own structural type, not by the
                            // row key. Any other structural type takes the beam slot.
                            if (fi.StructuralType == Autodesk.Revit.DB.Structure.StructuralType.Column)
                            {
                                fi.Symbol = result.RvtSymbolColumn;
                            }
                            else if (fi.StructuralType == Autodesk.Revit.DB.Structure.StructuralType.Beam)
                            {
                                fi.Symbol = result.RvtSymbolBeam;
                            }
                            else if (fi.StructuralType == Autodesk.Revit.DB.Structure.StructuralType.Brace)
                            {
                                fi.Symbol = result.RvtSymbolBrace;
                            }
                            else // ??? --> set beamType
                            {
                                fi.Symbol = result.RvtSymbolBeam;
                            }

                            if (ret)
                            {
                                // This may occur "ArgumentsInconsitentException" if the familysymbol does not contain
                                // "Material" Parameter... ----> Fundamental Floor Based Family Issue...
                                ChangeMaterial(re, mat);
                            }
                           
                            Summary.NumEditMem.NumEditBySectionID++;
                            Trace.WriteLine(String.Format("\t{0}", id.ToString()));
                        }
                    }
                }

                // NumEditSection counts rows, so one section used by columns and beams adds two.
                Summary.NumEditSection++;
            }


            return true;
        }
        /// <summary>
        /// A channel whose second flange width or thickness came out zero takes the first flange's
        /// value; for example B1 0.5 with B2 0 gives B2 0.5. LookupParameter is used directly, so
        /// the type must have all four parameters.
        /// </summary>
        private void CheckChannelSize(Gen.Section GenSect, FamilySymbol sUser)
        {
            double b1 = sUser.LookupParameter("B1").AsDouble();
            double tf1 = sUser.LookupParameter("tf1").AsDouble();
            if (sUser.LookupParameter("B2").AsDouble() == 0)
            {
                sUser.LookupParameter("B2").Set(b1);
            }
            if (sUser.LookupParameter("tf2").AsDouble() == 0)
            {
                sUser.LookupParameter("tf2").Set(tf1);
            }
        }
        /// <summary>
        /// Same rule for an H shape, read through a parameter loop. A missing B1 or tf1 leaves
        /// zero, and then B2 or tf2 stays zero.
        /// </summary>
        private void CheckHbeamSize(Gen.Section GenSect, FamilySymbol sUser)
        {
            double b1 = 0, tf1 = 0;
            foreach (Parameter p in sUser.Parameters)
            {
                if (p.Definition.Name == "B1") b1 = p.AsDouble();
                if (p.Definition.Name == "tf1") tf1 = p.AsDouble();
            }
            foreach (Parameter p in sUser.Parameters)
            {
                if (p.Definition.Name == "B2" && p.AsDouble() == 0) p.Set(b1);
                if (p.Definition.Name == "tf2" && p.AsDouble() == 0) p.Set(tf1);
            }
        }
        /// <summary>
        /// For a box, a zero tf2 takes tf1. A C at or below 1.0 Revit units is replaced with one
        /// model length unit converted to Revit units, 1 / LengthRatio.
        /// </summary>
        private void CheckBoxSize(Gen.Section GenSect, FamilySymbol sUser)
        {
            double tf1 = 0;
            foreach (Parameter p in sUser.Parameters)
            {
                if (p.Definition.Name == "tf1") tf1 = p.AsDouble();
            }
            foreach (Parameter p in sUser.Parameters)
            {
                if (p.Definition.Name == "tf2" && p.AsDouble() == 0) p.Set(tf1);
                if (p.Definition.Name == "C" && p.AsDouble() <= 1.0) 
                    p.Set(1.0 / MgtCompareBase.UnitFactor.LengthRatio);
            }
        }
        /// <summary>
        /// For a double angle only C is checked, with the same 1.0 threshold and replacement as for
        /// the box.
        /// </summary>
        private void CheckDoubleAngleSize(Gen.Section GenSect, FamilySymbol sUser)
        {
            foreach (Parameter p in sUser.Parameters)
            {
                if (p.Definition.Name == "C" && p.AsDouble() <= 1.0) 
                    p.Set(1.0 / MgtCompareBase.UnitFactor.LengthRatio);
            }
        }
        private bool UpdateSections_Org()
        {
            foreach (int iSec in ImptDatabase.RevisedSections.Keys)
            {
                Gen.Section revised = ImptDatabase.RevisedSections[iSec];
                if (ImptDatabase.OriginalSections.ContainsKey(iSec))
                {
                    Gen.Section original = ImptDatabase.OriginalSections[iSec];
                    if (revised.CompareTo(original) != 0)
                    {
                        ElementId revitEleId = IDMAP.GetRevitID(iSec, "section");
                        if (revitEleId.Value > 1)
                        {
                            FamilySymbol revitFamilySymbol = ExCmdDALVITIX2Rvt.RvtDoc.GetElement(revitEleId) as FamilySymbol;
                            if (revitFamilySymbol != null)
                            {
                                bool NeedToARefresh = false;
                                foreach (Parameter p in revitFamilySymbol.Parameters)
                                {
                                    string paramName = p.Definition.Name;
                                    if (paramName == "b")
                                    {
                                        double a = p.AsDouble();
                                        p.Set(revised.D1 / MgtCompareBase.UnitFactor.LengthRatio);
                                        NeedToARefresh = true;
                                    }
                                    else if (paramName == "h")
                                    {
                                        double a = p.AsDouble();
                                        p.Set(revised.D2 / MgtCompareBase.UnitFactor.LengthRatio);
                                        NeedToARefresh = true;
                                    }
                                }
                                if (NeedToARefresh)
                                {
                                    Summary.NumEditSection++;
                                }
                            }
                        }
                    }
                }
            }
            return true;
        }
        private bool UpdateThicknesses()
        {
            return true;
        }
        private bool UpdateModelWithRevisedMGTThickness()
        {
            foreach (int iPROP in ImptDatabase.RevisedThicknesses.Keys)
            {
                Gen.Thickness revised = ImptDatabase.RevisedThicknesses[iPROP];
                if (ImptDatabase.OriginalSections.ContainsKey(iPROP))
                {
                    Gen.Thickness original = ImptDatabase.OriginalThicknesses[iPROP];
                    if (revised.CompareTo(original) != 0)
                    {
                        ElementId floorTypeEleId = IDMAP.GetRevitID(iPROP, "s-thickness");
                        if (floorTypeEleId.Value > 1)
                        {
                            FloorType revitFloorType = ExCmdDALVITIX2Rvt.RvtDoc.GetElement(floorTypeEleId) as FloorType;
                            if (revitFloorType != null)
                            {
                                CompoundStructure cs = revitFloorType.GetCompoundStructure();

                                if (cs != null && cs.LayerCount > 0)
                                {
                                    revitFloorType.GetCompoundStructure().GetLayers()[0].Width = revised.dTHIK_IN / MgtCompareBase.UnitFactor.LengthRatio;
                                    Summary.NumEditThickness += 1;
                                }
                            }
                        }
                        ElementId wallTypeEleId = IDMAP.GetRevitID(iPROP, "w-thickness");
                        if (wallTypeEleId.Value > 1)
                        {
                            WallType revitWallType = ExCmdDALVITIX2Rvt.RvtDoc.GetElement(wallTypeEleId) as WallType;
                            if (revitWallType != null)
                            {
                                CompoundStructure cs = revitWallType.GetCompoundStructure();

                                if (cs != null && cs.LayerCount > 0)
                                {
                                    revitWallType.GetCompoundStructure().GetLayers()[0].Width = revised.dTHIK_IN / MgtCompareBase.UnitFactor.LengthRatio;
                                    Summary.NumEditThickness += 1;
                                }
                            }
                        }
                    }
                }

            }
            return true;
        }
        #endregion
        //----------------------------End of content of change---------------------------------------

        public string[] BuildUpdateSummary()
        {
            // Six report lines in fixed order: thickness edits, section edits, material edits,
            // deletions, additions with default-section and skipped counts, and member edits
            // broken down by cause.
            string[] summaryStrings = new string[6];
            summaryStrings[0] = RevitMgtText.SummaryEditThick +
                                             Summary.NumEditThickness.ToString() + " " +
                                             RevitMgtText.SummaryComplete;
            summaryStrings[1] = RevitMgtText.SummaryEditSection +
                                             Summary.NumEditSection.ToString() + " " +
                                             RevitMgtText.SummaryComplete;
            //------------------------------------------------------------------------------
            summaryStrings[2] = RevitMgtText.SummaryEditMaterial +
                                             Summary.NumEditMaterial.ToString() + " " +
                                             RevitMgtText.SummaryComplete;


            summaryStrings[3] = RevitMgtText.SummaryDelete +
                                             Summary.NumDeletedMem.ToString() + " " +
                                             RevitMgtText.SummaryComplete;
            //-------------------------------------------------------------------------
            summaryStrings[4] = RevitMgtText.SummaryNewMember +
                                             Summary.NumAddedMem.ToString() + " " +
                                             RevitMgtText.SummaryComplete + "\r\n\t" +
                                             Summary.NumAddedMemByDefaultSect.ToString() + " " +
                                             RevitMgtText.SummarySetDefault + "\r\n\t" +
                                             Summary.NumAddedMemExcp.ToString() + " " +
                                             RevitMgtText.Skipped;

            // The member-edit line lists each cause on its own tab-indented line under the total.
            summaryStrings[5] = RevitMgtText.SummaryEditMember +
                                             Summary.TotalEditMem().ToString() + " " +
                                             RevitMgtText.SummaryComplete + " " + "\r\n\t" +
                                             Summary.NumEditMem.NumEditByEndPoints.ToString() + " " +
                                             RevitMgtText.SummaryEndPoints + "\r\n\t" +
                                             Summary.NumEditMem.NumEditByThicknessID.ToString() + " " +
                                             RevitMgtText.SummaryThicknessID + "\r\n\t" +
                                             Summary.NumEditMem.NumEditBySectionID.ToString() + " " +
                                             RevitMgtText.SummarySectionID + "\r\n\t" +
                                             Summary.NumEditMem.NumEditByMaterialID.ToString() + " " +
                                             RevitMgtText.SummaryMaterialID + "\r\n\t" +
                                             Summary.NumEditMem.NumEditByDefaultSection.ToString() + " " +
                                             RevitMgtText.SummaryDefaultSection + "\r\n\t" +
                                             Summary.NumEditMem.NumEditByRotationAngle.ToString() + " " +
                                             RevitMgtText.SummaryRotationAngle + "\r\n";

            return summaryStrings;
        }
        /// <summary>
        /// Deletes the Revit element mapped to one analysis element and logs the start and end. It
        /// returns false only if the lookup or the deletion throws; that case is logged and counted
        /// in NumDeletedMemExcp.
        /// </summary>
        private bool DeleteRevitModelElement(Gen.MGTElement ele)
        {
            bool bSucceeded = true;
            string outputStr;
            string inputStr = RevitMgtText.StartDeleteElement + ele.iEL.ToString();
            Trace.WriteLine(String.Format("{0:G} {1}", DateTime.Now.ToString(),
                                                inputStr));
            ElementId deleteEleId = ElementId.InvalidElementId;
            // IDMAP gives the Revit id recorded for this element number.
            deleteEleId = IDMAP.GetRevitID(ele.iEL, "element");

            try
            {
                Autodesk.Revit.DB.Element element = ExCmdDALVITIX2Rvt.RvtDoc.GetElement(deleteEleId);
                // Only an element that exists in the document and has an id above 1 is deleted.
                if (element != null && deleteEleId.Value > 1)
                {
                    ExCmdDALVITIX2Rvt.RvtDoc.Delete(element.Id);
                }
                // The count is taken for every element that passes the lookup without an
                // exception, whether or not a Revit element existed.
                Summary.NumDeletedMem++;
            }
            catch (Exception ex)
            {
                outputStr = ex.ToString();
                Console.WriteLine(outputStr);
                Trace.WriteLine(String.Format("{0:G} {1}", DateTime.Now.ToString(),
                                                outputStr));
                Summary.NumDeletedMemExcp++;
                bSucceeded = false;
            }
            outputStr = RevitMgtText.FinishDeleteElement + ele.iEL.ToString();
            Trace.WriteLine(String.Format("{0:G} {1}", DateTime.Now.ToString(),
                                                outputStr));
            return bSucceeded;
        }
        /// <summary>
        /// Applies the start and end elevation offsets computed by isElevationChangedOnly().
        /// </summary>
        /// <param name="inst"></param>
        /// <param name="newElevation"></param>
        private void setNewElevationParameter(FamilyInstance inst, ref double[] newElevation)
        {
            // Only ends whose change exceeds PRECISION are written. The value is the elevation
            // change converted to Revit units, stored in the beam's start or end elevation
            // parameter; for example, a change of 0.5 writes 0.5 / LengthRatio.
            if (newElevation[0] > PRECISION || newElevation[0] < -PRECISION)
            {
                Parameter elevationParam = inst.get_Parameter(BuiltInParameter.STRUCTURAL_BEAM_END0_ELEVATION);
                if (elevationParam != null)
                {
                    elevationParam.Set(newElevation[0] / MgtCompareBase.UnitFactor.LengthRatio);
                }
            }
            // The end parameter is handled on its own, so a beam whose start did not move keeps
            // its start elevation value.
            if (newElevation[1] > PRECISION || newElevation[1] < -PRECISION)
            {
                Parameter elevationParam2 = inst.get_Parameter(BuiltInParameter.STRUCTURAL_BEAM_END1_ELEVATION);
                if (elevationParam2 != null)
                {
                    elevationParam2.Set(newElevation[1] / MgtCompareBase.UnitFactor.LengthRatio);
                }
            }
        }
        /// <summary>
        /// Check whether we need recreation (Beam or Brace) only elevation changed??
        /// </summary>
        /// <param name="ele"></param>
        /// <param name="newElevation"></param>
        /// <returns></returns>
        private bool isElevationChangedOnly(Gen.MGTElement ele, out double[] newElevation)
        {
            bool result = false;
            newElevation = new double[2] { 0, 0 };

            XYZ revised_iN1 = GetNodeEndPoint(ele.iN1);
            XYZ revised_iN2 = GetNodeEndPoint(ele.iN2);
            // The original ends start equal to the revised ones and are replaced below only where
            // a node number changed or the node is in DiffNodes. An end left untouched therefore
            // has a zero change.
            XYZ org_iN1 = revised_iN1;
            XYZ org_iN2 = revised_iN2;

            Gen.MGTElement orgEle = (Gen.MGTElement)(ImptDatabase.Elems.OrgDeepCopy[ele.iEL]);
            // Another node number: the original point becomes the old node's point as
            // GetNodeEndPoint gives it, which uses revised coordinates if that old node is in
            // DiffNodes too.
            if (ele.iN1 != orgEle.iN1)
            {
                // new node or edited node
                org_iN1 = GetNodeEndPoint(orgEle.iN1);
            }
            else // compare Node data... then change value if needed
            {
                foreach (Gen.MGTNode n in DiffNodes)
                {
                    if (ele.iN1 == n.iNo) // found changed node
                    {
                        // Same node number but a moved node: the original coordinates come from
                        // the deep copy of the original nodes.
                        Gen.MGTNode oN1 = (Gen.MGTNode)(ImptDatabase.Nodes.OrgDeepCopy[n.iNo]);
                        org_iN1 = new XYZ(oN1.cx, oN1.cy, oN1.cz);

                        break;
                    }
                }
            }
            if (ele.iN2 != orgEle.iN2)
            {
                // new node or edited node
                org_iN2 = GetNodeEndPoint(orgEle.iN2);
            }
            else // compare Node data... then change value if needed
            {
                foreach (Gen.MGTNode n in DiffNodes)
                {
                    if (ele.iN2 == n.iNo) // found changed node
                    {
                        Gen.MGTNode oN2 = (Gen.MGTNode)(ImptDatabase.Nodes.OrgDeepCopy[n.iNo]);
                        org_iN2 = new XYZ(oN2.cx, oN2.cy, oN2.cz);
                        break;
                    }
                }
            }

            // Elevation-only needs both ends to keep X and Y within PRECISION. For example, a
            // start going from (0,0,3.0) to (0,0,3.5) with an unmoved end gives newElevation {0.5,
            // 0} and true. If the start moved sideways, result stays false; if only the end moved
            // sideways, result is reset to false.
            if ((revised_iN1.X - org_iN1.X < PRECISION) && (revised_iN1.X - org_iN1.X > -PRECISION) &&
                (revised_iN1.Y - org_iN1.Y < PRECISION) && (revised_iN1.Y - org_iN1.Y > -PRECISION))
            {
                newElevation[0] = revised_iN1.Z - org_iN1.Z;
                if (newElevation[0] > PRECISION || newElevation[0] < -PRECISION)
                {
                    result = true;
                }
                if ((revised_iN2.X - org_iN2.X < PRECISION) && (revised_iN2.X - org_iN2.X > -PRECISION) &&
                    (revised_iN2.Y - org_iN2.Y < PRECISION) && (revised_iN2.Y - org_iN2.Y > -PRECISION))
                {
                    newElevation[1] = revised_iN2.Z - org_iN2.Z;
                    if (newElevation[1] > PRECISION || newElevation[1] < -PRECISION)
                    {
                        result = true;
                    }
                }
                else
                {
                    result = false;
                }
            }
     
            return result;
        }
        /// <summary>
        /// Brings one beam or brace in line with its revised element: end points first, then
        /// section, rotation and material. The instance may be replaced on the way, which is why it
        /// is passed by ref. Any exception is logged, counted in NumEditMemExcp and turned into
        /// false.
        /// </summary>
        private bool ModifyRevitBeamOrBrace(ref FamilyInstance ele_FamInst, Gen.MGTElement ele)
        {
            bool bSucceeded = true; // probably ok
            try
            {
                //nodes position
                bool bReExcuted = false;
                // Node changes are tested through node numbers and DiffNodes, not by measuring the
                // Revit geometry.
                if (nodesChangedOfElem(ele))
                {
                    double[] newElevation;
                    // A beam whose ends only moved vertically keeps its instance and gets new end
                    // elevations. Braces, and beams with sideways moves, are rebuilt.
                    if (ele_FamInst.StructuralType == Autodesk.Revit.DB.Structure.StructuralType.Beam &&
                        isElevationChangedOnly(ele, out newElevation))
                    {
                        setNewElevationParameter(ele_FamInst, ref newElevation);
                        Summary.NumEditMem.NumEditByEndPoints++;
                    }
                    else
                    {
                        // The revised end points are converted from model units to Revit units
                        // before placement.
                        XYZ endp1 = GetNodeEndPoint(ele.iN1);
                        XYZ endp2 = GetNodeEndPoint(ele.iN2);
                        double xx1 = endp1.X / MgtCompareBase.UnitFactor.LengthRatio;
                        double yy1 = endp1.Y / MgtCompareBase.UnitFactor.LengthRatio;
                        double zz1 = endp1.Z / MgtCompareBase.UnitFactor.LengthRatio;
                        endp1 = new XYZ(xx1, yy1, zz1);
                        double xx2 = endp2.X / MgtCompareBase.UnitFactor.LengthRatio;
                        yy1 = endp2.Y / MgtCompareBase.UnitFactor.LengthRatio;
                        zz1 = endp2.Z / MgtCompareBase.UnitFactor.LengthRatio;
                        endp2 = new XYZ(xx2, yy1, zz1);

                        FamilySymbol sym = ele_FamInst.Symbol;
                        Autodesk.Revit.DB.Structure.StructuralType structuralType = ele_FamInst.StructuralType;
                        XYZ trans = endp2 - endp1;
                        // A new instance of the same type and structural type is created at the
                        // new start, pointing toward the new end. Its curve is then set to the
                        // exact new line and the old instance deleted; ele_FamInst is pointed at
                        // the new one so the later steps act on it.
                        FamilyInstance NewElement =
                            ExCmdDALVITIX2Rvt.RvtDoc.Create.NewFamilyInstance(endp1, sym, trans, null,
                                                                              structuralType);

                        LocationCurve lc = NewElement.Location as LocationCurve;
                        if (lc != null)
                        {
                            Autodesk.Revit.DB.Line newLine = Autodesk.Revit.DB.Line.CreateBound(endp1, endp2);
                            lc.Curve = newLine;
                            Summary.NumEditMem.NumEditByEndPoints++;
                            ExCmdDALVITIX2Rvt.RvtDoc.Delete(ele_FamInst.Id);
                            ele_FamInst = NewElement;
                            // A rebuilt instance is marked so that the rotation step below
                            // re-applies the element's angle even when the angle itself is
                            // unchanged.
                            bReExcuted = true;
                        }
                    }
                }
                //section properties of the element changed???
                //
                if (sectionsChangedOfEle(ele))
                {
                    //Section Property is handled by UpdateSections() 
                    ElementId revitRefEleId = ElementId.InvalidElementId;
                    FamilySymbol ss = null;
                    revitRefEleId = IDMAP.GetRevitID(ele.iPRO, "section");
                    // The revised framing type for the section comes first; without one, the
                    // collected type for the section's mapped Revit id is used.
                    if (revitRefEleId.Value > 1 || RvtRevisedBeamSections[ele.iPRO] != null)
                    {
                        ss = (RvtRevisedBeamSections[ele.iPRO] ?? RvtBeamSections[revitRefEleId]) as FamilySymbol;
                        if (ss != null)
                        {
                            ele_FamInst.Symbol = ss;
                            Summary.NumEditMem.NumEditBySectionID++;
                        }
                        else
                        {
                            ele_FamInst.Symbol = GetNewFrameSection(ele.iPRO);
                            if (ele_FamInst.Symbol != null)
                            {
                                Summary.NumEditMem.NumEditBySectionID++;
                            }
                            if (DefaultBeamSection != null)
                            {
                                ele_FamInst.Symbol = DefaultBeamSection;
                                Summary.NumEditMem.NumEditByDefaultSection++;
                            }
                            else
                            {
                                string outTmp = RevitMgtText.WrongTypeSection + ": " + ele.iEL.ToString() + ";";
                                outTmp += RevitMgtText.CheckLogFile;
                                throw new Exception(outTmp);
                            }
                        }
                    }
                    else // can not find section ID
                    {
                        // Without a mapped section, a new type is made for rectangular user
                        // sections. Failing that, the default framing type is used, and if there
                        // is none an exception ends the edit.
                        ele_FamInst.Symbol = GetNewFrameSection(ele.iPRO);
                        if (ele_FamInst.Symbol != null)
                        {
                            Summary.NumEditMem.NumEditBySectionID++;
                        }
                        else
                        {
                            //assign a DefaultSection here.
                            ele_FamInst.Symbol = DefaultBeamSection;
                            Summary.NumEditMem.NumEditByDefaultSection++;
                        }
                        if (ele_FamInst.Symbol == null)
                        {
                            string outTmp = RevitMgtText.WrongTypeSection + ": " + ele.iEL.ToString() + ";";
                            outTmp += RevitMgtText.CheckLogFile;
                            throw new Exception(outTmp);
                        }
                    }
                }

                // Angle Data
                if (bReExcuted || angleChangedOfEle(ele))
                {
                    // Only a parameter named exactly 'Cross-Section Rotation' is written; an
                    // instance without it keeps its rotation.
                    foreach (object par in ele_FamInst.Parameters)
                    {
                        Parameter p = par as Parameter;
                        if (p != null && p.Definition.Name == "Cross-Section Rotation")
                        {
                            // The angle is taken in degrees and written in radians; for example,
                            // 90 gives about 1.571.
                            double ang = ele.angle * Math.PI / 180.0;
                            p.Set(ang);

                            // Changes of Rotation only make NumEditByRotationAngle increased.
                            if (bReExcuted == false)
                                Summary.NumEditMem.NumEditByRotationAngle++;
                        }
                    }
                }

                //Material
                if (MaterialChangedOfEle(ele))
                {
                    SetRevisedMaterial(ref ele_FamInst, ele.iMAT);
                }

            }
            catch (Exception ex)
            {

                string outTmp = ex.ToString();
                Console.WriteLine(outTmp);
                Trace.WriteLine(String.Format("{0:G} {1}", DateTime.Now.ToString(),
                                                    outTmp));
                Summary.NumEditMemExcp++;
                return false;
            }

            return bSucceeded;
        }
        /// <summary>
        /// Brings one column in line with its revised element: position, section, rotation and
        /// material, in that order. A moved column is rebuilt between levels, so the instance is
        /// passed by ref. Exceptions are logged, counted and returned as false.
        /// </summary>
        private bool ModifyRevitColumn(ref FamilyInstance ele_FamInst, Gen.MGTElement ele)
        {
            bool bSucceeded = true; // probably ok
            try
            {
                //nodes position
                if (nodesChangedOfElem(ele))
                {
                    Level level1 = null;
                    Level level2 = null;
                    XYZ endp1 = GetNodeEndPoint(ele.iN1);
                    XYZ endp2 = GetNodeEndPoint(ele.iN2);
                    double xx1 = endp1.X / MgtCompareBase.UnitFactor.LengthRatio;
                    double yy1 = endp1.Y / MgtCompareBase.UnitFactor.LengthRatio;
                    double zz1 = endp1.Z / MgtCompareBase.UnitFactor.LengthRatio;
                    endp1 = new XYZ(xx1, yy1, zz1);
                    double xx2 = endp2.X / MgtCompareBase.UnitFactor.LengthRatio;
                    yy1 = endp2.Y / MgtCompareBase.UnitFactor.LengthRatio;
                    zz1 = endp2.Z / MgtCompareBase.UnitFactor.LengthRatio;
                    endp2 = new XYZ(xx2, yy1, zz1);

                    // A moved column must stay vertical. Otherwise an exception is thrown, caught
                    // below and counted in NumEditMemExcp, and the column is left as it was.
                    if (IsColumn(ref endp1, ref endp2))
                    {
                        XYZ startpoint = endp1;
                        // The base and top levels are found or created at the rounded end
                        // elevations, and startpoint becomes the lower end.
                        GetBaseTopLevelsByNodes(ref endp1, ref endp2, ref level1, ref level2, ref startpoint);

                        FamilySymbol sym = ele_FamInst.Symbol;
                        Autodesk.Revit.DB.Structure.StructuralType structuralType = Autodesk.Revit.DB.Structure.StructuralType.Column;
                        // The replacement is placed at the lower end on the top level with the old
                        // type, and only then is the old column deleted.
                        FamilyInstance NewElement =
                            ExCmdDALVITIX2Rvt.RvtDoc.Create.NewFamilyInstance(startpoint, sym, level2,
                                                                              structuralType);
                        ExCmdDALVITIX2Rvt.RvtDoc.Delete(ele_FamInst.Id);

                        ele_FamInst = NewElement;
                        if (ele_FamInst != null)
                        {
                            // The base and top level parameters are set explicitly and both
                            // offsets zeroed, so the column's extent is fixed by the two levels
                            // alone.
                            Parameter baseLevelParam = ele_FamInst.get_Parameter(BuiltInParameter.FAMILY_BASE_LEVEL_PARAM);
                            Parameter topLevelParam = ele_FamInst.get_Parameter(BuiltInParameter.FAMILY_TOP_LEVEL_PARAM);
                            Parameter baseOffsetParam = ele_FamInst.get_Parameter(BuiltInParameter.FAMILY_BASE_LEVEL_OFFSET_PARAM);
                            Parameter topOffsetParam = ele_FamInst.get_Parameter(BuiltInParameter.FAMILY_TOP_LEVEL_OFFSET_PARAM);

                            if (baseLevelParam != null)
                            {
                                ElementId idLevelBase = level1.Id;
                                baseLevelParam.Set(idLevelBase);
                            }
                            if (topLevelParam != null)
                            {
                                ElementId idLevelTop = level2.Id;
                                topLevelParam.Set(idLevelTop);
                            }
                            // Revit Sets -1000, but can be regarded as Invalid data in NORBEVIAInterOpNet...
                            if (baseOffsetParam != null)
                            {
                                baseOffsetParam.Set(0.0);
                            }
                            if (topOffsetParam != null)
                            {
                                topOffsetParam.Set(0.0);
                            }

                            Summary.NumEditMem.NumEditByEndPoints++;
                        }
                    }
                    else
                    {
                        string outTmp = RevitMgtText.UpdateColumnNotVertical + ": " + ele.iEL.ToString() + ";";
                        outTmp += RevitMgtText.CheckLogFile;
                        throw new Exception(outTmp);
                    }
                }
                //section properties of the element changed???
                //
                if (sectionsChangedOfEle(ele))
                {
                    //Section Property is handled by UpdateSections() 

                    FamilySymbol ss = ele_FamInst.Symbol;
                    ElementId revitRefEleId = ElementId.InvalidElementId;
                    // Same choice order as for beams: the revised column type for the section,
                    // then the collected type for the mapped Revit id.
                    if (IDMAP.GetRevitID(ele.iPRO, "section") != ElementId.InvalidElementId || RvtRevisedColumnSections[ele.iPRO] != null)
                    {
                        revitRefEleId = IDMAP.GetRevitID(ele.iPRO, "section");
                        ss = (RvtRevisedColumnSections[ele.iPRO] ?? RvtColumnSections[revitRefEleId]) as FamilySymbol;
                        if (ss != null)
                        {
                            ele_FamInst.Symbol = ss;
                            Summary.NumEditMem.NumEditBySectionID++;
                        }
                        else
                        {
                            ele_FamInst.Symbol = GetNewColumnSection(ele.iPRO);
                            if (ele_FamInst.Symbol != null)
                            {
                                Summary.NumEditMem.NumEditBySectionID++;
                            }
                            if (DefaultColumnSection != null)
                            {
                                ele_FamInst.Symbol = DefaultColumnSection;
                                Summary.NumEditMem.NumEditByDefaultSection++;
                            }
                            else
                            {
                                string outTmp = RevitMgtText.WrongTypeSection + ": " + ele.iEL.ToString() + ";";
                                outTmp += RevitMgtText.CheckLogFile;
                                throw new Exception(outTmp);
                            }
                        }
                    }
                    else // can not find section ID
                    {
                        ele_FamInst.Symbol = GetNewColumnSection(ele.iPRO);
                        if (ele_FamInst.Symbol != null)
                        {
                            Summary.NumEditMem.NumEditBySectionID++;
                        }
                        else
                        {
                            //assign a DefaultSection here.
                            //
                            ele_FamInst.Symbol = DefaultColumnSection;
                            Summary.NumEditMem.NumEditByDefaultSection++;
                        }
                        if (ele_FamInst.Symbol == null)
                        {
                            string outTmp = RevitMgtText.WrongTypeSection + ": " + ele.iEL.ToString() + ";";
                            outTmp += RevitMgtText.CheckLogFile;
                            throw new Exception(outTmp);
                        }
                    }
                }

                // Angle Data
                //
                if (angleChangedOfEle(ele))
                {
                    // Rotation applies only to point-located columns. The axis is a vertical line
                    // of length 1 through the placement point.
                    LocationPoint lp = ele_FamInst.Location as LocationPoint;
                    if (lp != null)
                    {
                        XYZ BP = lp.Point;
                        XYZ SP = new XYZ(lp.Point.X, lp.Point.Y, lp.Point.Z + 1);
                        Line axis = Line.CreateBound(BP, SP);

                        // Rotation is relative, so the current rotation is subtracted. For
                        // example, with ele.angle 120 and a current rotation of 0.2, the turn is
                        // 30 degrees in radians (0.524) minus 0.2, about 0.324.
                        double angle = (ele.angle - 90) * Math.PI / 180.0 - lp.Rotation; // PlaceColumn turns a new column by angle - 90
                        ElementTransformUtils.RotateElement(ExCmdDALVITIX2Rvt.RvtDoc, ele_FamInst.Id, axis, angle);
                        Summary.NumEditMem.NumEditByRotationAngle++;
                    }
                }

                //Material
                if (MaterialChangedOfEle(ele))
                {
                    SetRevisedMaterial(ref ele_FamInst, ele.iMAT);
                }

            }
            catch (Exception ex)
            {
                string outTmp = ex.ToString();
                Console.WriteLine(outTmp);

                Trace.WriteLine(String.Format("{0:G} {1}", DateTime.Now.ToString(),
                                                    outTmp));
                Summary.NumEditMemExcp++;
                return false;
            }

            return bSucceeded;
        }
        /// <summary>
        /// Picks the material for analysis material iMat: first the one UpdateMaterials recorded,
        /// otherwise the first 'material' entry for iMat in the id map whose Revit element is a
        /// Material. An iMat missing from the revised materials throws, and callers catch it as a
        /// failed edit or placement.
        /// </summary>
        private void SetRevisedMaterial(ref FamilyInstance fi, int iMat)
        {
            if (!ImptDatabase.RevisedMaterials.ContainsKey(iMat))
            {
                throw new Exception("Can not find iMatKey in revised Material Map");
            }

            Material first_rMat = RvtRevisedMaterials[iMat] as Material;
            // The id map is walked in hashtable order, and the first usable entry wins.
            foreach (DictionaryEntry deID in ImptDatabase.IDs.Mapping)
            {
                IDMAP id = deID.Value as IDMAP;
                if (first_rMat == null && id.type == "material" && id.gen == iMat)
                {
                    ElementId rmatEleId = new ElementId(id.revit.Value);
                    Material rMat = ExCmdDALVITIX2Rvt.RvtDoc.GetElement(rmatEleId) as Material;
                    if (rMat != null)
                    {
                        first_rMat = rMat;
                        break;
                    }
                }
            }

            // Reference Material Int the first position of IDs.Mapping Dictionary
            if (first_rMat != null)
            {
                // Only the first material-reference parameter of the instance is set. With no such
                // parameter, or no material found, the instance is left unchanged.
                foreach (Parameter p in fi.Parameters)
                {
                    if (p.Definition.GetDataType() == SpecTypeId.Reference.Material)
                    {
                        ElementId idMat = first_rMat.Id;
                        p.Set(idMat);
                        return;
                    }
                }
            }
        }
        /// <summary>
        /// Walls get the first document material whose class converts to the same analysis material
        /// type, not the mapped material itself, so the collector's order decides which one is
        /// used.
        /// </summary>
        private void SetRevisedMaterial(ref Wall wall, int iMat)
        {
            if (!ImptDatabase.RevisedMaterials.ContainsKey(iMat))
            {
                throw new Exception("Can not find iMatKey in revised Material Map");
            }
            Gen.MaterialType genMatlType = ImptDatabase.RevisedMaterials[iMat].type;

            Material rMat = null;
            FilteredElementCollector collector = new FilteredElementCollector(ExCmdDALVITIX2Rvt.RvtDoc);
            IList<Element> matElements = collector.OfClass(typeof(Autodesk.Revit.DB.Material)).ToElements();
            foreach (Element e in matElements)
            {
                Material m = e as Material;

                // Materials whose class does not convert to the analysis type are passed over. If
                // none matches, the wall is left unchanged.
                if (m != null &&
                    genMatlType == Utils.ConvertMaterialType(m.MaterialClass))
                {
                    rMat = m;
                    break;
                }
            }
            if (rMat != null)
            {
                foreach(Parameter param in wall.Parameters)
                {
                    if (param.Definition.GetDataType() == SpecTypeId.Reference.Material)
                    {
                        ElementId idMat = rMat.Id;
                        param.Set(idMat);
                        return;
                    }
                }
            }
        }
        /// <summary>
        /// Same rule as for walls: the first document material of a matching class goes into the
        /// floor's first material-reference parameter.
        /// </summary>
        private void SetRevisedMaterial(ref Floor fl, int iMat)
        {
            if (!ImptDatabase.RevisedMaterials.ContainsKey(iMat))
            {
                throw new Exception("Can not find iMatKey in revised Material Map");
            }
            Gen.MaterialType genMatlType = ImptDatabase.RevisedMaterials[iMat].type;

            Material rMat = null;
            FilteredElementCollector collector = new FilteredElementCollector(ExCmdDALVITIX2Rvt.RvtDoc);
            IList<Element> matElements = collector.OfClass(typeof(Autodesk.Revit.DB.Material)).ToElements();
            foreach (Element e in matElements)
            {
                Material m = e as Material;

                if (m != null &&
                    genMatlType == Utils.ConvertMaterialType(m.MaterialClass))
                {
                    rMat = m;
                    break;
                }
            }
            if (rMat != null)
            {
                foreach (Parameter param in fl.Parameters)
                {
                    if (param.Definition.GetDataType() == SpecTypeId.Reference.Material)
                    {
                        ElementId idMat = rMat.Id;
                        param.Set(idMat);
                        return;
                    }
                }
            }
        }
        /// <summary>
        /// Entry point for editing one element. It maps the element to a Revit element, skips it if
        /// already processed in this run, and dispatches by Revit class and structural type. Only a
        /// call that reaches the end adds the id to ElementsProcessed; the sub-methods' own results
        /// are not checked, so an element whose sub-method returned false still counts as
        /// processed.
        /// </summary>
        private bool ModifyRevitModelElement(Gen.MGTElement ele)
        {
            bool bSucceeded = true;
            string outputStr;
            string inputStr = RevitMgtText.StartModifyElement + RevitMgtText.OneSpace + ele.iEL.ToString();

            Trace.WriteLine(String.Format("{0:G} {1}", DateTime.Now.ToString(),
                                                inputStr));
            ElementId modifiedEleId = IDMAP.GetRevitID(ele.iEL, "element");

            // The Revit id value is narrowed to int for the processed set.
            if (ElementsProcessed.Contains((int)modifiedEleId.Value))
                return true;
      
            try
            {
                Autodesk.Revit.DB.Element element = ExCmdDALVITIX2Rvt.RvtDoc.GetElement(modifiedEleId);
                // important!!!! -----------------------------------------------------------------------
                // corresponding structural entity type may be not only "FamilyInstance"
                // but also "Wall" or "Floor"
                // So manage separately...
                if (element != null)
                {
                    // Family instances are split by structural type. A family instance of any
                    // other structural type passes through unchanged but is still marked
                    // processed.
                    FamilyInstance fi = element as FamilyInstance;
                    if(fi != null)
                    {
                        if ((Autodesk.Revit.DB.Structure.StructuralType.Beam == fi.StructuralType) ||
                       (Autodesk.Revit.DB.Structure.StructuralType.Brace == fi.StructuralType))
                        {
                            ModifyRevitBeamOrBrace(ref fi, ele);
                        }
                        else if (Autodesk.Revit.DB.Structure.StructuralType.Column == fi.StructuralType)
                        {
                            ModifyRevitColumn(ref fi, ele);
                        }
                    }
                    else
                    {
                        // Walls and floors are handled separately because their Revit classes are
                        // not family instances.
                        Wall wall= element as Wall;
                        if(wall != null)
                        {
                            ModifyRevitWall(ref wall, ele);
                        }
                        else
                        {
                            Floor fl = element as Floor;
                            if(fl != null)
                            {
                                ModifyRevitFloor(ref fl, ele);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                outputStr = ex.ToString();
                Console.WriteLine(outputStr);
                Trace.WriteLine(String.Format("{0:G} {1}", DateTime.Now.ToString(),
                                                    outputStr));
                return false;
            }
            outputStr = RevitMgtText.FinishModifyElement + ele.iEL.ToString();
            Trace.WriteLine(String.Format("{0:G} {1}", DateTime.Now.ToString(),
                                                outputStr));
            ElementsProcessed.Add((int)modifiedEleId.Value);
            return bSucceeded;
        }

        // modified simillar to ModifyRevitColumn()
        private bool ModifyRevitWall(ref Wall ele_wall, Gen.MGTElement ele)
        {
            bool bSucceeded = true; // probably ok
            try
            {
                //nodes position
                //
                if (nodesChangedOfElem(ele))
                {
                    // No Actions ---> only USED InsertPoints
                }

                // Thickness Data
                //
                if (ThicknessChangedOfEle(ele))
                {
                    // A changed thickness assigns the wall type of that thickness, found or made
                    // by GetWallType. Node moves are not applied to walls.
                    WallType wtp = GetWallType(ele.iPRO);
                    ele_wall.WallType = wtp;
                    Summary.NumEditMem.NumEditByThicknessID++;
                }

                //Material
                if (MaterialChangedOfEle(ele))
                {
                    SetRevisedMaterial(ref ele_wall, ele.iMAT);
                }
            }
            catch (Exception ex)
            {
                string outTmp = ex.ToString();
                Console.WriteLine(outTmp);

                Trace.WriteLine(String.Format("{0:G} {1}", DateTime.Now.ToString(),
                                                    outTmp));
                Summary.NumEditMemExcp++;
                return false;
            }

            return bSucceeded;
        }
        // modified similar to ModifyRevitColumn()
        private bool ModifyRevitFloor(ref Floor ele_floor, Gen.MGTElement ele)
        {
            bool bSucceeded = true; // probably ok
            try
            {
                //nodes position
                if (nodesChangedOfElem(ele))
                {
                    // No Actions ----> only WALLs USED InsertPoints
                }

                // Thickness Data
                if (ThicknessChangedOfEle(ele))
                {
                    // A zero thickness gives no floor type, and the edit ends with false without
                    // being counted as an exception.
                    FloorType ftp = GetFloorType(ele.iPRO);
                    if (ftp == null)
                        return false;

                    ele_floor.FloorType = ftp;
                    Summary.NumEditMem.NumEditByThicknessID++;
                }

                //Material
                if (MaterialChangedOfEle(ele))
                {
                    SetRevisedMaterial(ref ele_floor, ele.iMAT);
                }
            }
            catch (Exception ex)
            {
                string outTmp = ex.ToString();
                Console.WriteLine(outTmp);

                Trace.WriteLine(String.Format("{0:G} {1}", DateTime.Now.ToString(),
                                                    outTmp));
                Summary.NumEditMemExcp++;
                return false;
            }

            return bSucceeded;
        }
        /// <summary>
        /// Returns the first floor type reachable through an 's-thickness' id mapping, in the
        /// hashtable's enumeration order. GetFloorType uses it as the template for duplication.
        /// </summary>
        private FloorType getDefaultFloorType()
        {
            foreach (DictionaryEntry deID in ImptDatabase.IDs.Mapping)
            {
                IDMAP id = deID.Value as IDMAP;
                if (id.type == "s-thickness")
                {
                    ElementId revitEleId = new ElementId(id.revit.Value);
                    FloorType revitFloorType = ExCmdDALVITIX2Rvt.RvtDoc.GetElement(revitEleId) as FloorType;
                    if (revitFloorType != null)
                    {
                        return revitFloorType;
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Exact, case-sensitive name match over all floor types; null when none matches.
        /// </summary>
        private FloorType getFloorTypeByName(string myName)
        {
            FilteredElementCollector collector = new FilteredElementCollector(ExCmdDALVITIX2Rvt.RvtDoc);
            IList<Element> revitFloorTypes =
                         collector.OfClass(typeof(FloorType)).ToElements();
            foreach (FloorType floorType in revitFloorTypes)
            {
                if (floorType.Name == myName)
                {
                    return floorType;
                }
            }
            return null;
        }
        /// <summary>
        /// Finds or makes the floor type for a property's revised thickness. Three ways are tried:
        /// edit the type already mapped to the property, reuse a type named after the thickness, or
        /// duplicate a template under that name. Any thickness edit lands on the type, so every
        /// floor of that type changes with it.
        /// </summary>
        private FloorType GetFloorType(int iPROP)
        {
            Gen.Thickness thickness = ImptDatabase.RevisedThicknesses[iPROP];

            // A zero thickness is ignored, and the caller treats null as 'no change'.
            if (thickness.dTHIK_IN == 0) // to ignore 
            {
                return null;
            }

            double tInFeet = thickness.dTHIK_IN / MgtCompareBase.UnitFactor.LengthRatio;
            // The type name comes from the raw model thickness; for example, 200 gives 'FLOORTYPE
            // 200', while tInFeet is that thickness in Revit units.
            string typeName = String.Format("FLOORTYPE {0}", thickness.dTHIK_IN);
            FloorType newFloorType = null;

            ICollection<Autodesk.Revit.DB.Element> revitFloorTypes;
            // A thickness that existed before edits the mapped type in place when its 'Default
            // Thickness' differs from the target. The first layer with a positive width takes the
            // whole new width.
            if (ImptDatabase.OriginalThicknesses.ContainsKey(iPROP))
            {
                ElementId revitEleId = IDMAP.GetRevitID(iPROP, "s-thickness");
                if (revitEleId.Value > 1)
                {
                    newFloorType = ExCmdDALVITIX2Rvt.RvtDoc.GetElement(revitEleId) as FloorType;

                    double oldFTvalue = 0;
                    foreach (Parameter p in newFloorType.Parameters)
                    {
                        if (p.Definition.Name == "Default Thickness")
                            oldFTvalue = p.AsDouble();
                    }

                    // The comparison is exact on doubles, so any difference, however small,
                    // rewrites the layer.
                    if (oldFTvalue == tInFeet)
                    {
                        return newFloorType;
                    }
                    else
                    {
                        // update FloorType width value
                        CompoundStructure cs = newFloorType.GetCompoundStructure();
                        if (cs != null && cs.LayerCount > 0)
                        {
                            IList<CompoundStructureLayer> layers = cs.GetLayers();
                            for (int i = 0; i < cs.LayerCount; i++)
                            {
                                if (layers[i].Width > 0)
                                {
                                    cs.SetLayerWidth(i, tInFeet);
                                    break;
                                }
                            }
                            newFloorType.SetCompoundStructure(cs);
                            Summary.NumEditThickness += 1;
                        }
                        return newFloorType;
                    }
                }
            }
            else // thickness does not Exist --> if Original exist,  nothing should be done
            {
                // read template revit floortype
                newFloorType = getDefaultFloorType();
            }


            // Reached for new thicknesses, and for existing ones whose mapped id is 1 or below.
            FilteredElementCollector collector = new FilteredElementCollector(ExCmdDALVITIX2Rvt.RvtDoc);
            revitFloorTypes = collector.OfClass(typeof(FloorType)).ToElements(); //using Revit.API...

            // Without a template, a type already named for this thickness is returned; otherwise
            // the result stays null.
            if (newFloorType == null)
            {
                foreach (FloorType floorType in revitFloorTypes)
                {
                    if (floorType.Name == typeName) // default Floor Type for addition....
                    {
                        newFloorType = floorType;
                        return newFloorType;
                    }
                }
            }
            // With a template, an existing type of the target name is reused. Otherwise the
            // template is duplicated under that name and its first positive layer set to the
            // thickness; for example, 200 becomes 200 / LengthRatio.
            if (newFloorType != null)
            {
                // check floorType Name existence before duplication....
                FloorType existing = getFloorTypeByName(typeName);
                if (existing == null)
                {
                    newFloorType = newFloorType.Duplicate(typeName) as FloorType;
                    CompoundStructure cs = newFloorType.GetCompoundStructure();
                    if (cs != null && cs.LayerCount > 0)
                    {
                        IList<CompoundStructureLayer> layers = cs.GetLayers();
                        for (int i = 0; i < cs.LayerCount; i++)
                        {
                            if (layers[i].Width > 0)
                            {
                                cs.SetLayerWidth(i, tInFeet);
                                break;
                            }
                        }
                        newFloorType.SetCompoundStructure(cs);
                        Summary.NumEditThickness += 1;
                    }
                }
                else
                    newFloorType = existing;
            }
            return newFloorType;
        }
        /// <summary>
        /// Returns the first wall type reachable through a 'w-thickness' id mapping, in hashtable
        /// order, as the template for new wall types.
        /// </summary>
        private WallType getDefaultWallType()
        {
            foreach (DictionaryEntry deID in ImptDatabase.IDs.Mapping)
            {
                IDMAP id = deID.Value as IDMAP;
                if (id.type == "w-thickness")
                {
                    ElementId revitEleId = new ElementId(id.revit.Value);
                    WallType revitWallType = ExCmdDALVITIX2Rvt.RvtDoc.GetElement(revitEleId) as WallType;
                    if (revitWallType != null)
                    {
                        return revitWallType;
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Exact name match over all wall types; null when none matches.
        /// </summary>
        private WallType getWalltypeByName(string myName)
        {
            FilteredElementCollector collector = new FilteredElementCollector(ExCmdDALVITIX2Rvt.RvtDoc);
            IList<Element> revitWallTypes =
                         collector.OfClass(typeof(WallType)).ToElements();
            foreach (Element e in revitWallTypes)
            {
                if (e.Name == myName)
                {
                    return e as WallType;
                }
            }
            return null;
        }
        /// <summary>
        /// Finds or makes the wall type for a property's revised thickness, following the same
        /// steps as GetFloorType. When there is neither a template nor a named match, it also
        /// reuses the first basic wall type with a positive width.
        /// </summary>
        private WallType GetWallType(int iPROP)
        {
            Gen.Thickness thickness = ImptDatabase.RevisedThicknesses[iPROP];
            double tInFeet = thickness.dTHIK_IN / MgtCompareBase.UnitFactor.LengthRatio;
            string typeName = String.Format("WALLTYPE {0}", thickness.dTHIK_IN);
            WallType newWallType = null;

            ICollection<Autodesk.Revit.DB.Element> revitWallTypes;
            // A thickness that existed before edits its mapped type in place, changing every wall
            // of that type.
            if (ImptDatabase.OriginalThicknesses.ContainsKey(iPROP))
            {
                ElementId revitEleId = IDMAP.GetRevitID(iPROP, "w-thickness");
                if (revitEleId.Value > 1)
                {
                    newWallType = ExCmdDALVITIX2Rvt.RvtDoc.GetElement(revitEleId) as WallType;
                    // The type's overall width is compared exactly with the target, so any
                    // difference rewrites the first positive layer.
                    if (newWallType.Width == tInFeet)
                    {
                        return newWallType;
                    }
                    else
                    {
                        // update WallType width value
                        CompoundStructure cs = newWallType.GetCompoundStructure();
                        if (cs != null && cs.LayerCount > 0)
                        {
                            IList<CompoundStructureLayer> layers = cs.GetLayers();
                            for (int i = 0; i < cs.LayerCount; i++)
                            {
                                if (layers[i].Width > 0)
                                {
                                    cs.SetLayerWidth(i, tInFeet);
                                    break;
                                }
                            }
                            newWallType.SetCompoundStructure(cs);
                            Summary.NumEditThickness += 1;
                        }
                        return newWallType;
                    }
                }
            }
            else // thickness does not Exist
            {
                // read template revit walltype
                newWallType = getDefaultWallType();
            }



            FilteredElementCollector collector = new FilteredElementCollector(ExCmdDALVITIX2Rvt.RvtDoc);
            revitWallTypes = collector.OfClass(typeof(WallType)).ToElements(); //using Revit.API...

            // Without a template, a type already named for this thickness is returned at once.
            if (newWallType == null)
            {
                foreach (WallType wallType in revitWallTypes)
                {
                    if (wallType.Name == typeName) // default Wall Type for addition....
                    {
                        newWallType = wallType;
                        return newWallType;
                    }
                }
            }
            // The last fallback takes the first basic wall type with positive width as the
            // template, so a wall type can be produced as long as one such type exists.
            if (newWallType == null) // search with Resuable
            {
                foreach (WallType wallType in revitWallTypes)
                {
                    if (wallType.Kind == WallKind.Basic && wallType.Width > 0)// Resuable
                    {
                        newWallType = wallType;
                        break;
                    }
                }
            }
            // An existing type with the target name is reused; otherwise the template is
            // duplicated under that name and given the new width.
            if (newWallType != null) // duplicate included
            {
                // check wallType Name before duplication....
                WallType existing = getWalltypeByName(typeName);
                if (existing == null)
                {
                    newWallType = newWallType.Duplicate(typeName) as WallType;
                    CompoundStructure cs = newWallType.GetCompoundStructure();
                    if (cs != null && cs.LayerCount > 0)
                    {
                        IList<CompoundStructureLayer> layers = cs.GetLayers();
                        for (int i = 0; i < cs.LayerCount; i++)
                        {
                            if (layers[i].Width > 0)
                            {
                                cs.SetLayerWidth(i, tInFeet);
                                break;
                            }
                        }
                        newWallType.SetCompoundStructure(cs);
                        Summary.NumEditThickness += 1;
                    }

                }
                else
                    newWallType = existing;
            }
            return newWallType;
        }
        /// <summary>
        /// An element counts as moved if any of its node numbers differs from the original, or if
        /// any of its nodes is in DiffNodes. Frames check two nodes, walls and plates four, and all
        /// other types never count as moved.
        /// </summary>
        private bool nodesChangedOfElem(Gen.MGTElement ele)
        {
            bool bChanged = false;
            // check node id changed... if so, regard it as a new member...???
            Gen.MGTElement orgEle = (Gen.MGTElement)(ImptDatabase.Elems.OrgDeepCopy[ele.iEL]);
            // The original element is read from the deep copy by element number, so this test
            // needs the element to exist in the original model.
            if (ele.type == Gen.ElementType.COLUMN
                || ele.type == Gen.ElementType.BRACE
                || ele.type == Gen.ElementType.BEAM)
            {
                if (ele.iN1 != orgEle.iN1 || ele.iN2 != orgEle.iN2)
                {
                    return true;
                }
                else // compare Node data... then change value if needed
                {
                    foreach (Gen.MGTNode n in DiffNodes)
                    {
                        if (ele.iN1 == n.iNo || ele.iN2 == n.iNo)
                        {
                            return true;
                        }
                    }
                }
            }
            else if (ele.type == Gen.ElementType.WALL
                     || ele.type == Gen.ElementType.PLATE)
            {
                if (ele.iN1 != orgEle.iN1 || ele.iN2 != orgEle.iN2
                    || ele.iN3 != orgEle.iN3 || ele.iN4 != orgEle.iN4)
                {
                    return true;
                }
                else // compare Node data... then change value if needed
                {
                    foreach (Gen.MGTNode n in DiffNodes)
                    {
                        if (ele.iN1 == n.iNo || ele.iN2 == n.iNo ||
                            ele.iN3 == n.iNo || ele.iN4 == n.iNo)
                        {
                            return true;
                        }
                    }
                }
            }
            return bChanged;
        }
        private bool sectionsChangedOfEle(Gen.MGTElement ele)
        {
            bool bChanged = false;
            return bChanged;
        }
        /// <summary>
        /// Changed when the property number differs, when the number has only a revised thickness
        /// entry, or when the revised entry compares unequal to the original. The later lookups
        /// index both dictionaries directly, so a number missing from the revised thicknesses
        /// throws KeyNotFoundException.
        /// </summary>
        private bool ThicknessChangedOfEle(Gen.MGTElement ele)
        {
            bool bChanged = false;
            Gen.MGTElement orgEle = (Gen.MGTElement)(ImptDatabase.Elems.OrgDeepCopy[ele.iEL]);
            if (ele.iPRO != orgEle.iPRO)
            {
                return true;
            }
            else // check orignal thicknesss data....
            {
                // Just thickness id changed
                if (ImptDatabase.OriginalThicknesses.ContainsKey(ele.iPRO) == false &&
                    ImptDatabase.RevisedThicknesses.ContainsKey(ele.iPRO) == true)
                {    // structure changed completely = member edited....
                    return true;
                }
                else // revised data...?
                {
                    Gen.Thickness revised = ImptDatabase.RevisedThicknesses[ele.iPRO];
                    Gen.Thickness original = ImptDatabase.OriginalThicknesses[ele.iPRO];

                    if (revised.CompareTo(original) != 0)
                    {
                        return true;
                    }
                }
            }
            return bChanged;
        }
        private bool MaterialChangedOfEle(Gen.MGTElement ele)
        {
            bool bChanged = false;
            return bChanged;
        }
        /// <summary>
        /// Compares the revised angle with the original one, in degrees, against PRECISION. For
        /// example, 0 to 0.05 is unchanged and 0 to 0.2 is changed.
        /// </summary>
        private bool angleChangedOfEle(Gen.MGTElement ele)
        {
            bool bChanged = false;
            Gen.MGTElement orgEle = (Gen.MGTElement)(ImptDatabase.Elems.OrgDeepCopy[ele.iEL]);
            // check angle and modify...
            if (ele.angle - orgEle.angle > PRECISION ||
                ele.angle - orgEle.angle < -PRECISION)
            {
                return true;
            }
            return bChanged;
        }

        /// <summary>
        /// Returns node coordinates in model units: the revised ones when the node is in DiffNodes,
        /// otherwise those of the original copy. Callers divide by LengthRatio to get Revit units.
        /// </summary>
        private XYZ GetNodeEndPoint(int id)
        {
            // first, cheking changed nodes
            if (DiffNodes.Count != 0)
            {
                foreach (Gen.MGTNode node in DiffNodes)
                {
                    if (id == node.iNo)
                    {
                        return new XYZ(node.cx, node.cy, node.cz);
                    }
                }
            }

            Gen.MGTNode n = (Gen.MGTNode)(ImptDatabase.Nodes.OrgDeepCopy[id]);
            return new XYZ(n.cx, n.cy, n.cz);
        }
        /// <summary>
        /// Edits the members that touch moved nodes without being changed elements themselves.
        /// Nothing happens when no node changed. An exception stops the loop, is logged and yields
        /// false.
        /// </summary>
        private bool UpdateNodes() // modified....
        {
            bool bSucceeded = true;
            if (DiffNodes.Count == 0)
                return bSucceeded;

            Hashtable allRelatedElement = new Hashtable();
            try
            {
                // Collects, by element number, the original elements attached to a moved node by
                // either end.
                GetRelatedElementListByDiffNodes(ref allRelatedElement);
                
                foreach (DictionaryEntry de in allRelatedElement)
                {
                    Gen.MGTElement e = de.Value as Gen.MGTElement;
                    // Each collected element is widened to the span of its member before editing,
                    // so a member made of several elements is edited as one Revit member.
                    ModifyRevitModelElement(MemberSpan(e));
                }
                // The progress bar advances once for the whole batch of node-related edits.
                ExCmdDALVITIX2Rvt.ProgressForm.performStep();
                ExCmdDALVITIX2Rvt.ProgressForm.Update();
            }
            catch (Exception ex)
            {
                string outputStr = ex.ToString();
                Console.WriteLine(outputStr);

                Trace.WriteLine(String.Format("{0:G} {1}", DateTime.Now.ToString(),
                                                    outputStr));
                bSucceeded = false;
            }
            return bSucceeded;
        }
        /// <summary>
        /// Collects the elements connected to changed nodes
        /// that are not already in the list of changed elements.
        /// </summary>
        /// <param name="allRelatedElement"></param>
        /// <returns></returns>
        private bool GetRelatedElementListByDiffNodes(ref Hashtable allRelatedElement)
        {
            Hashtable oldElements = ImptDatabase.Elems.OrgDeepCopy;
            foreach (Gen.MGTNode n in DiffNodes)
            {
                foreach (DictionaryEntry de in oldElements)
                {
                    Gen.MGTElement ele = de.Value as Gen.MGTElement;
                    // Only the first two nodes are compared, so a wall or plate touching a moved
                    // node through its third or fourth node is not collected.
                    if (n.iNo == ele.iN1 || n.iNo == ele.iN2)
                    {
                        // check existence of duplication in DiffElems!
                        bool bNeedToAdd = false;
                        // bNeedToAdd is set when the element is already in DiffElems, and then it
                        // is skipped. The Contains test lets each element number enter the table
                        // only once.
                        foreach (Gen.MGTElement e in DiffElems)
                        {
                            if (ele.iEL == e.iEL)
                            {
                                bNeedToAdd = true;
                                break;
                            }
                        }
                        if (!bNeedToAdd && allRelatedElement.Contains(ele.iEL) == false)
                        {
                            allRelatedElement.Add(ele.iEL, ele);
                        }
                    }
                }
            }
            return true;
        }
        // the Revit member of an element of a *MEMBER spans from its first to its last element
        private Gen.MGTElement MemberSpan(Gen.MGTElement e)
        {
            // Builds the extent of the Revit member that holds e: a copy of the member's primary
            // element whose second node is that of the last sub-element. For example, primary 10
            // with subs [11, 12] spans from 10's first node to 12's second. An element in no
            // member is returned unchanged.
            foreach (NorbeviaMember m in ImptDatabase.Members.Originals.Values)
            {
                if (m.iPrimElmNo == e.iEL || m.subElmList.Contains(e.iEL))
                {
                    Gen.MGTElement span = new Gen.MGTElement((Gen.MGTElement)ImptDatabase.Elems.OrgDeepCopy[m.iPrimElmNo]);
                    int last = m.subElmList.Count > 0 ? (int)m.subElmList[m.subElmList.Count - 1] : m.iPrimElmNo;
                    span.iN2 = ((Gen.MGTElement)ImptDatabase.Elems.OrgDeepCopy[last]).iN2;
                    // The span replaces the primary's entry in the original copy, so later lookups
                    // of that number in OrgDeepCopy, such as the change tests, see the whole span.
                    ImptDatabase.Elems.OrgDeepCopy[span.iEL] = span;
                    return span;
                }
            }
            return e;
        }
        /// <summary>
        /// Rebuilds every multi-element member that has an edited or deleted element: its Revit
        /// elements are deleted now, and its elements are flagged New so UpdateElements places them
        /// again. It always returns true.
        /// </summary>
        private bool UpdateMemberElements() // added... 
        {
            bool bSucceeded = true;

            // Maps every element number of every member, primary and subs, to its member. An
            // element listed in two members makes Add throw.
            Dictionary<int, NorbeviaMember> PrimaryElements = new Dictionary<int, NorbeviaMember>();
            
            // Build Members including sub elments
            foreach (NorbeviaMember e in new ArrayList(ImptDatabase.Members.Originals.Values))
            {
                PrimaryElements.Add(e.iPrimElmNo, e);
                foreach(int iEL in e.subElmList)
                {
                    PrimaryElements.Add(iEL, e);
                }
            }

            // 1 member (2 or more elements)
            Dictionary<ElementId, int> editedRevitMembers = new Dictionary<ElementId, int>();
            Dictionary<int, int> editedGenMembers = new Dictionary<int, int>();

            // from DiffElem
            foreach (Gen.MGTElement e in DiffElems)
            {
                // Only edits and deletions of elements that belong to a member are handled here;
                // other changed elements are left to UpdateElements as they are.
                if (e.Flag == Gen.MemberStatus.Edit || e.Flag == Gen.MemberStatus.Delete)
                {
                    if (PrimaryElements.ContainsKey(e.iEL))
                    {
                        // For deleting members in Revit
                        foreach (DictionaryEntry de in ImptDatabase.IDs.Mapping)
                        {
                            IDMAP id = de.Value as IDMAP;

                            if (id.type == "element")
                            {
                                if (id.gen == e.iEL)
                                {
                                    if (!editedRevitMembers.ContainsKey(id.revit))
                                    {
                                        editedRevitMembers.Add(id.revit, 0);
                                    }
                                }
                            }
                        }

                        NorbeviaMember m;
                        PrimaryElements.TryGetValue(e.iEL, out m);

                        // The edited element itself is queued, and for both edits and deletions
                        // the primary and all sub-elements are queued too, so the rest of the
                        // member is rebuilt.
                        if (e.Flag == Gen.MemberStatus.Edit)
                        {
                            if (!editedGenMembers.ContainsKey(e.iEL))
                            {
                                editedGenMembers.Add(e.iEL, 1);// only value does not make any sense
                            }
                        }

                        editedGenMembers[m.iPrimElmNo] = 1;
                        foreach (int iEL in m.subElmList)
                        {
                            if (!editedGenMembers.ContainsKey(iEL))
                            {
                                editedGenMembers.Add(iEL, 1);// only value does not make any sense
                            }
                        }
                    }
                }
            }

            // delete old and recreate 
            // redundacy : Deleting already deleted revit element does not make any problem...
            // Delete-First...
            foreach (KeyValuePair<ElementId, int> de in editedRevitMembers)
            {
                // All queued Revit elements are deleted before anything is recreated.
                ExCmdDALVITIX2Rvt.RvtDoc.Delete(de.Key);
            }

            // make New element at the same Gen Element Id
            foreach (KeyValuePair<int, int> de in editedGenMembers)
            {
                bool bFound = false;
                // Queued elements already in DiffElems become New unless flagged Delete. Ones not
                // in DiffElems are taken from the revised elements, flagged New and appended, so
                // UpdateElements builds them.
                for (int i = 0; i < DiffElems.Count; i++)
                {
                    Gen.MGTElement e = DiffElems[i] as Gen.MGTElement;
                    if (de.Key == e.iEL)
                    {
                        bFound = true;
                        if (e.Flag != Gen.MemberStatus.Delete) e.Flag = Gen.MemberStatus.New;
                        DiffElems[i] = e;
                        break;
                    }
                }

                if (bFound == false)
                {
                    for (int i = 0; i < DiffElems.Count; i++)
                    {
                        Gen.MGTElement e = DiffElems[i] as Gen.MGTElement;
                        if (de.Key == e.iEL)
                        {
                            bFound = true;
                            e.Flag = Gen.MemberStatus.New;
                            break;
                        }
                    }
                    if (bFound == false)
                    {
                        for (int i = 0; i < ImptDatabase.Elems.Reviseds.Count; i++)
                        {
                            Gen.MGTElement e = ImptDatabase.Elems.Reviseds[i] as Gen.MGTElement;
                            if (de.Key == e.iEL)
                            {
                                e.Flag = Gen.MemberStatus.New;
                                DiffElems.Add(e);
                            }
                        }
                    }
                }
            }
            return bSucceeded;
        }
        /// <summary>
        /// Walks the changed elements by flag: Delete removes the Revit element, Edit modifies it,
        /// New places it, and other flags are skipped. The progress bar advances once per element
        /// whatever the outcome.
        /// </summary>
        private bool UpdateElements() // modified....
        {
            foreach (Gen.MGTElement e in DiffElems)
            {
                if (e.Flag == Gen.MemberStatus.Delete)
                {
                    DeleteRevitModelElement(e);
                    
                }
                else if (e.Flag == Gen.MemberStatus.Edit)
                {
                    ModifyRevitModelElement(e);
                }
                else if (e.Flag == Gen.MemberStatus.New)
                {
                    AddNewRevitElement(e);
                }
                //embed for progress
                ExCmdDALVITIX2Rvt.ProgressForm.performStep();
                ExCmdDALVITIX2Rvt.ProgressForm.Update();
            }
            return true;
        }
        /// <summary>
        /// Finds the base and top levels for two end points given in Revit units, creating any
        /// level that is missing. startPoint is set to the lower end. For example, ends at Z 0.0
        /// and 12.3 use keys 0 and 12; with no level at key 12, one is created at 12.3, named
        /// 'Level' plus the table count plus one, and stored under 12.
        /// </summary>
        private bool GetBaseTopLevelsByNodes(ref XYZ endP1, ref XYZ endP2, ref Autodesk.Revit.DB.Level baseLevel,
                                        ref Autodesk.Revit.DB.Level topLevel, ref XYZ startPoint)
        {
            bool bSucceeded = true;

            int n1 = (int)Math.Round(endP1.Z);
            Autodesk.Revit.DB.Level result1 = RvtLevels[n1] as Autodesk.Revit.DB.Level;
            int n2 = (int)Math.Round(endP2.Z);
            Autodesk.Revit.DB.Level result2 = RvtLevels[n2] as Autodesk.Revit.DB.Level;
            // Ends that round to the same key share one level as both base and top, and the first
            // end is the start point.
            if (n1 == n2)
            {
                if (result1 != null)
                {
                    baseLevel = result1;
                }
                else
                {
                    baseLevel = Autodesk.Revit.DB.Level.Create(ExCmdDALVITIX2Rvt.RvtDoc, endP1.Z);
                    baseLevel.Name = "Level " + (RvtLevels.Count + 1).ToString();
                    RvtLevels.Add((int)Math.Round(endP1.Z), baseLevel);
                }
                topLevel = baseLevel;
                startPoint = endP1;
                return bSucceeded;
            }

            // Rising element: the first end gives the base level and the second the top level.
            if (endP1.Z < endP2.Z)
            {
                if (result1 != null)
                {
                    baseLevel = result1;
                }
                else
                {
                    baseLevel = Autodesk.Revit.DB.Level.Create(ExCmdDALVITIX2Rvt.RvtDoc, endP1.Z);
                    baseLevel.Name = "Level " + (RvtLevels.Count + 1).ToString();
                    RvtLevels.Add((int)Math.Round(endP1.Z), baseLevel);
                }
                if (result2 != null)
                {
                    topLevel = result2;
                }
                else
                {
                    topLevel = Autodesk.Revit.DB.Level.Create(ExCmdDALVITIX2Rvt.RvtDoc, endP2.Z);
                    topLevel.Name = "Level " + (RvtLevels.Count + 1).ToString();
                    RvtLevels.Add((int)Math.Round(endP2.Z), topLevel);
                }
                startPoint = endP1;
            }
            else
            {
                // Falling or flat element: the roles swap, and the second end becomes the start
                // point.
                if (result1 != null)
                {
                    topLevel = result1;
                }
                else
                {
                    topLevel = Autodesk.Revit.DB.Level.Create(ExCmdDALVITIX2Rvt.RvtDoc, endP1.Z);
                    topLevel.Name = "Level " + (RvtLevels.Count + 1).ToString();
                    RvtLevels.Add((int)Math.Round(endP1.Z), topLevel);
                }
                if (result2 != null)
                {
                    baseLevel = result2;
                }
                else
                {
                    baseLevel = Autodesk.Revit.DB.Level.Create(ExCmdDALVITIX2Rvt.RvtDoc, endP2.Z);
                    baseLevel.Name = "Level " + (RvtLevels.Count + 1).ToString();
                    RvtLevels.Add((int)Math.Round(endP2.Z), baseLevel);
                }
                startPoint = endP2;
            }
            return bSucceeded;
        }
        /// <summary>
        /// Places one new analysis element in Revit as a column, beam or brace. The end points are
        /// converted to Revit units, the levels resolved, the kind decided from geometry and a type
        /// chosen. Failures are logged, counted in NumAddedMemExcp and returned as false.
        /// </summary>
        private bool AddNewRevitElement(Gen.MGTElement ele)
        {
            ElementId newRElementId;
            bool bSucceeded = true;
            string outputStr = RevitMgtText.StartAddNewElement + ele.iEL.ToString();
            Trace.WriteLine(String.Format("{0:G} {1}", DateTime.Now.ToString(),
                                                outputStr));
            // get nodal data
            XYZ endp1 = GetNodeEndPoint(ele.iN1);
            XYZ endp2 = GetNodeEndPoint(ele.iN2);
            // End points are converted from model units to Revit units before the geometry tests
            // and placement.
            double xx1 = endp1.X / MgtCompareBase.UnitFactor.LengthRatio;
            double yy1 = endp1.Y / MgtCompareBase.UnitFactor.LengthRatio;
            double zz1 = endp1.Z / MgtCompareBase.UnitFactor.LengthRatio;
            endp1 = new XYZ(xx1, yy1, zz1);
            double xx2 = endp2.X / MgtCompareBase.UnitFactor.LengthRatio;
            yy1 = endp2.Y / MgtCompareBase.UnitFactor.LengthRatio;
            zz1 = endp2.Z / MgtCompareBase.UnitFactor.LengthRatio;
            endp2 = new XYZ(xx2, yy1, zz1);
            XYZ startpoint = endp1;
            Autodesk.Revit.DB.Level level1 = null;
            Autodesk.Revit.DB.Level level2 = null;
            try
            {
                // This can create levels even when the placement later fails.
                GetBaseTopLevelsByNodes(ref endp1, ref endp2, ref level1, ref level2, ref startpoint);

                // Vertical ends make a column; everything else is placed as a beam or a brace
                // below.
                bool bColumn = IsColumn(ref endp1, ref endp2);
                FamilySymbol symbol = null;
                ElementId refIdSection = IDMAP.GetRevitID(ele.iPRO, "section");
                FamilySymbol refSymbol = ExCmdDALVITIX2Rvt.RvtDoc.GetElement(refIdSection) as FamilySymbol;

                bool bDefaultSection = false;
                // With a mapped section or a revised type, the order is: the revised type for the
                // section, then the collected type for the mapped id, then the type recorded for
                // another family, then the default type.
                if (refIdSection.Value > 1 || (bColumn ? RvtRevisedColumnSections : RvtRevisedBeamSections)[ele.iPRO] != null)
                {
                    if (bColumn)
                    {
                        symbol = (RvtRevisedColumnSections[ele.iPRO] ?? RvtColumnSections[refIdSection]) as FamilySymbol;
                        if (symbol == null)
                        {
                            symbol = RvtDiffFamilySections[ele.iPRO] as FamilySymbol;
                            if(symbol == null)
                            {
                                symbol = DefaultColumnSection;
                                bDefaultSection = true;
                            }
                        }
                    }
                    else
                    {
                        symbol = (RvtRevisedBeamSections[ele.iPRO] ?? RvtBeamSections[refIdSection]) as FamilySymbol;
                        if (symbol == null)
                        {
                            symbol = RvtDiffFamilySections[ele.iPRO] as FamilySymbol;
                            if (symbol == null)
                            {
                                symbol = DefaultBeamSection;
                                bDefaultSection = true;
                            }
                        }
                    }
                }
                else
                {
                    // Without either, a new type is made for rectangular user sections, and the
                    // default type is used when that gives nothing.
                    if (bColumn)
                    {
                        symbol = GetNewColumnSection(ele.iPRO);
                        if (symbol == null)
                        {
                            symbol = DefaultColumnSection;
                            bDefaultSection = true;
                        }
                    }
                    else
                    {
                        symbol = GetNewFrameSection(ele.iPRO);
                        if (symbol == null)
                        {
                            symbol = DefaultBeamSection;
                            bDefaultSection = true;
                        }
                    }
                }

                // A type without a category is treated like a missing type and throws below.
                if (symbol != null && symbol.Category != null)
                {
                    // The type is activated before placement, since Revit places instances only of
                    // active family types.
                    if (!symbol.IsActive) symbol.Activate();
                    if (bColumn == false)// Beam or Brace
                    {
                        // Level ends make a beam on the top level, which equals the base level
                        // when both ends round to the same elevation key.
                        if (IsBeam(ref endp1, ref endp2))
                        {
                            newRElementId = PlaceBeam(ref endp1, ref endp2,
                                                    level2, symbol, bDefaultSection, ele.iMAT);
                        }
                        else
                        {
                            // Anything not level becomes a brace between the two levels.
                            newRElementId = PlaceBrace(ref endp1, ref endp2,
                                                        level1, level2, symbol,
                                                        (Math.Abs(endp1.Y - endp2.Y) < PRECISION), bDefaultSection, ele.iMAT);
                        }
                    }
                    else if (bColumn)
                    {
                        newRElementId = PlaceColumn(ref startpoint, symbol, level1, level2, ele.angle, bDefaultSection, ele.iMAT);
                    }
                    else
                    {
                        // should be false
                        outputStr = RevitMgtText.WrongTypeSection + ": " + ele.iEL.ToString() + ";";
                        outputStr += RevitMgtText.CheckLogFile;
                        throw new Exception(outputStr);
                    }
                }
                else
                {
                    // Error !!!! --> Changed to exception handling
                    outputStr = RevitMgtText.WrongTypeSection + ": " + ele.iEL.ToString() + ";";
                    outputStr += RevitMgtText.CheckLogFile;
                    throw new Exception(outputStr);
                }
            }
            catch (Exception ex)
            {
                outputStr = ex.ToString();
                Console.WriteLine(outputStr);

                Trace.WriteLine(String.Format("{0:G} {1}", DateTime.Now.ToString(),
                                                    outputStr));
                Summary.NumAddedMemExcp++;
                return false;
            }
            // newRElementId is assigned on every path that reaches this line, since every other
            // path throws.
            outputStr = RevitMgtText.FinishAddNewElement + ele.iEL.ToString() + "-" + newRElementId.Value.ToString();
            Trace.WriteLine(String.Format("{0:G} {1}", DateTime.Now.ToString(),
                                                outputStr));
            return bSucceeded;
        }
        /// <summary>
        /// Finds or makes a column type for a rectangular user section (type DBUSER, shape 'SB');
        /// any other section gives null. An existing family type whose name equals the section's
        /// name is reused first.
        /// </summary>
        private FamilySymbol GetNewColumnSection(int iSec)
        {
            if (!ImptDatabase.RevisedSections.ContainsKey(iSec))
            {
                return null;
            }
            Gen.Section genSec = ImptDatabase.RevisedSections[iSec];
            if (genSec.type != Gen.SectionType.DBUSER || genSec.shape != "SB")
            {
                return null;
            }

            FamilySymbol rvtSym = null;
            FilteredElementCollector collector = new FilteredElementCollector(ExCmdDALVITIX2Rvt.RvtDoc);
            ICollection<Autodesk.Revit.DB.Element> revitFamilySymbols =
                         collector.OfClass(typeof(FamilySymbol)).ToElements(); //using Autodesk.Revit.API

            foreach (FamilySymbol s in revitFamilySymbols)
            {
                if (s.Name == genSec.sName)
                {
                    rvtSym = s;
                    break;
                }
            }

            if (rvtSym == null)
            {
                // Without a template, the user picks one structural column type from a list. If
                // the dialog is cancelled, the template stays null, null is returned, and the
                // dialog appears again on the next call.
                if (ColumnSymbolRef == null) // reference familysymbol for duplication
                {
                    List<string> typeNames = new List<string>();
                    foreach (FamilySymbol s in revitFamilySymbols)
                    {
                        if (s != null && s.Category != null &&
                            s.Category.Id.Value == (long)BuiltInCategory.OST_StructuralColumns)
                        {
                            typeNames.Add(s.Name);
                        }
                    }
                    SelectReferenceSymbolDlg ds = new SelectReferenceSymbolDlg(
                                    "Select a rectangle FamilySymbol for new column section.",
                                    typeNames);
                    if (ds.ShowDialog() == DialogResult.OK)
                    {
                        // re-search
                        foreach (FamilySymbol s in revitFamilySymbols)
                        {
                            BuiltInCategory category = (BuiltInCategory)s.Category.Id.Value;
                            if (s.Name == ds.SelectedName &&
                                category == BuiltInCategory.OST_StructuralColumns)
                            {
                                ColumnSymbolRef = s;
                                break;
                            }
                        }
                    }
                }
                if (ColumnSymbolRef == null)
                    return null;

                // The template is duplicated under the section's name, and its 'h' and 'b'
                // parameters are set from D2 and D1 converted to Revit units.
                rvtSym = ColumnSymbolRef.Duplicate(genSec.sName) as FamilySymbol;

                foreach (Parameter param in rvtSym.Parameters)
                {
                    string s = param.Definition.Name;
                    if (s == "h")
                    {
                        param.Set(genSec.D2 / MgtCompareBase.UnitFactor.LengthRatio);
                    }
                    else if (s == "b")
                    {
                        param.Set(genSec.D1 / MgtCompareBase.UnitFactor.LengthRatio);
                    }
                }
            }
            return rvtSym;
        }
        /// <summary>
        /// Same steps as GetNewColumnSection, with structural framing types as candidates and
        /// BeamSymbolRef as the template.
        /// </summary>
        private FamilySymbol GetNewFrameSection(int iSec)
        {
            if (!ImptDatabase.RevisedSections.ContainsKey(iSec))
            {
                return null;
            }
            Gen.Section genSec = ImptDatabase.RevisedSections[iSec];
            if (genSec.type != Gen.SectionType.DBUSER || genSec.shape != "SB")
            {
                return null;
            }

            FamilySymbol rvtSym = null;
            FilteredElementCollector collector = new FilteredElementCollector(ExCmdDALVITIX2Rvt.RvtDoc);
            ICollection<Autodesk.Revit.DB.Element> revitFamilySymbols =
                         collector.OfClass(typeof(FamilySymbol)).ToElements(); //using Autodesk.Revit.API

            foreach (FamilySymbol s in revitFamilySymbols)
            {
                if (s.Name == genSec.sName)
                {
                    rvtSym = s;
                    break;
                }
            }

            if (rvtSym == null)
            {
                // The framing template is asked for once per instance; a cancelled dialog leaves
                // it unset, so the next call asks again.
                if (BeamSymbolRef == null)
                {
                    List<string> typeNames = new List<string>();
                    foreach (FamilySymbol s in revitFamilySymbols)
                    {
                        if (s != null && s.Category != null &&
                            s.Category.Id.Value == (long)BuiltInCategory.OST_StructuralFraming)
                        {
                            typeNames.Add(s.Name);
                        }
                    }
                    SelectReferenceSymbolDlg ds = new SelectReferenceSymbolDlg(
                                    "Select a rectangle FamilySymbol for new frame section.",
                                    typeNames);
                    if (ds.ShowDialog() == DialogResult.OK)
                    {
                        // re-search
                        foreach (FamilySymbol s in revitFamilySymbols)
                        {
                            BuiltInCategory category = (BuiltInCategory)s.Category.Id.Value;
                            if (s.Name == ds.SelectedName &&
                                category == BuiltInCategory.OST_StructuralFraming)
                            {
                                BeamSymbolRef = s;
                                break;
                            }
                        }
                    }
                }
                if (BeamSymbolRef == null)
                    return null;

                rvtSym = BeamSymbolRef.Duplicate(genSec.sName) as FamilySymbol;

                foreach (Parameter param in rvtSym.Parameters)
                {
                    string s = param.Definition.Name;
                    if (s == "h")
                    {
                        param.Set(genSec.D2 / MgtCompareBase.UnitFactor.LengthRatio);
                    }
                    else if (s == "b")
                    {
                        param.Set(genSec.D1 / MgtCompareBase.UnitFactor.LengthRatio);
                    }
                }
            }
            return rvtSym;
        }
        /// <summary>
        /// Level when the Z difference is below PRECISION; for example, Z 3.00 and 3.05 count as
        /// level.
        /// </summary>
        private bool IsBeam(ref XYZ endp1, ref XYZ endp2)
        {
            return Math.Abs(endp1.Z - endp2.Z) < PRECISION;
        }
        /// <summary>
        /// Vertical only when both the X and the Y differences are below PRECISION, since nDiff
        /// must reach 2. Coincident points also pass.
        /// </summary>
        private bool IsColumn(ref XYZ endp1, ref XYZ endp2)
        {
            int nDiff = 0;
            if (Math.Abs(endp1.X - endp2.X) < PRECISION) ++nDiff;
            if (Math.Abs(endp1.Y - endp2.Y) < PRECISION) ++nDiff;
            return (nDiff > 1);
        }
        /// <summary>
        /// Places a column at startpoint on the top level, then pins its base and top levels and
        /// zeroes both offsets. It rotates the column about a vertical axis, counts it and sets its
        /// material. The angle is in degrees.
        /// </summary>
        private ElementId PlaceColumn(ref XYZ startpoint, FamilySymbol columnType, Autodesk.Revit.DB.Level baseLevel,
                                      Autodesk.Revit.DB.Level topLevel, double angle, bool useDefaultSection, int iMat)
        {
            Autodesk.Revit.DB.Structure.StructuralType structuralType = Autodesk.Revit.DB.Structure.StructuralType.Column;
            FamilyInstance NewElement =
                ExCmdDALVITIX2Rvt.RvtDoc.Create.NewFamilyInstance(startpoint, columnType, topLevel,
                                                                  structuralType);
            if (NewElement != null)
            {
                Parameter baseLevelParam = NewElement.get_Parameter(BuiltInParameter.FAMILY_BASE_LEVEL_PARAM);
                Parameter topLevelParam = NewElement.get_Parameter(BuiltInParameter.FAMILY_TOP_LEVEL_PARAM);
                Parameter baseOffsetParam = NewElement.get_Parameter(BuiltInParameter.FAMILY_BASE_LEVEL_OFFSET_PARAM);
                Parameter topOffsetParam = NewElement.get_Parameter(BuiltInParameter.FAMILY_TOP_LEVEL_OFFSET_PARAM);

                if (baseLevelParam != null)
                {
                    ElementId idLevelBase = baseLevel.Id;
                    baseLevelParam.Set(idLevelBase);
                }
                if (topLevelParam != null)
                {
                    ElementId idLevelTop = topLevel.Id;
                    topLevelParam.Set(idLevelTop);
                }

                // Revit Sets -1000, but can be regarded as Invalid data in NORBEVIAInterOpNet...
                if (baseOffsetParam != null)
                {
                    baseOffsetParam.Set(0.0);
                }
                if (topOffsetParam != null)
                {
                    topOffsetParam.Set(0.0);
                }

                //rotate with relative to the axis of line: (start, start + 1) where 1 is arbitrary!!!
                XYZ endpoint3 = new XYZ(startpoint.X, startpoint.Y, startpoint.Z + 1);
                Line axis = Line.CreateBound(startpoint, endpoint3);

                // The element angle is shifted by 90 degrees before conversion; for example, angle
                // 0 turns the column by -90 degrees (-1.571 rad), and angle 90 leaves it unturned.
                double newrad = (angle - 90) * Math.PI / 180.0; // - offset to synchronize axis system between MGT and REVIT

                ElementTransformUtils.RotateElement(ExCmdDALVITIX2Rvt.RvtDoc, NewElement.Id, axis, newrad);

                Summary.NumAddedMem++;
                if (useDefaultSection)
                {
                    Summary.NumAddedMemByDefaultSect++;
                }

                // The material step throws if iMat is not a revised material; AddNewRevitElement
                // catches that as a failed addition after the column has already been counted.
                SetRevisedMaterial(ref NewElement, iMat);
            }

            return NewElement.Id;
        }
        /// <summary>
        /// Places a beam along the exact line between the two ends, on the given level, then counts
        /// it and sets its material.
        /// </summary>
        private ElementId PlaceBeam(ref XYZ endp1, ref XYZ endp2, Autodesk.Revit.DB.Level topLevel, FamilySymbol beamType, bool useDefaultSection, int iMat)
        {
            Autodesk.Revit.DB.Structure.StructuralType structuralType = Autodesk.Revit.DB.Structure.StructuralType.Beam;
            Autodesk.Revit.DB.Line geomLine = Autodesk.Revit.DB.Line.CreateBound(endp1, endp2);
            FamilyInstance NewElement =
                ExCmdDALVITIX2Rvt.RvtDoc.Create.NewFamilyInstance(geomLine, beamType, topLevel, structuralType);

            if (NewElement != null)
            {
                Summary.NumAddedMem++;
                if (useDefaultSection)
                {
                    Summary.NumAddedMemByDefaultSect++;
                }

                SetRevisedMaterial(ref NewElement, iMat);
            }

            return NewElement.Id;
        }
        /// <summary>
        /// Places a brace along the line between the ends on the base level, then sets its
        /// reference level parameter to the top level. Counting and material follow as for beams.
        /// </summary>
        private ElementId PlaceBrace(ref XYZ endp1, ref XYZ endp2,
                                    Autodesk.Revit.DB.Level baseLevel, Autodesk.Revit.DB.Level topLevel,
                                    FamilySymbol braceType, bool isXDirection, bool useDefaultSection, int iMat)
        {
            XYZ newend1 = endp1;
            XYZ newend2 = endp2;

            Autodesk.Revit.DB.Structure.StructuralType structuralType = Autodesk.Revit.DB.Structure.StructuralType.Brace;
            ElementId topElemid = topLevel.Id;
            Autodesk.Revit.DB.Line geomLine = Autodesk.Revit.DB.Line.CreateBound(newend1, newend2);

            // The brace is hosted on the base level first, and the top level is applied only
            // through the reference level parameter afterwards.
            FamilyInstance NewElement =
                ExCmdDALVITIX2Rvt.RvtDoc.Create.NewFamilyInstance(geomLine, braceType, baseLevel, structuralType);

            if (NewElement != null)
            {
                Parameter refLevelParam = NewElement.get_Parameter(BuiltInParameter.INSTANCE_REFERENCE_LEVEL_PARAM);
                if (refLevelParam != null)
                {
                    refLevelParam.Set(topElemid);
                }

                Summary.NumAddedMem++;
                if (useDefaultSection)
                {
                    Summary.NumAddedMemByDefaultSect++;
                }

                SetRevisedMaterial(ref NewElement, iMat);
            }

            return NewElement.Id;
        }
        private bool getDefaultSection()
        {
            bool bFound = false;
            foreach (DictionaryEntry deID in ImptDatabase.IDs.Mapping)
            {
                IDMAP id = deID.Value as IDMAP;
                if (id.type == "section" &&
                    ImptDatabase.Elems.UsedSectionList.Contains(id.gen) == false)
                {
                    if (DefaultBeamSection == null && RvtBeamSections[id.revit] != null)
                    {
                        DefaultBeamSection = RvtBeamSections[id.revit] as FamilySymbol;
                    }
                    else if (DefaultColumnSection == null && RvtColumnSections[id.revit] != null)
                    {
                        DefaultColumnSection = RvtColumnSections[id.revit] as FamilySymbol;
                    }
                    if (DefaultBeamSection != null && DefaultColumnSection != null)
                    {
                        return true;
                    }
                }
            }
            foreach (DictionaryEntry deID in ImptDatabase.IDs.Mapping)
            {
                IDMAP id = deID.Value as IDMAP;
                if (id.type == "section" &&
                    ImptDatabase.Elems.UsedSectionList.Contains(id.gen) == true)
                {
                    if (DefaultBeamSection == null && RvtBeamSections[id.revit] != null)
                    {
                        DefaultBeamSection = RvtBeamSections[id.revit] as FamilySymbol;
                    }
                    else if (DefaultColumnSection == null && RvtColumnSections[id.revit] != null)
                    {
                        DefaultColumnSection = RvtColumnSections[id.revit] as FamilySymbol;
                    }
                    if (DefaultBeamSection != null && DefaultColumnSection != null)
                    {
                        return true;
                    }
                }
            }
            return bFound;
        }
        /// <summary>
        /// Fills the level and type tables before any other step reads them. Exceptions are logged
        /// and returned as false.
        /// </summary>
        private bool CollectLevelAndSymbol()
        {
            try
            {
                FilteredElementCollector collector = new FilteredElementCollector(ExCmdDALVITIX2Rvt.RvtDoc);
                IList<Autodesk.Revit.DB.Element> revitLevels =
                         collector.OfClass(typeof(Autodesk.Revit.DB.Level)).ToElements(); //using Autodesk.Revit.API
                foreach (Autodesk.Revit.DB.Level level in revitLevels)
                {
                    // Elevations are rounded to integers in Revit units, and the first level found
                    // at each rounded key wins.
                    int lev = (int)Math.Round(level.Elevation);
                    bool bDuplicated = RvtLevels.Contains(lev);
                    if (!bDuplicated)
                    {
                        RvtLevels.Add(lev, level);
                    }
                }
                FilteredElementCollector collector2 = new FilteredElementCollector(ExCmdDALVITIX2Rvt.RvtDoc);
                FilteredElementCollector collector3 = new FilteredElementCollector(ExCmdDALVITIX2Rvt.RvtDoc);
                IList<Autodesk.Revit.DB.Element> revitFamilySymbols2 =
                         collector2.OfCategory(BuiltInCategory.OST_StructuralColumns).OfClass(typeof(FamilySymbol)).ToElements(); //using Autodesk.Revit.API
                // Every structural column type is indexed by id; the first one collected becomes
                // DefaultColumnSection if none is set yet.
                foreach (FamilySymbol s in revitFamilySymbols2)
                {
                    RvtColumnSections.Add(s.Id, s);
                    if (DefaultColumnSection == null)
                    {
                        DefaultColumnSection = s;
                    }
                }
                IList<Autodesk.Revit.DB.Element> revitFamilySymbols3 =
                         collector3.OfCategory(BuiltInCategory.OST_StructuralFraming).OfClass(typeof(FamilySymbol)).ToElements(); //using Autodesk.Revit.API
                // Every structural framing type is indexed by id; the first one collected becomes
                // DefaultBeamSection if none is set yet.
                foreach (FamilySymbol s in revitFamilySymbols3)
                {
                    RvtBeamSections.Add(s.Id, s);
                    if (DefaultBeamSection == null)
                    {
                        DefaultBeamSection = s;
                    }
                }
            }
            catch (Exception ex)
            {
                string outputStr = ex.ToString();
                Console.WriteLine(outputStr);

                Trace.WriteLine(String.Format("{0:G} {1}", DateTime.Now.ToString(),
                                                    outputStr));
                return false;
            }
            return true;
        }
    }
}
