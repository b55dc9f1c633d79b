/*
 * Parses *MEMBER rows into NorbeviaMember values, each holding a key, a primary element number, a
 * reserve flag and the sub-element numbers from field 3 onward. Original rows go into Originals
 * keyed by primary element. Revised rows are appended to Reviseds and also recorded in
 * DiffMemberList by primary element.
 */
using System;
using System.Collections;
using System.Windows.Forms;


namespace DALVITIX.G2R
{
    /// <summary>
    /// Being a struct, copies of this value share the same subElmList ArrayList, so adding through
    /// one copy shows in every copy.
    /// </summary>
    struct NorbeviaMember
    {
        public int      iKey;
		public int 		iPrimElmNo;
		public bool		bReserv;
		public ArrayList subElmList;

		/// <summary>
		/// The readers overwrite iPrimElmNo with field 1 right after construction.
		/// </summary>
		public NorbeviaMember( int no)
		{
			iKey			= 0;
			iPrimElmNo	= no;
			bReserv		= false;
			subElmList	= new ArrayList();
		}

		public void AddSubEleList( int no)
		{
			subElmList.Add(no);
		}
	
	}

	class MgtCompareMember : MgtCompareBase
	{
		public Hashtable DiffMemberList
		{
			get{ return m_DiffMemberList; }
		}
		private Hashtable m_DiffMemberList = new Hashtable();

	
		public MgtCompareMember()
		{
			m_cmdName = "*MEMBER";
		}

		protected override bool AddToOriginals( string row, ref Hashtable origiHashtable )
		{
			string [] revArr	= row.Split( ",".ToCharArray() );

			NorbeviaMember ele	=new NorbeviaMember( int.Parse(revArr[0].ToString().Trim(), ExCmdDALVITIX2Rvt.Culture) );
            ele.iKey        = int.Parse(revArr[0].ToString().Trim(), ExCmdDALVITIX2Rvt.Culture);
			ele.iPrimElmNo  = int.Parse(revArr[1].ToString().Trim(), ExCmdDALVITIX2Rvt.Culture);
			// Anything other than the exact text "NO" counts as reserved, including an empty
			// field.
			ele.bReserv		= !(revArr[2].ToString().Trim() == "NO");

			// 아래의 형식은 배열을 분석하지 않고 바로 리스트에 집어 넣는다.
			for (int i = 3; i < revArr.Length; i++)
			{
				// Every field from index 3 on must be an integer, so a trailing comma leaves an
				// empty field and throws FormatException. Example: "5, 12, NO, 13, 14" gives key
				// 5, primary element 12, reserved false and sub-elements [13, 14].
				int subEle	= int.Parse(revArr[i].ToString().Trim(), ExCmdDALVITIX2Rvt.Culture);
				ele.AddSubEleList(subEle);
			}
			// A repeated primary element number throws ArgumentException.
			origiHashtable.Add( ele.iPrimElmNo, ele );
			return true;
		}

		
		protected override bool AddToReviseds( string row, ref ArrayList RevArraylist )
		{
			string [] revArr	= row.Split( ",".ToCharArray() );

			int iPrimEleNo = int.Parse(revArr[0].ToString().Trim(), ExCmdDALVITIX2Rvt.Culture);
			NorbeviaMember ele		= new NorbeviaMember( iPrimEleNo );
            ele.iKey = int.Parse(revArr[0].ToString().Trim(), ExCmdDALVITIX2Rvt.Culture);
			ele.iPrimElmNo	= int.Parse(revArr[1].ToString().Trim(), ExCmdDALVITIX2Rvt.Culture);
			ele.bReserv	= !(revArr[2].ToString().Trim() == "NO");

			for (int i = 3; i < revArr.Length; i++)
			{
				int subEle	= int.Parse(revArr[i].ToString().Trim(), ExCmdDALVITIX2Rvt.Culture);
				ele.AddSubEleList(subEle);
			}
			// Field 2 has already been read, so this condition holds for every row that gets here.
			// A repeated primary element makes DiffMemberList.Add throw.
			if( revArr.Length > 2 )
			{
				m_DiffMemberList.Add(ele.iPrimElmNo, ele);
			}
			RevArraylist.Add( ele );
			return true;
		}
	}
}
