/*
 * Parses the *SECTION block of an MGT line array into a dictionary of Gen.Section keyed by section
 * number. The scan is the same as in the material reader: it starts at the *SECTION header, skips
 * blank and ';' lines, stops at the next '*' line, and sends each data row to AddSection.
 * AddSection reads fields by position, and field 13 chooses between a database reference and ten
 * numeric dimensions. Because blank lines are tested on trimmed text, whitespace-only lines are
 * skipped as well.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using DALVITIX.G2R;

namespace DALVITIX.G2R
{
	/// <summary>
	/// 단면 정보 Dictionary Class
	/// </summary>
	class GenSectDict : Dictionary<int, Gen.Section>
	{
		/// <summary>
		/// Read MGT contents
		/// </summary>
		internal void ReadMGTCmd(ref string[] strArr)
		{
            bool bReadFile = false;
            try
            {
                string strCmd = "*SECTION";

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
                            // A line starting with '*' after the header ends the block; a later
                            // line starting with *SECTION only re-sets the flag.
                            if (bReadFile == true && str.Trim().StartsWith("*"))
                                break;
                            else if (bReadFile == true)
                            {
                                AddSection(str);
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Logs and rethrows; sections added before the bad row remain in the dictionary.
                e.ToString();
                System.Console.WriteLine(e);
                throw;
            }
        }

		/// <summary>
		/// Fields 3 to 9 are not read, and offset is always left empty.
		/// </summary>
		private bool AddSection( string row )
		{
			string [] revArr = row.Split( ",".ToCharArray() );

			Gen.Section sect = new Gen.Section();

			sect.iSEC	= int.Parse(revArr[0].ToString().Trim(), ExCmdDALVITIX2Rvt.Culture );
			// Enum.Parse is called without ignoreCase, so the type text must match a
			// Gen.SectionType name exactly or ArgumentException is thrown.
			sect.type	= (Gen.SectionType)Enum.Parse( typeof(Gen.SectionType), revArr[1].ToString().Trim() );
			sect.sName	= revArr[2].Trim();

            sect.offset = string.Empty;
            // Only the exact text "YES" sets these flags.
            sect.bSD = (revArr[10].Trim() == "YES");
			sect.bWE	= (revArr[11].Trim() == "YES");

			sect.shape	= revArr[12].Trim();

			// An opCode of 1 reads a database name and section name from fields 14 and 15. Any
			// other value reads ten dimensions from fields 14 to 23, so such a row needs at least
			// 24 fields. The opCode itself is not stored on the section.
			int opCode	= int.Parse(revArr[13].ToString().Trim(), ExCmdDALVITIX2Rvt.Culture );
			if( opCode == 1 )
			{
				sect.DB		= revArr[14].Trim();
				sect.name	= revArr[15].Trim();
			}
			else
			{
				sect.D1 = double.Parse(revArr[14].ToString().Trim(), ExCmdDALVITIX2Rvt.Culture );
				sect.D2 = double.Parse(revArr[15].ToString().Trim(), ExCmdDALVITIX2Rvt.Culture );
				sect.D3 = double.Parse(revArr[16].ToString().Trim(), ExCmdDALVITIX2Rvt.Culture );
				sect.D4 = double.Parse(revArr[17].ToString().Trim(), ExCmdDALVITIX2Rvt.Culture );
				sect.D5 = double.Parse(revArr[18].ToString().Trim(), ExCmdDALVITIX2Rvt.Culture );
				sect.D6 = double.Parse(revArr[19].ToString().Trim(), ExCmdDALVITIX2Rvt.Culture );
				sect.D7 = double.Parse(revArr[20].ToString().Trim(), ExCmdDALVITIX2Rvt.Culture );
				sect.D8 = double.Parse(revArr[21].ToString().Trim(), ExCmdDALVITIX2Rvt.Culture );
				sect.D9 = double.Parse(revArr[22].ToString().Trim(), ExCmdDALVITIX2Rvt.Culture );
				sect.D10 = double.Parse(revArr[23].ToString().Trim(), ExCmdDALVITIX2Rvt.Culture );
			}
			// A duplicate section number throws ArgumentException.
			Add( sect.iSEC, sect );

			return true;
		}
	}
}
