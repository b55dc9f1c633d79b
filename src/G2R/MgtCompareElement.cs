/*
 * Compares the *ELEMENT block of an original and a revised MGT text and returns the changed
 * elements with a status flag. FindChanges marks a revised element Edit when its own data differs
 * from the original with the same number. It also marks it Edit when the data is equal but its
 * section (for SB-shaped frames) or its thickness (for walls and plates) changed in the
 * ImptDatabase dictionaries. Numbers missing from the originals become New, and originals left
 * unmatched are added as Delete copies. ReadMgtOriginal, ReadMgtRevised and the ImptDatabase loads
 * must come before FindChanges, which removes matched entries from Originals.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using DALVITIX.G2R;

namespace DALVITIX.G2R
{
	class MgtCompareElement : MgtCompareBase
	{
		/// <summary>
		/// Distinct property numbers (iPRO) of the original elements, rebuilt on each DeepCopy
		/// call.
		/// </summary>
		public Hashtable UsedSectionList
		{
			get{ return m_UsedSectionList; }
			set{ m_UsedSectionList = value; }
		}
		private Hashtable	 m_UsedSectionList	= new Hashtable();
	

		public MgtCompareElement()
		{
			m_cmdName = "*ELEMENT";
		}

		public ArrayList FindChanges()
		{
			// 원본 Output File을 보존하기 위해서...
			// Deep Copy를 위한 부분으로 확장의 용이성을 위해 컴포지트 패턴으로 고려해 볼 수도 있음.

			DeepCopy();

			// The lookups below index these dictionaries directly, so every property number they
			// need must be present.
			GenSectDict	secOrd		= ImptDatabase.OriginalSections;
			GenSectDict	secRev		= ImptDatabase.RevisedSections;
			GenThickDict thickOrd	= ImptDatabase.OriginalThicknesses;
			GenThickDict thickRev	= ImptDatabase.RevisedThicknesses;

			ArrayList changedElmList	= new ArrayList();
			Hashtable changedElmTable	= new Hashtable();

			// This is the same object as Originals, not a copy. The removals below empty Originals
			// itself, which is why DeepCopy takes its snapshot first.
			Hashtable rmgOrigi = Originals;
			for (int i = 0; i < Reviseds.Count; i++)
			{
				Gen.MGTElement	reviEle		= (Gen.MGTElement)Reviseds[i];
                Gen.MGTElement orgEle;

				if( rmgOrigi.Contains( reviEle.iEL ) )
				{
					// Same Matching Existing
					orgEle = (Gen.MGTElement)rmgOrigi[ reviEle.iEL ];

					
					// A non-zero CompareTo1 result means the element's own fields differ, and that
					// alone is enough for Edit.
					if ( reviEle.CompareTo1(orgEle) != 0 ){
                        reviEle.Flag = Gen.MemberStatus.Edit;
                        changedElmList.Add(reviEle);
                        changedElmTable.Add(reviEle.iEL, reviEle);
                    }else{
                        // For these frame types, an unchanged element is still Edit when its
                        // revised section has shape "SB" and compares unequal to the original
                        // section of the same number. A property number missing from either
                        // dictionary throws KeyNotFoundException.
                        if(reviEle.type == Gen.ElementType.BEAM ||reviEle.type == Gen.ElementType.COLUMN || reviEle.type == Gen.ElementType.BRACE)
                        {
                            Gen.Section rSec = secRev[reviEle.iPRO];
                            if (rSec.shape == "SB")
                            {
                                if (rSec.CompareTo(secOrd[reviEle.iPRO]) != 0)
                                {
                                    reviEle.Flag = Gen.MemberStatus.Edit;
                                    changedElmList.Add(reviEle);
                                    changedElmTable.Add(reviEle.iEL, reviEle);
                                }
                            }
                        }else if(reviEle.type == Gen.ElementType.WALL || reviEle.type == Gen.ElementType.PLATE)
                        {
                            // consider thickness
                            bool t_isO = thickOrd.ContainsKey(reviEle.iPRO);
                            // Thickness is present in both and different gives Edit, and present
                            // only in the revised data gives Edit. Present only in the original,
                            // or in neither, leaves the element unchanged.
                            bool t_isR = thickRev.ContainsKey(reviEle.iPRO);
                            if (t_isO && t_isR)
                            {
                                Gen.Thickness t_o = thickOrd[reviEle.iPRO];
                                Gen.Thickness t_r = thickRev[reviEle.iPRO];
                                if(t_o.CompareTo(t_r) != 0)
                                {
                                    reviEle.Flag = Gen.MemberStatus.Edit;
                                    changedElmList.Add(reviEle);
                                    changedElmTable.Add(reviEle.iEL, reviEle);
                                }
                            }else if(!t_isO && t_isR){
                                reviEle.Flag = Gen.MemberStatus.Edit;
                                changedElmList.Add(reviEle);
                                changedElmTable.Add(reviEle.iEL, reviEle);
                            }
                        }
                    }
                    // After the loop, only originals with no revised counterpart remain.
                    rmgOrigi.Remove( reviEle.iEL );
				}
				else
				{
					// New
					reviEle.Flag = Gen.MemberStatus.New;
					// changedElmTable is keyed by element number, so two changed entries with the
					// same iEL make Add throw ArgumentException.
					changedElmList.Add(reviEle);
					changedElmTable.Add( reviEle.iEL, reviEle );
				}
			}

			// A new MGTElement is built from each leftover original and carries the Delete flag,
			// so the object held in Originals is not the one flagged.
			if(rmgOrigi.Count != 0)
			{	// Delete Kcm2 Elements
				Gen.MGTElement	orgEle;
				foreach( DictionaryEntry de in rmgOrigi ) 
				{
					orgEle = new Gen.MGTElement((Gen.MGTElement)de.Value);
					orgEle.Flag = Gen.MemberStatus.Delete;
					changedElmList.Add( orgEle );
					changedElmTable.Add( orgEle.iEL, orgEle );
				}
			}
			// Edit and New entries follow the revised file order, and Delete entries follow, in
			// the hashtable's enumeration order.
			return changedElmList;
		}

		/// <summary>
		/// Copies each original into OrgDeepCopy with the Original flag and records every distinct
		/// iPRO. Both branches of the check avoid adding a key twice.
		/// </summary>
		protected override bool DeepCopy()
		{
			OrgDeepCopy.Clear();
			m_UsedSectionList.Clear();
			if( Originals.Count != 0 ) 
			{
				foreach( DictionaryEntry de in Originals ) 
				{
					Gen.MGTElement orgEle	= new Gen.MGTElement( (Gen.MGTElement)de.Value);
					orgEle.Flag			= Gen.MemberStatus.Original;
					OrgDeepCopy.Add(orgEle.iEL, orgEle);

					if( m_UsedSectionList.Count == 0)
						m_UsedSectionList.Add(orgEle.iPRO, orgEle.iPRO);
					else if( !m_UsedSectionList.Contains(orgEle.iPRO) )
						m_UsedSectionList.Add(orgEle.iPRO, orgEle.iPRO);
				}		
			}
			return true;
		}


		/// <summary>
		/// Field layout: 0 element number, 1 type, 2 material, 3 property, 4 and 5 first two nodes.
		/// For PLATE and WALL, 6 and 7 are nodes three and four and 8 is the subtype. Other type
		/// texts leave type at the element's default value.
		/// </summary>
		protected override bool AddToOriginals( string row, ref Hashtable origiHashtable )
		{
			string [] revArr		= row.Split( ",".ToCharArray() );

			Gen.MGTElement ele = new Gen.MGTElement();
			ele.iEL		= int.Parse(revArr[0].ToString().Trim(), ExCmdDALVITIX2Rvt.Culture);
			string eType	= revArr[1].ToString().Trim();
			if(eType == "BEAM"){ele.type = Gen.ElementType.BEAM;}
			else if( eType == "TRUSS" ){ele.type = Gen.ElementType.TRUSS;}
            else if( eType == "PLATE" )
            {
				ele.type = Gen.ElementType.PLATE;
				ele.iN3		= int.Parse(revArr[6].ToString().Trim(), ExCmdDALVITIX2Rvt.Culture);
				ele.iN4		= int.Parse(revArr[7].ToString().Trim(), ExCmdDALVITIX2Rvt.Culture);
				ele.iSUB	= int.Parse(revArr[8].ToString().Trim(), ExCmdDALVITIX2Rvt.Culture);
			}
            else if( eType == "WALL")
            {
				ele.type	= Gen.ElementType.WALL;
				ele.iN3		= int.Parse(revArr[6].ToString().Trim(), ExCmdDALVITIX2Rvt.Culture);
				ele.iN4		= int.Parse(revArr[7].ToString().Trim(), ExCmdDALVITIX2Rvt.Culture);
				ele.iSUB	= int.Parse(revArr[8].ToString().Trim(), ExCmdDALVITIX2Rvt.Culture);
			}
			ele.iMAT	= int.Parse(revArr[2].ToString().Trim(), ExCmdDALVITIX2Rvt.Culture);
			ele.iPRO	= int.Parse(revArr[3].ToString().Trim(), ExCmdDALVITIX2Rvt.Culture);
			ele.iN1		= int.Parse(revArr[4].ToString().Trim(), ExCmdDALVITIX2Rvt.Culture);
			ele.iN2		= int.Parse(revArr[5].ToString().Trim(), ExCmdDALVITIX2Rvt.Culture);
			// The test relies on the declaration order of Gen.ElementType: only types declared
			// before TENSTR read an angle from field 6.
			if( ele.type < Gen.ElementType.TENSTR ) // have angle
				ele.angle	= double.Parse(revArr[6].ToString().Trim(), ExCmdDALVITIX2Rvt.Culture);

			// A repeated element number throws ArgumentException.
			origiHashtable.Add(ele.iEL, ele );
			return true;
		}


		/// <summary>
		/// Parses exactly as AddToOriginals, but appends to a list, so file order is kept and
		/// repeated numbers are not rejected.
		/// </summary>
		protected override bool AddToReviseds( string row, ref ArrayList origiArraylist )
		{
			string [] revArr		= row.Split( ",".ToCharArray() );

			Gen.MGTElement ele = new Gen.MGTElement();
			ele.iEL		= int.Parse(revArr[0].ToString().Trim(), ExCmdDALVITIX2Rvt.Culture);
			string eType	= revArr[1].ToString().Trim();
			if(eType == "BEAM"){ele.type = Gen.ElementType.BEAM;}
			else if( eType == "TRUSS" ){ele.type = Gen.ElementType.TRUSS;}
            else if (eType == "PLATE")
            {
				ele.type	= Gen.ElementType.PLATE;
				ele.iN3		= int.Parse(revArr[6].ToString().Trim(), ExCmdDALVITIX2Rvt.Culture);
				ele.iN4		= int.Parse(revArr[7].ToString().Trim(), ExCmdDALVITIX2Rvt.Culture);
				ele.iSUB	= int.Parse(revArr[8].ToString().Trim(), ExCmdDALVITIX2Rvt.Culture);
			}
            else if( eType == "WALL")
            {
				ele.type	= Gen.ElementType.WALL;
				ele.iN3		= int.Parse(revArr[6].ToString().Trim(), ExCmdDALVITIX2Rvt.Culture);
				ele.iN4		= int.Parse(revArr[7].ToString().Trim(), ExCmdDALVITIX2Rvt.Culture);
				ele.iSUB	= int.Parse(revArr[8].ToString().Trim(), ExCmdDALVITIX2Rvt.Culture);
			}
			ele.iMAT	= int.Parse(revArr[2].ToString().Trim(), ExCmdDALVITIX2Rvt.Culture);
			ele.iPRO	= int.Parse(revArr[3].ToString().Trim(), ExCmdDALVITIX2Rvt.Culture);
			ele.iN1		= int.Parse(revArr[4].ToString().Trim(), ExCmdDALVITIX2Rvt.Culture);
			ele.iN2		= int.Parse(revArr[5].ToString().Trim(), ExCmdDALVITIX2Rvt.Culture);
			if( ele.type < Gen.ElementType.TENSTR ) // have angle
				ele.angle	= double.Parse(revArr[6].ToString().Trim(), ExCmdDALVITIX2Rvt.Culture);
			origiArraylist.Add( ele );
			return true;
		}
	}
}
