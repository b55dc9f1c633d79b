/*
 * Reads the *REVITMGTMAP block, where each row links a Revit element id, a numeric id and a type
 * text, into Originals. Entries are keyed by the pair of both ids, and Mapping exposes that same
 * table. Only AddToOriginals is overridden, so ReadMgtRevised adds no rows.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using Autodesk.Revit.DB;

namespace DALVITIX.G2R
{
	class MgtCompareID : MgtCompareBase
	{
		public Hashtable Mapping
		{
			get{ return Originals; }
		}

		public MgtCompareID()
		{
			m_cmdName = "*REVITMGTMAP";
		}

		protected override bool AddToOriginals( string row, ref Hashtable origiHashtable )
		{
			string [] revArr			= row.Split( ",".ToCharArray() );

			IDMAP idMap = new IDMAP();
			// Field 0 is parsed as a long and wrapped in a Revit ElementId.
			idMap.revit = new ElementId(long.Parse(revArr[0].ToString().Trim(), ExCmdDALVITIX2Rvt.Culture));
			idMap.gen = int.Parse(revArr[1].ToString().Trim(), ExCmdDALVITIX2Rvt.Culture);
			idMap.type = revArr[2].ToString().Trim();

			// IdPair is a struct with default equality, so two keys with the same two ids are
			// equal. The first row for a pair is kept and later duplicates are skipped.
			IdPair key = new IdPair((int)idMap.revit.Value, idMap.gen);
			
			if (!origiHashtable.ContainsKey(key))
			    origiHashtable.Add(key, idMap);

			return true;
		}

        private struct IdPair
        {
            public readonly int RevitId;
            public readonly int GenId;

            public IdPair(int revitId, int genId)
            {
                RevitId = revitId;
                GenId = genId;
            }
        }
    }
}
