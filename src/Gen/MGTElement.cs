/*
 * Holds one element row: its number, material, property, node numbers and extra integers. It gives
 * two orderings: CompareTo uses only the type and the node numbers, so that lookups need not know
 * the element number. CompareTo1 adds material, property and angle, so that two rows on the same
 * nodes can be found to differ.
 */
using System;

namespace Gen
{
    // one *ELEMENT row; as a SortedList key (MgtCmdElement) it is identified by type and nodes only
    public class MGTElement : IComparable
    {
        /// <summary>
        /// Constructors that take fewer nodes leave the unused node fields at 0, and those zeros
        /// still take part in CompareTo.
        /// </summary>
        public int iEL, iMAT, iPRO, iN1, iN2, iN3, iN4, iSUB, iWID;
        public double angle;
        public ElementType type;
        public CheckElemShapeResult m_cesr;
        public MemberStatus Flag { get; set; }

        public MGTElement() { }

        /// <summary>
        /// Every field is assigned from e, including m_cesr and Flag, as they are.
        /// </summary>
        public MGTElement(MGTElement e)
        {
            iEL = e.iEL; type = e.type; iMAT = e.iMAT; iPRO = e.iPRO;
            iN1 = e.iN1; iN2 = e.iN2; iN3 = e.iN3; iN4 = e.iN4;
            iSUB = e.iSUB; iWID = e.iWID; angle = e.angle;
            m_cesr = e.m_cesr; Flag = e.Flag;
        }

        public MGTElement(int iEL, ElementType type, int iMAT, int iPRO, int iN1, int iN2, double angle)
        {
            this.iEL = iEL; this.type = type; this.iMAT = iMAT; this.iPRO = iPRO;
            this.iN1 = iN1; this.iN2 = iN2; this.angle = angle;
        }

        /// <summary>
        /// Chains with iN4 = 0, so this row compares equal to a four-node row on the same first
        /// three nodes whose fourth node is 0.
        /// </summary>
        public MGTElement(int iEL, ElementType type, int iMAT, int iPRO, int iN1, int iN2, int iN3, int iSUB, int iWID)
            : this(iEL, type, iMAT, iPRO, iN1, iN2, iN3, 0, iSUB, iWID) { }

        public MGTElement(int iEL, ElementType type, int iMAT, int iPRO, int iN1, int iN2, int iN3, int iN4, int iSUB, int iWID)
        {
            this.iEL = iEL; this.type = type; this.iMAT = iMAT; this.iPRO = iPRO;
            this.iN1 = iN1; this.iN2 = iN2; this.iN3 = iN3; this.iN4 = iN4;
            this.iSUB = iSUB; this.iWID = iWID;
        }

        // identity: lookups are built with iEL = iMAT = iPRO = 0 and any angle
        public int CompareTo(object obj)
        {
            // A non-MGTElement argument throws InvalidCastException, and null throws when e.type
            // is read.
            MGTElement e = (MGTElement)obj;
            // Nodes are compared in order, so an element on nodes (1,2) and one on (2,1) are
            // different keys.
            int c = type.CompareTo(e.type);
            if (c == 0) c = iN1.CompareTo(e.iN1);
            if (c == 0) c = iN2.CompareTo(e.iN2);
            if (c == 0) c = iN3.CompareTo(e.iN3);
            if (c == 0) c = iN4.CompareTo(e.iN4);
            return c;
        }

        // change test of the import: definition differs
        public int CompareTo1(MGTElement e)
        {
            int c = CompareTo(e);
            if (c == 0) c = iMAT.CompareTo(e.iMAT);
            if (c == 0) c = iPRO.CompareTo(e.iPRO);
            // Angles within 1e-6 count as equal: 30.0 against 30.0000005 gives 0, but 30.0 against
            // 30.01 gives -1.
            if (c == 0 && Math.Abs(angle - e.angle) > 1e-6) c = angle.CompareTo(e.angle);
            return c;
        }
    }
}
