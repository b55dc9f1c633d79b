/*
 * Builds a record that pairs iNo and a group with a six-character flag string for Dx, Dy, Dz, Rx,
 * Ry, Rz, and sorts records by ascending iNo.
 */
namespace Gen
{
    using System;
    using System.Text;

    /// <summary>
    /// 拘束コマンドを定義するための構造体
    /// </summary>
    internal struct Constraint : IComparable
    {
        public int iNo;
        public string constraint;
        public string group;

        /// <summary>
        /// コンストラクタ 
        /// </summary>
        public Constraint(int iNo, int Dx, int Dy, int Dz, int Rx, int Ry, int Rz, string group)
        {
            this.iNo = iNo;
            this.group = group;

            // Every flag starts as '1' and each argument equal to 0 turns its own position to '0',
            // so Dz=0 with Rz=0 gives "110110"; any nonzero value, negative included, leaves '1'.
            StringBuilder sbB = new StringBuilder("111111");
            if (Dx == 0) sbB.Replace('1', '0', 0, 1);
            if (Dy == 0) sbB.Replace('1', '0', 1, 1);
            if (Dz == 0) sbB.Replace('1', '0', 2, 1);
            if (Rx == 0) sbB.Replace('1', '0', 3, 1);
            if (Ry == 0) sbB.Replace('1', '0', 4, 1);
            if (Rz == 0) sbB.Replace('1', '0', 5, 1);

            this.constraint = sbB.ToString();
        }

        public int CompareTo(object obj)
        {
            Constraint buf = (Constraint)obj;

            if (this.iNo < buf.iNo)
                return -1;
            else if (this.iNo == buf.iNo)
                return 0;
            else
                return 1;

        }

    }//Constraintの終わり
}
