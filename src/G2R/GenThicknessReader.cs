/*
 * Parses the *THICKNESS block of an MGT line array into a dictionary of Gen.Thickness keyed by
 * thickness number. ReadMGTCmd scans from the header to the next '*' line, skipping blank and ';'
 * lines, and hands each row to AddThickness. Only VALUE-type rows are accepted. Any other type
 * throws, and that stops the whole read.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using DALVITIX.G2R;

namespace DALVITIX.G2R
{
	class GenThickDict : Dictionary<int, Gen.Thickness>
	{

		/// <summary>
		/// Read MGT contents
		/// </summary>
		internal void ReadMGTCmd(ref string[] strArr)
		{
            bool bReadFile = false;
            try
            {
                string strCmd = "*THICKNESS";

                foreach (string str in strArr)
                {
                    if (string.IsNullOrEmpty(str.Trim()) == false)
                    {
                        if (str.Trim().StartsWith(strCmd))
                        {
                            bReadFile = true;
                        }
                        else if (bReadFile && string.IsNullOrEmpty(str.Trim()) == false && !str.Trim().StartsWith(";"))
                        {
                            if (bReadFile == true && str.Trim().StartsWith("*"))
                                break;
                            else if (bReadFile == true)
                            {
                                AddThickness(str);
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                e.ToString();
                System.Console.WriteLine(e);
                throw;
            }
        }

		private bool AddThickness( string row )
		{
			string[] revArr;
			revArr = row.Split( ",".ToCharArray() );

			// Field 1 holds the thickness type, and it is compared as exact text.
			string sType = revArr[1].ToString().Trim();

			if (sType == "VALUE")
            {
				int iTh;
				bool bRCFactor;
				double dRCFactor, dValue;
				Gen.Thickness thickness;

				iTh			= int.Parse(revArr[0].ToString().Trim(), ExCmdDALVITIX2Rvt.Culture );
				// Only the exact text "YES" enables the factor.
				bRCFactor	= (revArr[2].ToString().Trim() == "YES");
				// These two fields are parsed without Trim. double.Parse with a format provider
				// accepts leading and trailing white space, so padded values still parse.
				dRCFactor	= double.Parse(revArr[3].ToString(), ExCmdDALVITIX2Rvt.Culture );
				dValue		= double.Parse(revArr[4].ToString(), ExCmdDALVITIX2Rvt.Culture );
        
				thickness = new Gen.Thickness(iTh, sType, bRCFactor, dRCFactor, dValue );
				// A duplicate thickness number makes Add throw ArgumentException.
				Add( iTh, thickness);
			}
			else
			{
				// Rethrown by ReadMGTCmd; rows after this one are not read.
				throw new Exception( "Wall is not VALUE type" );
			}

			return true;
		}
	}
}
