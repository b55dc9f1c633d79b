/*
 * Parses the *MATERIAL block of an MGT text, given as an array of lines, into a dictionary of
 * Gen.Material keyed by material number. ReadMGTCmd walks the lines, starts collecting at the line
 * that begins with *MATERIAL, skips blank and ';' comment lines, stops at the next line that
 * begins with '*', and passes each data line to AddMaterial. AddMaterial splits the row on commas,
 * reads fields by position according to a data-option field, and rescales stress and weight values
 * when the static MgtCompareBase.UnitChanged flag is set. MgtCompareBase.RmgUnit and MgtUnit must
 * therefore be assigned before reading whenever that flag is true.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using DALVITIX.G2R;

namespace DALVITIX.G2R
{
	/// <summary>
	/// 재료 정보 Dictionary Class
	/// </summary>
	class GenMatlDict : Dictionary<int, Gen.Material>
	{
        /// <summary>
        /// Lines before the header are ignored. Example: ["*NODE", "1,0,0", "*MATERIAL", "; note",
        /// "1, CONC, C24, ...", "*SECTION"] sends only the "1, CONC, C24, ..." line to AddMaterial.
        /// The array is passed by ref but never reassigned.
        /// </summary>
        internal void ReadMGTCmd(ref string[] strArr)
		{
            bool bReadFile = false;
            try
            {
                string strCmd = "*MATERIAL";

                foreach (string str in strArr)
                {
                    if (string.IsNullOrWhiteSpace(str.Trim()) == false)
                    {
                        // The header test runs before the '*' test, so a later line that also
                        // starts with *MATERIAL keeps the scan going instead of ending the block.
                        if (str.Trim().StartsWith(strCmd))
                        {
                            bReadFile = true;
                        }
                        else if (bReadFile && string.IsNullOrWhiteSpace(str.Trim()) == false && !str.Trim().StartsWith(";"))
                        {
                            // Once collecting, any line starting with '*' is taken as the next
                            // command, and the scan stops there.
                            if (bReadFile == true && str.Trim().StartsWith("*"))
                                break;
                            else if (bReadFile == true)
                            {
                                AddMaterial(str);
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // The exception is written to the console and rethrown with its stack trace
                // intact. Materials added before the failing row stay in the dictionary.
                e.ToString();
                System.Console.WriteLine(e);
                throw;
            }
        }

		/// <summary>
		/// Material데이터 추가 CM2 V4.X 용으로 변환됨.
		/// </summary>
		/// <param name="row"></param>
		/// <returns></returns>
		private bool AddMaterial( string row )
		{	
			string[] revArr;
			// The split is on commas only, and each field is trimmed where it is read. A row with
			// fewer fields than the chosen layout needs throws IndexOutOfRangeException.
			revArr = row.Split( ",".ToCharArray() );

			Gen.Material mat = new Gen.Material();
			// Numbers are parsed with ExCmdDALVITIX2Rvt.Culture, so the number format follows that
			// culture rather than the thread's current culture.
			mat.iMAT = int.Parse(revArr[0].ToString().Trim(), ExCmdDALVITIX2Rvt.Culture );

			// This default is always overwritten by the switch below, because any other type text
			// throws.
			mat.type = Gen.MaterialType.CONC;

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
				default		: throw new Exception("MatrialType "+revArr[1].Trim()+" does not exist");
			}

			// Under data option 1 this name is replaced by field 12.
			mat.mName = revArr[2].Trim();

			mat.spHeat = double.Parse(revArr[3].ToString().Trim(), ExCmdDALVITIX2Rvt.Culture );
			mat.heatCo = double.Parse(revArr[4].ToString().Trim(), ExCmdDALVITIX2Rvt.Culture );
			mat.Plast = revArr[5].ToString().Trim();
			// char.Parse accepts exactly one character, so a field 6 that is empty or longer than
			// one character throws FormatException.
			mat.tUnit = char.Parse(revArr[6].ToString().Trim());

			// Only the exact text "YES" counts as true; "yes" or "Y" gives false.
			mat.bMass = (revArr[7].Trim() == "YES");

			// Field 8 is skipped, and field 9 selects the layout of the rest. Option 1 reads three
			// text fields (10-12), option 2 reads five values (10-14), and any other value reads
			// fourteen values (10-23). For example, an option-2 row needs at least 15 fields.
			mat.dataOption = int.Parse(revArr[9].ToString().Trim(), ExCmdDALVITIX2Rvt.Culture );
			if( mat.dataOption == 1 )
			{
				mat.DB = revArr[10].Trim();
				mat.name = revArr[11].Trim();
				mat.mName = revArr[12].Trim();
			}
			else if( mat.dataOption == 2	)
			{
				mat.elast = double.Parse(revArr[10].ToString().Trim(), ExCmdDALVITIX2Rvt.Culture );
				mat.poisn = double.Parse(revArr[11].ToString().Trim(), ExCmdDALVITIX2Rvt.Culture );
				mat.thermal = double.Parse(revArr[12].ToString().Trim(), ExCmdDALVITIX2Rvt.Culture );
				mat.den = double.Parse(revArr[13].ToString().Trim(), ExCmdDALVITIX2Rvt.Culture );
				mat.mass = double.Parse(revArr[14].ToString().Trim(), ExCmdDALVITIX2Rvt.Culture );
			}
			else
			{		
				mat.Ex = double.Parse(revArr[10].ToString().Trim(), ExCmdDALVITIX2Rvt.Culture );
				mat.Ey = double.Parse(revArr[11].ToString().Trim(), ExCmdDALVITIX2Rvt.Culture );
				mat.Ez = double.Parse(revArr[12].ToString().Trim(), ExCmdDALVITIX2Rvt.Culture );
				mat.Tx = double.Parse(revArr[13].ToString().Trim(), ExCmdDALVITIX2Rvt.Culture );
				mat.Ty = double.Parse(revArr[14].ToString().Trim(), ExCmdDALVITIX2Rvt.Culture );
				mat.Tz = double.Parse(revArr[15].ToString().Trim(), ExCmdDALVITIX2Rvt.Culture );
				mat.Sxy = double.Parse(revArr[16].ToString().Trim(), ExCmdDALVITIX2Rvt.Culture );
				mat.Sxz = double.Parse(revArr[17].ToString().Trim(), ExCmdDALVITIX2Rvt.Culture );
				mat.Syz = double.Parse(revArr[18].ToString().Trim(), ExCmdDALVITIX2Rvt.Culture );
				mat.Pxy = double.Parse(revArr[19].ToString().Trim(), ExCmdDALVITIX2Rvt.Culture );
				mat.Pxz = double.Parse(revArr[20].ToString().Trim(), ExCmdDALVITIX2Rvt.Culture );
				mat.Pyz = double.Parse(revArr[21].ToString().Trim(), ExCmdDALVITIX2Rvt.Culture );
				mat.den = double.Parse(revArr[22].ToString().Trim(), ExCmdDALVITIX2Rvt.Culture );
				mat.mass = double.Parse(revArr[23].ToString().Trim(), ExCmdDALVITIX2Rvt.Culture );
			}

			// Each ratio is the source factor divided by the target factor. For example, a source
			// StressRatio of 1000 and a target of 1 give stressRatio 1000, so an elast of 2.1
			// becomes 2100. poisn, thermal, mass and the T and P values are left unscaled.
			if( MgtCompareBase.UnitChanged )
			{
				UnitConvFactors sourceUnit = new UnitConvFactors( MgtCompareBase.RmgUnit.LengthUnit, MgtCompareBase.RmgUnit.ForceUnit );
				UnitConvFactors targetUnit = new UnitConvFactors( MgtCompareBase.MgtUnit.LengthUnit, MgtCompareBase.MgtUnit.ForceUnit );

				double stressRatio	= sourceUnit.StressRatio / targetUnit.StressRatio;
				double weightRatio	= sourceUnit.UnitWeightRatio / targetUnit.UnitWeightRatio;
				double areaLoadRatio = sourceUnit.AreaLoadRatio / targetUnit.AreaLoadRatio;


				mat.elast	= mat.elast * stressRatio;
				mat.den		= mat.den * weightRatio;
				// The orthotropic moduli and shear values are scaled by the area-load ratio, not
				// by the stress ratio.
				mat.Ex		= mat.Ex * areaLoadRatio;
				mat.Ey		= mat.Ey * areaLoadRatio;
				mat.Ez		= mat.Ez * areaLoadRatio;
				mat.Sxy		= mat.Sxy * areaLoadRatio;
				mat.Sxz		= mat.Sxz * areaLoadRatio;
				mat.Syz		= mat.Syz * areaLoadRatio;

				// fu, fy and fc are not parsed here, so they are scaled from whatever value the
				// new Material already holds.
				mat.fu		= mat.fu * stressRatio;
				mat.fy		= mat.fy * stressRatio;
				mat.fc		= mat.fc * stressRatio;
			}
            // A repeated material number makes Dictionary.Add throw ArgumentException, which
            // ReadMGTCmd logs and rethrows.
            Add(mat.iMAT, mat);
            return true;
		}
	}
}
