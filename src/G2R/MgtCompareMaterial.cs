/*
 * Compares the *MATERIAL block of an original and a revised MGT text. AddToOriginals parses each
 * row into Gen.Material, using the same field layout as GenMatlDict but without unit conversion,
 * and keys it by material number. FindChanges walks Reviseds against Originals and returns Edit,
 * New and Delete entries. It removes matched entries from Originals as it goes.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using DALVITIX.G2R;

namespace DALVITIX.G2R
{
	class MgtCompareMaterial : MgtCompareBase
	{
		public MgtCompareMaterial()
		{
			m_cmdName = "*MATERIAL";
		}

		/// <summary>
		/// Example: with originals {1, 2} and a revised list [1 with changed data, 3], the result
		/// is [1 Edit, 3 New, 2 Delete]. Afterwards Originals holds only 2.
		/// </summary>
		public ArrayList FindChanges()
		{
			ArrayList changedMatList	= new ArrayList();

			Hashtable rmgOrigi = Originals;
			for (int i = 0; i < Reviseds.Count; i++)
			{
				Gen.Material reviMat		= (Gen.Material)Reviseds[i];
				if( rmgOrigi.Contains( reviMat.iMAT ) )
				{
					// Same Matching Existing
					if ( reviMat.CompareTo((Gen.Material)(rmgOrigi[ reviMat.iMAT ])) != 0 ){
						// A non-zero CompareTo result means the material data differs.
						reviMat.Flag = Gen.MemberStatus.Edit;
						changedMatList.Add( reviMat );
					}
					// Removing the match leaves only unmatched originals for the delete pass.
					rmgOrigi.Remove( reviMat.iMAT );
				}
				else
				{
					// New
					reviMat.Flag = Gen.MemberStatus.New;
					changedMatList.Add( reviMat );
				}
			}

			if(rmgOrigi.Count != 0)
			{	// Delete Kcm2 Elements
				Gen.Material	orgMat;
				foreach( DictionaryEntry de in rmgOrigi ) 
				{
					// A new Material is built from the stored one, and that new object carries the
					// Delete flag.
					orgMat = new Gen.Material((Gen.Material)de.Value);
					orgMat.Flag = Gen.MemberStatus.Delete;
					changedMatList.Add( orgMat );
				}
			}
			return changedMatList;
		}


		protected override bool AddToOriginals( string row, ref Hashtable origiHashtable )
		{
			string [] revArr		= row.Split( ",".ToCharArray() );

			Gen.Material mat		= new Gen.Material();
			mat.iMAT				= int.Parse(revArr[0].ToString().Trim(), ExCmdDALVITIX2Rvt.Culture);
			mat.type				= Gen.MaterialType.CONC;

			switch(revArr[1].Trim()) 
			{
				case "CONC" : mat.type = Gen.MaterialType.CONC;
					break;
				case "SRC"	: mat.type = Gen.MaterialType.SRC;
					break;
				case "STEEL": mat.type = Gen.MaterialType.STEEL;
					break;
				case "USER" : mat.type = Gen.MaterialType.USER;
					break;
				// An unknown type text throws, and ReadMgtOriginal logs and rethrows the
				// exception.
				default		: throw new Exception("MatrialType "+revArr[1].Trim()+" does not exist");
			}
			mat.mName					= revArr[2].Trim();
			mat.spHeat					= double.Parse(revArr[3].ToString().Trim(), ExCmdDALVITIX2Rvt.Culture);
			mat.heatCo					= double.Parse(revArr[4].ToString().Trim(), ExCmdDALVITIX2Rvt.Culture);
			mat.Plast					= revArr[5].ToString().Trim();
			mat.tUnit					= char.Parse(revArr[6].ToString().Trim());
			mat.bMass					= (revArr[7].Trim() == "YES");

			// Option 1 reads text fields 10-12, option 2 reads values 10-14, and any other value
			// reads values 10-23.
			mat.dataOption = int.Parse(revArr[9].ToString().Trim(), ExCmdDALVITIX2Rvt.Culture);
			if( mat.dataOption == 1 )
			{
				mat.DB				= revArr[10].Trim();
				mat.name			= revArr[11].Trim();
				mat.mName			= revArr[12].Trim();
			}
			else if( mat.dataOption == 2	)
			{
				mat.elast			= double.Parse(revArr[10].ToString().Trim(), ExCmdDALVITIX2Rvt.Culture);
				mat.poisn			= double.Parse(revArr[11].ToString().Trim(), ExCmdDALVITIX2Rvt.Culture);
				mat.thermal			= double.Parse(revArr[12].ToString().Trim(), ExCmdDALVITIX2Rvt.Culture);
				mat.den				= double.Parse(revArr[13].ToString().Trim(), ExCmdDALVITIX2Rvt.Culture);
				mat.mass			= double.Parse(revArr[14].ToString().Trim(), ExCmdDALVITIX2Rvt.Culture);
			}
			else
			{		
				mat.Ex	= double.Parse(revArr[10].ToString().Trim(), ExCmdDALVITIX2Rvt.Culture);
				mat.Ey	= double.Parse(revArr[11].ToString().Trim(), ExCmdDALVITIX2Rvt.Culture);
				mat.Ez	= double.Parse(revArr[12].ToString().Trim(), ExCmdDALVITIX2Rvt.Culture);
				mat.Tx	= double.Parse(revArr[13].ToString().Trim(), ExCmdDALVITIX2Rvt.Culture);
				mat.Ty	= double.Parse(revArr[14].ToString().Trim(), ExCmdDALVITIX2Rvt.Culture);
				mat.Tz	= double.Parse(revArr[15].ToString().Trim(), ExCmdDALVITIX2Rvt.Culture);
				mat.Sxy = double.Parse(revArr[16].ToString().Trim(), ExCmdDALVITIX2Rvt.Culture);
				mat.Sxz = double.Parse(revArr[17].ToString().Trim(), ExCmdDALVITIX2Rvt.Culture);
				mat.Syz = double.Parse(revArr[18].ToString().Trim(), ExCmdDALVITIX2Rvt.Culture);
				mat.Pxy = double.Parse(revArr[19].ToString().Trim(), ExCmdDALVITIX2Rvt.Culture);
				mat.Pxz = double.Parse(revArr[20].ToString().Trim(), ExCmdDALVITIX2Rvt.Culture);
				mat.Pyz = double.Parse(revArr[21].ToString().Trim(), ExCmdDALVITIX2Rvt.Culture);
				mat.den = double.Parse(revArr[22].ToString().Trim(), ExCmdDALVITIX2Rvt.Culture);
				mat.mass= double.Parse(revArr[23].ToString().Trim(), ExCmdDALVITIX2Rvt.Culture);
			}
			// A repeated material number throws ArgumentException.
			origiHashtable.Add(mat.iMAT, mat );
			return true;
		}

		protected override bool AddToReviseds( string row, ref ArrayList origiArraylist )
		{
			return true;
		}
	}
}
