using System;
using System.Collections;
using System.Windows.Forms;
using System.Globalization;
using Gen;


namespace DALVITIX.G2R
{
	/// <summary>
	/// Compare Nodes from two mgt input files.
	/// </summary>
	class MgtCompareNode : MgtCompareBase
	{
		public MgtCompareNode()
		{
			m_cmdName = "*NODE";
		}

		/// <summary>
		/// Find differences of nodal coordinates between original mgt input(=Hashtable, Originals) and new hashtable.
		/// </summary>
		/// <returns></returns>
		public ArrayList FindChanges()
		{
            // Must run before the loop below, because the loop removes matched entries from
            // Originals and OrgDeepCopy is rebuilt from whatever Originals holds at call time.
            DeepCopy();

			ArrayList diffData = new ArrayList();
			// This is the Originals table itself, not a copy, so every Remove below also shrinks
			// Originals.
			Hashtable oldHashtable = Originals;
			for(int i=0; i<Reviseds.Count; i++)
			{
				MGTNode node = (MGTNode)Reviseds[i];
				
				if(oldHashtable.Contains(node.iNo))
				{
                    // Nodes with equal data are neither reported nor flagged.
                    if (!node.Equals(oldHashtable[node.iNo]))
                    {
                        node.Flag = MemberStatus.Edit;
                        diffData.Add(node);
                    }
                    // Removing each matched number leaves only nodes that are missing from the
                    // revised input, which the pass below reports as deletions.
                    oldHashtable.Remove(node.iNo);
                }
				else
				{
                    node.Flag = MemberStatus.New;
                    diffData.Add(node);
				}
			}

            // Deleted nodes come out in Hashtable enumeration order, not in file order.
            if (oldHashtable.Count != 0)
            {
                foreach (DictionaryEntry pair in oldHashtable)
                {
                    MGTNode node = new MGTNode((MGTNode)pair.Value);
                    node.Flag = MemberStatus.Delete;
                    diffData.Add(node);
                }
            }

			return diffData;
		}

        /// <summary>
        /// Clearing first keeps a second call from throwing on a duplicate key in Add; every entry
        /// is flagged Original.
        /// </summary>
        protected override bool DeepCopy()
        {
            OrgDeepCopy.Clear();
            if(Originals.Count != 0)
            {
                foreach (DictionaryEntry pair in Originals)
                {
                    var node = new MGTNode((MGTNode)pair.Value);
					node.Flag = MemberStatus.Original;
                    OrgDeepCopy.Add(node.iNo, node);
                }
            }
            return true;
        }

		/// <summary>
		/// Add original nodal coordinates from original mgt file(files)
		/// </summary>
		/// <param name="row">one row in original mgt file;
		/// i.e., 1     999990.00,        0.00,     -999.99</param>
		/// <param name="origiHashtable">Original hashtable which contains original data, <see cref="Originals"/></param>
		/// <returns>True or false</returns>
		protected override bool AddToOriginals(string row, ref Hashtable origiHashtable)
		{
			string delimeter = ",";
			string[] words = row.Split(delimeter.ToCharArray());
			MGTNode node = default(MGTNode);
            // Fields 0 to 3 are node number, x, y, z; a row with fewer than four comma fields
            // throws IndexOutOfRangeException. The fixed en-US culture makes '.' the decimal
            // separator whatever the machine culture is.
            node.iNo = int.Parse(words[0].ToString().Trim(), new CultureInfo("en-US"));
            node.cx = double.Parse(words[1].ToString().Trim(), new CultureInfo("en-US"));
            node.cy = double.Parse(words[2].ToString().Trim(), new CultureInfo("en-US"));
            node.cz = double.Parse(words[3].ToString().Trim(), new CultureInfo("en-US"));
			// A repeated node number makes Add throw ArgumentException.
			origiHashtable.Add(node.iNo, node);

            return true;
        }

		/// <summary>
		/// Add nodal coordinates from new mgt file
		/// </summary>
		/// <param name="row">one row in mgt file;
		/// i.e., 1     999990.00,        0.00,     -999.99</param>
		/// <param name="origiArraylist">Original arraylist which contains original data, <see cref="Reviseds"/></param>
        /// <returns>True or false</returns>
		protected override bool AddToReviseds(string row, ref ArrayList origiArraylist)
		{
			string delimeter = ",";
			string[] words = row.Split(delimeter.ToCharArray());
			MGTNode node = default(MGTNode);
            node.iNo = int.Parse(words[0].ToString().Trim(), new CultureInfo("en-US"));
            node.cx = double.Parse(words[1].ToString().Trim(), new CultureInfo("en-US"));
            node.cy = double.Parse(words[2].ToString().Trim(), new CultureInfo("en-US"));
            node.cz = double.Parse(words[3].ToString().Trim(), new CultureInfo("en-US"));


            // UnitChanged is read while each row is parsed, so it only takes effect if the unit
            // rows were handled before these node rows.
            if (UnitChanged == true)
            {
                // unit conversion
                var orgUnitFactor = new UnitConvFactors(RmgUnit.LengthUnit, RmgUnit.ForceUnit);
                var mgtUnitFactor = new UnitConvFactors(MgtUnit.LengthUnit, MgtUnit.ForceUnit);

                // calculate conversion units
                var LengthFactor = orgUnitFactor.LengthRatio / mgtUnitFactor.LengthRatio;

                // Only length matters for coordinates. If the original LengthRatio were 1000 and
                // the revised one 1, the factor is 1000 and cx 2.5 becomes 2500.
                node.cx *= LengthFactor;
                node.cy *= LengthFactor;
                node.cz *= LengthFactor;

            }

            origiArraylist.Add(node);
            
            return true;
        }
	}
}
