/*
 * Keeps the section and material mapping rules between Revit and the database entries.
 * LoadMappingRules reads four tab-separated rule files from Folder, and SaveMappingRules writes
 * them back in the same format under a ';' header line, which reading then skips. The
 * name-normalising settings are static and shared by every instance for DelegateConvSect.
 * MakeAutomaticRule must run after the standards are loaded so that export material lookups can
 * fall back on database grade names. The Find methods serve export (Revit to database) and import
 * (database to Revit).
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using Autodesk.Revit.DB;


namespace DALVITIX
{
    /// <summary>
    /// 단면/재질 매핑 규칙
    /// 사용자 규칙 : GenSectionDB 폴더의 규칙 파일 (규칙 대화상자가 저장), 자동 규칙 : 이름 정규화와 DB 등급명
    /// </summary>
    internal class MappingRule
    {
        /// <summary>
        /// One user section rule. Custom_Name maps a family and type to a database section, and
        /// Custom_Param maps a whole family to a shape plus pairs of parameter names.
        /// </summary>
        internal class SectRule
        {
            internal string RvtFamily = "";
            internal string RvtType = "";       // Custom_Param 에서는 예시 타입 (패밀리 전체에 적용)
            internal MappedBy eMappedBy;        // Custom_Name or Custom_Param
            internal GenExpt.GenSectEntry GenSection = new GenExpt.GenSectEntry();
            internal List<Tuple<string, string>> parameters = new List<Tuple<string, string>>();
        }

        internal class MatlRule
        {
            internal string RvtMaterial = "";
            internal GenExpt.GenMatlEntry GenMaterial = new GenExpt.GenMatlEntry();
        }

        // 단면 자동 규칙 (이름 정규화) : DelegateConvSect 가 static
        internal static bool IgnoreCase = true;
        /// <summary>
        /// Static, so LoadMappingRules on any instance resets them for all instances.
        /// </summary>
        internal static bool IgnoreSpace = true;
        internal static List<Tuple<string, string>> Replaces = DefaultReplaces();

        internal List<SectRule> SectRules = new List<SectRule>();
        internal List<MatlRule> MatlRules = new List<MatlRule>();
        internal List<string> MatlStandards = new List<string>();   // 재질 자동 규칙 : 찾을 DB 규격 (우선순위 순)
        internal bool MatlContains = true;                           // 재질명이 등급명을 포함 (false : 일치)
        /// <summary>
        /// Empty until MakeAutomaticRule runs. Until then, export material lookups only use the
        /// user rules.
        /// </summary>
        private List<MatlRule> autoMatlRules = new List<MatlRule>();

        internal static string Folder { get { return NorbeviaCommonAppDataPath.Location + "\\GenSectionDB"; } }
        private const string SectAutoFile = "SectionAutoRule.smap";
        private const string SectCustomFile = "SectionCustomRule.smap";
        private const string MatlAutoFile = "MaterialAutoRule.mmap";
        private const string MatlCustomFile = "MaterialCustomRule.mmap";

        internal MappingRule() { }

        private static List<Tuple<string, string>> DefaultReplaces()
        {
            // With the defaults, "H-300*150" becomes "H300X150" once upper-cased in
            // DelegateConvSect.
            return new List<Tuple<string, string>> { Tuple.Create("*", "x"), Tuple.Create("/", "x"), Tuple.Create("×", "x"), Tuple.Create("-", "") };
        }

        // 규칙 파일 : 한 줄에 규칙 하나, 필드는 탭으로 구분, ';' 로 시작하면 주석
        private static List<string[]> ReadRule(string file)
        {
            string path = Path.Combine(Folder, file);
            if (!File.Exists(path)) return null;
            // Returns null when the file is missing, so callers can tell that apart from an empty
            // file. Only lines with ';' in the very first column count as comments.
            return File.ReadAllLines(path).Where(l => l.Trim() != "" && !l.StartsWith(";")).Select(l => l.Split('\t')).ToList();
        }

        private static void WriteRule(string file, string header, IEnumerable<string[]> rows)
        {
            File.WriteAllLines(Path.Combine(Folder, file), new[] { header }.Concat(rows.Select(r => string.Join("\t", r))));
        }

        internal void LoadMappingRules()
        {
            Directory.CreateDirectory(Folder);

            // Resetting to defaults first means a missing file keeps them. An existing file clears
            // Replaces, so it keeps only the REPLACE rows it lists.
            IgnoreCase = true;
            IgnoreSpace = true;
            Replaces = DefaultReplaces();
            List<string[]> rows = ReadRule(SectAutoFile);
            if (rows != null)
            {
                Replaces.Clear();
                foreach (string[] f in rows)
                {
                    // Any value other than "YES" turns the option off. REPLACE rows need three
                    // fields and the other rows need two.
                    if (f[0] == "IGNORECASE") IgnoreCase = f[1] == "YES";
                    else if (f[0] == "IGNORESPACE") IgnoreSpace = f[1] == "YES";
                    else if (f[0] == "REPLACE") Replaces.Add(Tuple.Create(f[1], f[2]));
                }
            }

            SectRules.Clear();
            foreach (string[] f in ReadRule(SectCustomFile) ?? new List<string[]>())
            {
                SectRule r = new SectRule { RvtFamily = f[1], RvtType = f[2] };
                // A row of kind NAME carries code, shape and name in fields 3 to 5. Any other kind
                // becomes a parameter rule with its shape in field 3, then Revit/civil parameter
                // pairs; an unpaired last field is ignored.
                if (f[0] == "NAME")
                {
                    r.eMappedBy = MappedBy.Custom_Name;
                    r.GenSection = new GenExpt.GenSectEntry { code = f[3], shape = f[4], name = f[5] };
                }
                else
                {
                    r.eMappedBy = MappedBy.Custom_Param;
                    r.GenSection.shape = f[3];
                    for (int i = 4; i + 1 < f.Length; i += 2)
                        r.parameters.Add(Tuple.Create(f[i], f[i + 1]));
                }
                SectRules.Add(r);
            }

            MatlContains = true;
            MatlStandards.Clear();
            rows = ReadRule(MatlAutoFile);
            // With no file, every standard in the database is searched. An existing file without
            // STANDARD rows leaves the list empty, so no automatic material rule is made.
            if (rows == null)
            {
                // 규칙 파일이 없으면 DB의 모든 규격
                List<GenExpt.GenMatlEntry> all = new List<GenExpt.GenMatlEntry>();
                GenExpt.MaterialUtil.Instance.GetMaterialAll(all);
                MatlStandards.AddRange(all.Select(m => m.standard).Distinct());
            }
            else
            {
                foreach (string[] f in rows)
                {
                    if (f[0] == "MATCH") MatlContains = f[1] == "CONTAINS";
                    else if (f[0] == "STANDARD") MatlStandards.Add(f[1]);
                }
            }

            // Field 0 is not checked. Fields 1 to 4 give the Revit material, standard, code and
            // grade name.
            MatlRules = (ReadRule(MatlCustomFile) ?? new List<string[]>()).Select(f => new MatlRule
            {
                RvtMaterial = f[1],
                GenMaterial = new GenExpt.GenMatlEntry { standard = f[2], code = f[3], db = f[4] }
            }).ToList();
        }

        internal void SaveMappingRules()
        {
            Directory.CreateDirectory(Folder);

            // Each file is overwritten whole, with the same row layout LoadMappingRules reads.
            WriteRule(SectAutoFile, "; section auto rule: IGNORECASE<tab>YES|NO, IGNORESPACE<tab>YES|NO, REPLACE<tab>find<tab>replace",
                new[] { new[] { "IGNORECASE", IgnoreCase ? "YES" : "NO" }, new[] { "IGNORESPACE", IgnoreSpace ? "YES" : "NO" } }
                .Concat(Replaces.Select(r => new[] { "REPLACE", r.Item1, r.Item2 })));

            WriteRule(SectCustomFile, "; section custom rule: NAME<tab>family<tab>type<tab>code<tab>shape<tab>name, PARAM<tab>family<tab>type<tab>shape{<tab>revit param<tab>civil param}",
                SectRules.Select(r => r.eMappedBy == MappedBy.Custom_Name
                    ? new[] { "NAME", r.RvtFamily, r.RvtType, r.GenSection.code, r.GenSection.shape, r.GenSection.name }
                    : new[] { "PARAM", r.RvtFamily, r.RvtType, r.GenSection.shape }.Concat(r.parameters.SelectMany(p => new[] { p.Item1, p.Item2 })).ToArray()));

            WriteRule(MatlAutoFile, "; material auto rule: MATCH<tab>CONTAINS|EQUAL, STANDARD<tab>standard (in order of priority)",
                new[] { new[] { "MATCH", MatlContains ? "CONTAINS" : "EQUAL" } }.Concat(MatlStandards.Select(s => new[] { "STANDARD", s })));

            WriteRule(MatlCustomFile, "; material custom rule: MATL<tab>revit material<tab>standard<tab>code<tab>db",
                MatlRules.Select(r => new[] { "MATL", r.RvtMaterial, r.GenMaterial.standard, r.GenMaterial.code, r.GenMaterial.db }));
        }

        // 데이터베이스 정보로부터 자동 규칙 : 선택한 규격의 등급명 (우선순위 순)
        internal void MakeAutomaticRule()
        {
            List<GenExpt.GenMatlEntry> all = new List<GenExpt.GenMatlEntry>();
            GenExpt.MaterialUtil.Instance.GetMaterialAll(all);
            // OrderBy is stable, so grades stay in database order within each standard, and the
            // standards follow their priority. The grade name is upper-cased to compare with the
            // upper-cased Revit material name.
            autoMatlRules = all.Where(m => MatlStandards.Contains(m.standard)).OrderBy(m => MatlStandards.IndexOf(m.standard))
                .Select(m => new MatlRule { RvtMaterial = m.db.ToUpperInvariant(), GenMaterial = m }).ToList();
        }

        internal static void DelegateConvSect(ref string name)
        {
            // Steps run in a fixed order: upper-casing, then the replacements in list order, then
            // removal of whitespace. For example, "h-300 * 150" gives "H-300 * 150", then "H300 X
            // 150", then "H300X150".
            string s = IgnoreCase ? name.ToUpperInvariant() : name;
            foreach (Tuple<string, string> r in Replaces)
                s = IgnoreCase ? s.Replace(r.Item1.ToUpperInvariant(), r.Item2.ToUpperInvariant()) : s.Replace(r.Item1, r.Item2);
            if (IgnoreSpace) s = new string(s.Where(c => !char.IsWhiteSpace(c)).ToArray());
            name = s;
        }

        private static GenExpt.GenSectEntry Copy(GenExpt.GenSectEntry e)
        {
            return new GenExpt.GenSectEntry { code = e.code, shape = e.shape, name = e.name };
        }

        // export : 이름 규칙 (패밀리 + 타입), 없으면 파라미터 규칙 (패밀리)
        internal bool FindSectMapping(FamilySymbol fs, R2G.SectionMappingResult smr)
        {
            // A name rule needs an exact, case-sensitive match on family and type, and a parameter
            // rule needs only the family. A name rule is preferred, and within each kind the first
            // rule in the list wins.
            SectRule rule = SectRules.FirstOrDefault(r => r.eMappedBy == MappedBy.Custom_Name && r.RvtFamily == fs.Family.Name && r.RvtType == fs.Name)
                ?? SectRules.FirstOrDefault(r => r.eMappedBy == MappedBy.Custom_Param && r.RvtFamily == fs.Family.Name);
            if (rule == null) return false;

            smr.eMappedBy = rule.eMappedBy;
            // The section and the parameter list are copied, so changes to the result leave the
            // rule unchanged.
            smr.GenSection = Copy(rule.GenSection);
            smr.parameters = new List<Tuple<string, string>>(rule.parameters);
            return true;
        }

        // export : 사용자 규칙, 없으면 재질명에 (포함/일치하는) 가장 긴 DB 등급명
        // 못 찾으면 Automatic : Revit 재질 물성으로 USER 재질 (ExCmdRvt2DALVITIX.FindMaterialMapping)
        internal bool FindMatlMapping(Autodesk.Revit.DB.Material m, R2G.MaterialMappingResult mmr)
        {
            string name = m.Name.ToUpperInvariant();
            // A user rule matches the exact Revit name. Otherwise, the longest matching grade name
            // wins: if both "C30" and "C30/37" are contained, "C30/37" is taken. Equal lengths
            // keep the earlier, higher-priority standard.
            MatlRule rule = MatlRules.FirstOrDefault(r => r.RvtMaterial == m.Name)
                ?? autoMatlRules.Where(r => MatlContains ? name.Contains(r.RvtMaterial) : name == r.RvtMaterial)
                    .OrderByDescending(r => r.RvtMaterial.Length).FirstOrDefault();
            if (rule == null)
            {
                // mmr.GenMaterial is left untouched.
                mmr.eMappedBy = MappedBy.Automatic;
                return false;
            }

            mmr.eMappedBy = MappedBy.Custom_Name;
            mmr.GenMaterial = new GenExpt.GenMatlEntry { standard = rule.GenMaterial.standard, code = rule.GenMaterial.code, db = rule.GenMaterial.db };
            return true;
        }

        // import : DB 단면 -> 이름 규칙의 Revit 패밀리 타입
        internal bool FindSectMapping(GenExpt.GenSectEntry gse, G2R.SectionMappingResult smr)
        {
            // Only code and name are compared; the rule's shape is not.
            SectRule rule = SectRules.FirstOrDefault(r => r.eMappedBy == MappedBy.Custom_Name && r.GenSection.code == gse.code && r.GenSection.name == gse.name);
            if (rule == null) return false;

            smr.eMappedBy = MappedBy.Custom_Name;
            smr.GenSection = gse;
            smr.RvtFamName = rule.RvtFamily;
            smr.RvtTypeName = rule.RvtType;

            // When no symbol is found, the names are still set and true is returned, with no
            // symbol assigned.
            FamilySymbol fs = Rvt.Query.Family.GetFamilySymbol(rule.RvtFamily, rule.RvtType);
            if (fs != null)
            {
                // A structural-column symbol fills only the column slot; any other category fills
                // the beam and brace slots that the result asks for.
                if ((BuiltInCategory)fs.Category.Id.Value == BuiltInCategory.OST_StructuralColumns)
                {
                    if (smr.bNeedColumn) smr.RvtSymbolColumn = fs;
                }
                else
                {
                    if (smr.bNeedBeam) smr.RvtSymbolBeam = fs;
                    if (smr.bNeedBrace) smr.RvtSymbolBrace = fs;
                }
            }
            return true;
        }

        // import : DB 재질 -> 사용자 규칙의 Revit 재질 이름
        internal bool FindMatlMapping(GenExpt.GenMatlEntry gme, G2R.MaterialMappingResult mmr)
        {
            // Standard and grade name are compared; code is not.
            MatlRule rule = MatlRules.FirstOrDefault(r => r.GenMaterial.standard == gme.standard && r.GenMaterial.db == gme.db);
            if (rule == null) return false;

            mmr.eMappedBy = MappedBy.Custom_Name;
            mmr.GenMaterial = gme;
            mmr.RvtMatlName = rule.RvtMaterial;
            return true;
        }
    }
}
