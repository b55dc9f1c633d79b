/*
 * Reads a comma-separated material table from the add-in folder on the first use of Instance. Each
 * row becomes a type tag, a standard/code/grade entry and an array of numbers. Callers list every
 * entry, or copy the numbers of one grade by type ("CONC" or "STEEL"), standard and grade name
 * into an array they supply.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace GenExpt
{
    /// <summary>
    /// 재질 DB 항목 : standard = Gen.Material.DB (규격), code = Gen.Material.name (CODE 열), db = Gen.Material.mName (등급명)
    /// </summary>
    internal class GenMatlEntry
    {
        internal string standard = "";
        internal string code = "";
        internal string db = "";
    }

    /// <summary>
    /// 재질 DB (add-in 폴더의 GenMaterialDB.txt) : E, 포아송비, 선팽창계수, 단위중량 (N, mm)
    /// </summary>
    internal sealed class MaterialUtil
    {
        private static MaterialUtil instance;
        internal static MaterialUtil Instance
        {
            get
            {
                // If the constructor throws, instance stays null and the next access tries to read
                // the file again.
                if (instance == null) instance = new MaterialUtil();
                return instance;
            }
        }

        private List<Tuple<string, GenMatlEntry, double[]>> db = new List<Tuple<string, GenMatlEntry, double[]>>();

        private MaterialUtil()
        {
            // TYPE, STANDARD, CODE, NAME, E, POISSON, ALPHA, UNIT WEIGHT (';' 이후는 주석)
            foreach (string line in File.ReadAllLines(Path.Combine(DALVITIX.ExCmdDllPath.Location, "GenMaterialDB.txt")))
            {
                // Text after the first ';' is dropped, and lines with fewer than 8 fields are
                // skipped. Fields from index 4 on are parsed with the invariant culture, and one
                // unparsable number throws and stops the whole load.
                string[] f = line.Split(';')[0].Split(',');
                if (f.Length < 8) continue;
                db.Add(Tuple.Create(f[0].Trim(), new GenMatlEntry { standard = f[1].Trim(), code = f[2].Trim(), db = f[3].Trim() },
                    f.Skip(4).Select(s => double.Parse(s, CultureInfo.InvariantCulture)).ToArray()));
            }
        }

        internal void GetMaterialAll(List<GenMatlEntry> all)
        {
            // New entries are handed out, so a caller that edits them leaves the table unchanged.
            all.AddRange(db.Select(e => new GenMatlEntry { standard = e.Item2.standard, code = e.Item2.code, db = e.Item2.db }));
        }

        internal void GetConcreteData(string standard, string name, double[] data)
        {
            GetData("CONC", standard, name, data);
        }

        internal void GetSteelData(string standard, string name, double[] data)
        {
            GetData("STEEL", standard, name, data);
        }

        private void GetData(string type, string standard, string name, double[] data)
        {
            // The match is exact and case-sensitive on type, standard and grade name; code is not
            // compared. If several rows match, the first in file order wins.
            var e = db.FirstOrDefault(m => m.Item1 == type && m.Item2.standard == standard && m.Item2.db == name);
            // With no match, data keeps whatever the caller put in it. Only as many values as both
            // arrays hold are copied.
            if (e != null) Array.Copy(e.Item3, data, Math.Min(data.Length, e.Item3.Length));
        }
    }
}
