/*
 * A plain value record for one node: its number, three translational and three rotational values,
 * and a group name.
 */
using System.Windows.Forms;
using DALVITIX;

namespace Gen
{
    /// <summary>
    /// command CONSTRAINT : 일반 구조물 경계조건 데이터
    /// </summary>
    internal struct Spring
    {
        #region member variables

        public int iNo;
        public double SDx;
        public double SDy;
        public double SDz;
        public double SRx;
        public double SRy;
        public double SRz;
        public string group;

        #endregion

        /// <summary>
        /// Copies each argument into the field of the same name, since a struct constructor must
        /// assign all eight fields.
        /// </summary>
        public Spring(int iNo, double SDx, double SDy, double SDz,
            double SRx, double SRy, double SRz, string group)
        {
            this.iNo = iNo;
            this.group = group;
            this.SDx = SDx;
            this.SDy = SDy;
            this.SDz = SDz;
            this.SRx = SRx;
            this.SRy = SRy;
            this.SRz = SRz;
        }
    }
}
