/*
 * Base class for reading one MGT command block twice, once from an original text and once from a
 * revised one, so subclasses can compare the two. A subclass sets m_cmdName in its constructor and
 * overrides AddToOriginals and AddToReviseds. ReadMgtOriginal then fills the Originals hashtable
 * and ReadMgtRevised fills the Reviseds list, both with the same header-to-next-'*' scan. The
 * static unit fields are shared by every reader, including GenMatlDict.AddMaterial.
 */
using System;
using System.Collections;
using DALVITIX.G2R;

namespace DALVITIX.G2R
{
	partial class MgtCompareBase
	{
		internal Hashtable Originals	= new Hashtable();
		internal ArrayList Reviseds		= new ArrayList();
		internal Hashtable OrgDeepCopy	= new Hashtable();
		protected string m_cmdName		= "";
		public static UnitConvFactors UnitFactor;
		public static MgtUnit MgtUnit;
		public static MgtUnit RmgUnit;
		/// <summary>
		/// When true, GenMatlDict.AddMaterial converts from RmgUnit to MgtUnit.
		/// </summary>
		public static bool UnitChanged = false;

		public MgtCompareBase()
		{}

		public Hashtable ReadMgtOriginal( ref string[] strArr )
		{
			// Clearing first makes a second call replace the earlier results instead of adding to
			// them. The returned table is the Originals field itself.
			Originals.Clear();
			bool bReadFile = false;
			try
			{
				foreach (string str in strArr)
				{
					if( str.Trim().Length == 0 )
						continue;

					if ( str.Trim().StartsWith(m_cmdName) )
					{
						bReadFile = true;
					}
					else if ( bReadFile && str.Trim().Length != 0 && !str.Trim().StartsWith(";") )
					{
						// The first '*' line after the header ends the block.
						if( bReadFile == true && str.Trim().StartsWith("*" ) )
							break;
						else if( bReadFile )
							AddToOriginals(str, ref Originals);
					}
				}
			}
			catch( System.Exception excpt )
			{
				excpt.ToString();
				System.Console.WriteLine( excpt );
				throw;
			}

			return Originals;
		}

		public ArrayList ReadMgtRevised( ref string[] strArr )
		{
			// Reviseds is cleared so that repeated reads do not accumulate rows.
			Reviseds.Clear();
			bool bReadFile = false;
			try
			{
				foreach (string str in strArr)
				{
					if( str.Trim().Length == 0 )
						continue;

					if ( str.Trim().StartsWith(m_cmdName) )
					{
						bReadFile = true;
					}
					else if ( bReadFile && str.Trim().Length != 0 && !str.Trim().StartsWith(";") )
					{
						// Next command begins with '*' 
						if( bReadFile == true && str.Trim().StartsWith("*" ) )
							break;
						else if( bReadFile )
							AddToReviseds(str, ref Reviseds);
					}
				}
			}
			catch( System.Exception excpt )
			{
				excpt.ToString();
				System.Console.WriteLine( excpt );
				throw;
			}

			return Reviseds;
		}


		/// <summary>
		/// The base hooks add nothing. Without an override, the reads return empty collections.
		/// </summary>
		protected virtual bool AddToOriginals( string row, ref Hashtable origiHashtable ){return true;}
		protected virtual bool AddToReviseds( string row, ref ArrayList origiArraylist ){return true;}
		protected virtual bool DeepCopy(){return true;}
	}
}
