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
			idMap.revit = new ElementId(long.Parse(revArr[0].ToString().Trim(), ExCmdDALVITIX2Rvt.Culture));
			idMap.gen = int.Parse(revArr[1].ToString().Trim(), ExCmdDALVITIX2Rvt.Culture);
			idMap.type = revArr[2].ToString().Trim();

			myKey key = new myKey((int)idMap.revit.Value, idMap.gen);
			
			if (!origiHashtable.ContainsKey(key))
			    origiHashtable.Add(key, idMap);

			return true;
		}

        private struct myKey
        {
            public readonly int Dimension1;
            public readonly int Dimension2;

            public myKey(int p1, int p2)
            {
                Dimension1 = p1;
                Dimension2 = p2;
            }
        }
    }
}
