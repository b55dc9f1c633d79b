using System;
using System.Collections;
using System.Windows.Forms;
using Gen;

namespace DALVITIX.G2R
{
	/// <summary>
	/// Compare stories(floors) from two mgt input files.
	/// </summary>
	class MgtCompareStory : MgtCompareBase
	{
		/// <summary>
		/// Stories are keyed by level. A renamed story at the same level is matched and then
		/// compared through Story.CompareTo.
		/// </summary>
		public MgtCompareStory()
		{
			m_cmdName = "*STORY";
		}

		/// <summary>
		/// Find differences of stories(floors) between original mgt file (=Hashtable, Originals) and new hashtable.
		/// </summary>
		/// <returns></returns>
		public ArrayList FindChanges()
		{
			ArrayList diffData = new ArrayList();
			// This works on Originals itself: matched stories are removed, so afterwards it holds
			// only deleted stories. A second call would report every revised story as New.
			Hashtable oldHashtable = Originals;
			for(int i=0; i<Reviseds.Count; i++)
			{
				// Story is a value type, so the cast unboxes a copy. The Flag set below reaches
				// diffData only, and Reviseds stays as read.
				Story story = (Story)Reviseds[i];
				
				// Matching uses the exact level value, so 5100.0 and 5100.001 count as different
				// stories and give one New and one Delete.
				if(oldHashtable.Contains(story.level))
				{
					if(story.CompareTo(oldHashtable[story.level])!=0)
					{
                        story.Flag = MemberStatus.Edit;
						diffData.Add(story);
					}
                    oldHashtable.Remove(story.level);
				}
				else
				{
                    story.Flag = MemberStatus.New;
                    diffData.Add(story);
				}
			}

            if (oldHashtable.Count != 0)
            {
                foreach (DictionaryEntry pair in oldHashtable)
                {
                    Story story = new Story((Story)pair.Value);
                    story.Flag = MemberStatus.Delete;
                    diffData.Add(story);
                }
            }


			return diffData;
		}

		/// <summary>
		/// Add original stories(floors) from original mgt file(s)
		/// </summary>
		/// <param name="row">one row in mgt file;
		/// i.e., 4FL   5100.00      NO</param>
		/// <param name="origiHashtable">Original hashtable which contains original data, <see cref="Originals"/></param>
        /// <returns>True or false</returns>
		protected override bool AddToOriginals(string row, ref Hashtable origiHashtable)
		{
			string delimeter = ",";
			string[] words = row.Split(delimeter.ToCharArray());
			Story story = default(Story);
            story.sName = words[0].ToString().Trim();
            story.level = double.Parse(words[1].ToString().Trim(), ExCmdDALVITIX2Rvt.Culture);
            story.bFLDIAP = words[2].ToString().Trim() == "YES";

            // Columns are name, level and a "YES"/other flag stored in bFLDIAP. Hashtable.Add
            // throws when two original stories share a level.
            origiHashtable.Add(story.level, story);
            return true;
        }

		/// <summary>
		/// Add stories(floors) from new mgt file
		/// </summary>
		/// <param name="row">one row in mgt file;
		/// i.e., 3F              4000      NO</param>
		/// <param name="origiArraylist">Original arraylist which contains original data, <see cref="Reviseds"/></param>
        /// <returns>True or false</returns>
		protected override bool AddToReviseds(string row, ref ArrayList origiArraylist)
		{
			string delimeter = ",";
			string[] words = row.Split(delimeter.ToCharArray());
			Story story = default(Story);
            story.sName = words[0].ToString().Trim();
            story.level = double.Parse(words[1].ToString().Trim(), ExCmdDALVITIX2Rvt.Culture);
            story.bFLDIAP = words[2].ToString().Trim() == "YES";

            // Revised stories keep file order, and repeated levels are not rejected here.
            origiArraylist.Add(story);
            return true;
        }
	}
}
