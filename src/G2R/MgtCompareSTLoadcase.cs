using System;
using System.Collections;
using System.Windows.Forms;
using Gen;


namespace DALVITIX.G2R
{
	/// <summary>
	/// Compare Static Loadcases from two mgt input files.
	/// </summary>
	class MgtCompareSTLoadcase : MgtCompareBase
	{
		public MgtCompareSTLoadcase()
		{
			m_cmdName = "*STLDCASE";
		}

		/// <summary>
		/// Find differences of static loadcases between original mgt input (=Hashtable, Originals) and new mgt input (=ArrayList, Reviseds).
		/// </summary>
		/// <returns></returns>
		public ArrayList FindChanges()
		{
            // oldHashtable is Originals itself; after this call Originals holds only the entries
            // reported as deleted.
            ArrayList diffData = new ArrayList();
			Hashtable oldHashtable = Originals;
			for(int i=0; i<Reviseds.Count; i++)
			{
				STLDCase loadcase = (STLDCase)Reviseds[i];
				
				if(oldHashtable.Contains(loadcase.lcName))
				{
                    // Any nonzero CompareTo result counts as an edit; equal loadcases are left out
                    // of the result.
                    if (loadcase.CompareTo(oldHashtable[loadcase.lcName]) != 0)
					{
                        loadcase.Flag = MemberStatus.Edit;
                        diffData.Add(loadcase);
					}
                    // Removing matched names leaves only loadcases absent from the revised input
                    // for the deletion pass.
                    oldHashtable.Remove(loadcase.lcName);
				}
				else
				{
                    loadcase.Flag = MemberStatus.New;
                    diffData.Add(loadcase);
				}
			}

            if (oldHashtable.Count != 0)
            {
                foreach (DictionaryEntry pair in oldHashtable)
                {
                    STLDCase ld = new STLDCase((STLDCase)pair.Value);
                    ld.Flag = MemberStatus.Delete;
                    diffData.Add(ld);
                }
            }


			return diffData;
		}

		/// <summary>
		/// Add original static loadcases from original mgt file(s)
		/// </summary>
		/// <param name="row">one row in mgt file;
		/// i.e., DEAD   D                            ; DL</param>
		/// <param name="origiHashtable">Original hashtable which contains original data, <see cref="Originals"/></param>
        /// <returns>True or false</returns>
		protected override bool AddToOriginals(string row, ref Hashtable origiHashtable)
		{
			string delimeter = ",";
			string[] words = row.Split(delimeter.ToCharArray());
			STLDCase load = default(STLDCase);
            // Loadcases are matched by trimmed name, and the default string key comparison is
            // case-sensitive.
            load.lcName = words[0].ToString().Trim();
            // Field 2 goes into desc and field 1 is not stored, so a row with fewer than three
            // comma fields throws IndexOutOfRangeException.
            load.desc = words[2].ToString().Trim();

				
			// A repeated loadcase name makes Add throw ArgumentException.
			origiHashtable.Add(load.lcName, load);
            return true;
        }

		/// <summary>
		/// Add static loadcases from new mgt file
		/// </summary>
		/// <param name="row">one row in mgt file;
		/// i.e., DEAD   D                            ; DL</param>
		/// <param name="origiArraylist">Original arraylist which contains original data, <see cref="Reviseds"/></param>
        /// <returns>True or false</returns>
		protected override bool AddToReviseds(string row, ref ArrayList origiArraylist)
		{
			string delimeter = ",";
			string[] words = row.Split(delimeter.ToCharArray());
			STLDCase load = default(STLDCase);
            load.lcName = words[0].ToString().Trim();
            load.desc = words[2].ToString().Trim();
			
			origiArraylist.Add(load);
            return true;
        }
	}
}
