/*
 * Builds and writes the element command of a text model. A sorted collection maps each element
 * record (type, material, property, nodes, and either an angle or sub-type and width) to its
 * element number. Elements are added with automatic or explicit numbers. When a line element
 * collides with a stored key, the existing number comes back instead. checkElementShapes looks up
 * node coordinates through a MgtCmdNode and marks degenerate, warped or misordered elements as
 * Nonpass. writeCmd then emits elements in element-number order, with the marked ones commented
 * out. calcNodeOFCrossElem separately gathers the intersection points of wall curves.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Globalization;
using Autodesk.Revit.DB;
using DALVITIX;

namespace Gen
{
    public class MgtCmdElement : MgtCmdBase
    {
        /// <summary>
        /// Keys are MGTElement records and values are their element numbers as boxed ints. Key
        /// order and duplicate detection come from MGTElement's own comparison. SortedList.Add
        /// throws ArgumentException on a key that compares equal to one already stored.
        /// </summary>
        protected SortedList m_cmdData;
        /// <summary>
        /// Highest number handed out by the automatic-numbering overloads. It starts at 0, so the
        /// first automatic element is 1. Numbers passed explicitly to the other overload never move
        /// it.
        /// </summary>
        private int lastNum;

        public MgtCmdElement(string cmdName, string cmdComment, string cmdDesc) : base(cmdName, cmdComment, cmdDesc)
        {
            m_cmdData = new SortedList();
        }

        /// <summary>
        /// Live view of the keys in MGTElement order, which is not necessarily element-number
        /// order.
        /// </summary>
        internal IList elements { get { return m_cmdData.GetKeyList(); } }

        //add Element
        //BEAM: N1 N2 주어지는것.
        public int addElement(ElementType type, int iMAT, int iPRO, int iN1, int iN2, double angle)
        {
            // Automatic numbering for line elements. lastNum is advanced only after Add succeeds,
            // so a rejected duplicate does not consume a number.
            int iEl = lastNum + 1;
            try
            {
                m_cmdData.Add(new MGTElement(iEl, type, iMAT, iPRO, iN1, iN2, angle), iEl);
                lastNum++;
                return iEl;
            }
            catch (System.ArgumentException)
            {
                // On a duplicate key, the number already stored for that element is returned, or
                // -1 if the lookup (which also tries the reversed node pair) finds nothing.
                return getElementNumber(type, iN1, iN2, angle);
            }
        }

        /// <summary>
        /// Uses the caller's number and leaves lastNum untouched. On a duplicate key it returns the
        /// existing element's number, as the automatic overload does.
        /// </summary>
        public int addElement(int iEl, ElementType type, int iMAT, int iPRO, int iN1, int iN2, double angle)
        {
            try
            {
                m_cmdData.Add(new MGTElement(iEl, type, iMAT, iPRO, iN1, iN2, angle), iEl);
                return iEl;
            }
            catch (System.ArgumentException)
            {
                return getElementNumber(type, iN1, iN2, angle);
            }
        }
        /// <summary>
        /// Three-node plate or wall. lastNum is advanced before Add, so a rejected duplicate still
        /// consumes its number. In that case -1 is returned rather than the existing element's
        /// number.
        /// </summary>
        public int addElement(ElementType type, int iMAT, int iPRO, int iN1, int iN2, int iN3, int iSUB, int iWID)
        {
            int iEl = lastNum + 1;
            try
            {
                lastNum++;
                m_cmdData.Add(new MGTElement(iEl, type, iMAT, iPRO, iN1, iN2, iN3, iSUB, iWID), iEl);
                return iEl;
            }
            catch (System.ArgumentException)
            {
                return (-1);
            }
        }
        /// <summary>
        /// Four-node variant with the same numbering rule and the same -1 result on a duplicate as
        /// the three-node overload.
        /// </summary>
        public int addElement(ElementType type, int iMAT, int iPRO, int iN1, int iN2, int iN3, int iN4, int iSUB, int iWID)
        {
            int iEl = lastNum + 1;
            try
            {
                lastNum++;
                m_cmdData.Add(new MGTElement(iEl, type, iMAT, iPRO, iN1, iN2, iN3, iN4, iSUB, iWID), iEl);
                return iEl;
            }
            catch (System.ArgumentException)
            {
                return (-1);
            }
        }

        /// <summary>
        /// Builds a key from the given fields and removes the entry that compares equal to it.
        /// SortedList.Remove does nothing when no key matches, so a non-matching call leaves the
        /// list unchanged.
        /// </summary>
        public void delElement(int iEl, ElementType type, int iMAT, int iPRO, int iN1, int iN2, int iN3, int iN4, int iSUB, int iWID)
        {
            try
            {
                m_cmdData.Remove(new MGTElement(iEl, type, iMAT, iPRO, iN1, iN2, iN3, iN4, iSUB, iWID));
            }
            catch (System.ArgumentException)
            {
            }
        }

        /// <summary>
        /// Line-element counterpart. Which entry goes depends on how MGTElement compares the
        /// constructed key with the stored ones.
        /// </summary>
        public void delElement(int iEl, ElementType type, int iMAT, int iPRO, int iN1, int iN2, double angle)
        {
            try
            {
                m_cmdData.Remove(new MGTElement(iEl, type, iMAT, iPRO, iN1, iN2, angle));
            }
            catch (System.ArgumentException)
            {
            }
        }

        /// <summary>
        /// Collects the distinct points where any two of the given curves intersect. All curves are
        /// flattened into one list, so curves of the same wall are tested against each other too.
        /// With fewer than two curves the result is empty.
        /// </summary>
        public List<XYZ> calcNodeOFCrossElem(Dictionary<Wall, List<Curve>> elemList)
        {
            List<XYZ> result = new List<XYZ>();

            List<Curve> curves = new List<Curve>();
            foreach (Wall item in elemList.Keys)
            {
                List<Curve> list = elemList[item];
                curves.AddRange(list);
            }

            IntersectionResultArray arr = new IntersectionResultArray();
            for (int i = 0; i < curves.Count - 1; i++)
            {
                Curve outer = curves[i];
                // j starts at i + 1, so each unordered pair is intersected exactly once. Three
                // curves give the pairs (0,1), (0,2) and (1,2).
                for (int j = i + 1; j < curves.Count; j++)
                {
                    arr = new IntersectionResultArray();
                    Curve inner = curves[j];
                    outer.Intersect(inner, out arr);
                    // Intersect may leave the out array null when the curves do not meet, so it is
                    // checked before iterating.
                    if (arr != null)
                    {
                        IntersectionResultArrayIterator iter = arr.ForwardIterator();
                        while (iter.MoveNext())
                        {
                            XYZ xyz = (iter.Current as IntersectionResult)?.XYZPoint;

                            // A result that is not an IntersectionResult yields a null point and
                            // is skipped. Contains keeps a point that equals one already collected
                            // from being added twice.
                            if (xyz != null && result.Contains(xyz) == false)
                            {
                                result.Add(xyz);
                            }
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Finds the number of a stored line element. The key passes zero for number, material and
        /// property, so a hit depends on MGTElement's comparison matching this key to the stored
        /// one. The indexer returns null when nothing matches.
        /// </summary>
        public int getElementNumber(ElementType type, int iN1, int iN2, double angle)
        {
            Object iEl = m_cmdData[new MGTElement(0, type, 0, 0, iN1, iN2, angle)];
            // Not found as given, so the same element entered in the opposite direction (N2 to N1)
            // is tried before giving up with -1.
            if (iEl == null)
            {
                // try another way
                iEl = m_cmdData[new MGTElement(0, type, 0, 0, iN2, iN1, angle)];
                if (iEl == null)
                {
                    return -1;
                }
            }
            return (int)iEl;
        }

        /// <summary>
        /// Four-node lookup. Unlike the line version, only the node order given is tried.
        /// </summary>
        public int getElementNumber(ElementType type, int iN1, int iN2, int iN3, int iN4)
        {
            Object iEl = m_cmdData[new MGTElement(0, type, 0, 0, iN1, iN2, iN3, iN4, 0, 0)];
            if (iEl == null)
            {
                return -1;
            }
            return (int)iEl;
        }

        /// <summary>
        /// Reverse lookup from number to record using a linear IndexOfValue scan. An unknown number
        /// gives index -1, and GetKey then throws ArgumentOutOfRangeException.
        /// </summary>
        internal MGTElement getElement(int iEl)
        {
            int index = m_cmdData.IndexOfValue(iEl);
            return (MGTElement)m_cmdData.GetKey(index);
        }

        /// <summary>
        /// Marks elements with unusable geometry, using coordinates scaled by the length ratio and
        /// eps = 1e-6. Lines fail when both ends coincide. Plates and walls fail on a near-zero
        /// triangle or, for quads, on a fold above 35.0 between triangle normals. Walls must also
        /// be quads with a level N1-N2 bottom edge and a level N3-N4 top edge, with N4 standing
        /// over N1 and N3 over N2.
        /// </summary>
        public void checkElementShapes(MgtCmdNode nodeList)
        {
            double eps = 1e-6;
            // Corner-index triangles. A three-node element uses only the first row. A quad uses
            // all four rows, covering both diagonals, so a quad with any three collinear corners
            // fails.
            int[,] triaArr = new int[,] { { 0, 1, 2 }, { 0, 2, 3 }, { 1, 2, 3 }, { 1, 3, 0 } };
            List<int> overList = new List<int>();
            for (int i = 0; i < m_cmdData.Count; i++)
            {
                MGTElement plate = (MGTElement)m_cmdData.GetKey(i);
                // The node count comes from the slots: iN3 = 0 means 2 nodes, iN3 set with iN4 = 0
                // means 3, otherwise 4.
                int ocdSize = 2;
                if (plate.iN3 != 0)
                {
                    if (plate.iN4 != 0)
                    {
                        ocdSize = 4;
                    }
                    else
                    {
                        ocdSize = 3;
                    }
                }

                int[] ocd = { plate.iN1, plate.iN2, plate.iN3, plate.iN4 };

                double[][] asPoints = new double[ocdSize][];
                for (int n = 0; n < ocdSize; n++)
                {
                    asPoints[n] = new double[3];
                    XYZ point = nodeList.getPointByNodeNumberFromDictionary(ocd[n]);
                    asPoints[n][0] = point.X * ExCmdRvt2DALVITIX.UnitFactor.LengthRatio;
                    asPoints[n][1] = point.Y * ExCmdRvt2DALVITIX.UnitFactor.LengthRatio;
                    asPoints[n][2] = point.Z * ExCmdRvt2DALVITIX.UnitFactor.LengthRatio;
                }

                switch (plate.type)
                {
                case ElementType.BEAM:
                case ElementType.COLUMN:
                case ElementType.BRACE:
                    if (Math.Abs(asPoints[0][0] - asPoints[1][0]) < eps && Math.Abs(asPoints[0][1] - asPoints[1][1]) < eps && Math.Abs(asPoints[0][2] - asPoints[1][2]) < eps)
                    {
                        overList.Add(i);
                    }
                    break;
                case ElementType.PLATE:
                case ElementType.WALL:
                    int triangleCount = 0;
                    if (ocdSize == 3)
                    {
                        triangleCount = 1;
                    }
                    else if (ocdSize == 4)
                    {
                        triangleCount = 4;
                    }

                    for (int ts = 0; ts < triangleCount; ts++)
                    {
                        int a = triaArr[ts, 0];
                        int b = triaArr[ts, 1];
                        int c = triaArr[ts, 2];
                        double area = MathFunc.mathArea(asPoints[a], asPoints[b], asPoints[c]);
                        // The threshold is eps squared, 1e-12, compared with the value
                        // MathFunc.mathArea returns for the scaled points.
                        if (area < eps * eps)
                        {
                            overList.Add(i);
                        }
                    }

                    if (ocdSize == 4)
                    {
                        double[] n1 = new double[3];
                        double[] n2 = new double[3];
                        // Two folds are checked: 0-1-2 against 1-2-3, then 0-1-2 against 2-3-0. A
                        // flat quad gives parallel normals and passes both.
                        MathFunc.mathNormal(asPoints[0], asPoints[1], asPoints[2], n1);
                        MathFunc.mathNormal(asPoints[1], asPoints[2], asPoints[3], n2);
                        MathFunc.mathNormalize(n1, n1);
                        MathFunc.mathNormalize(n2, n2);
                        if (MathFunc.mathCrossAngle(n1, n2) > 35.0)
                        {
                            overList.Add(i);
                        }

                        MathFunc.mathNormal(asPoints[0], asPoints[1], asPoints[2], n1);
                        MathFunc.mathNormal(asPoints[2], asPoints[3], asPoints[0], n2);
                        MathFunc.mathNormalize(n1, n1);
                        MathFunc.mathNormalize(n2, n2);
                        if (MathFunc.mathCrossAngle(n1, n2) > 35.0)
                        {
                            overList.Add(i);
                        }
                    }

                    if (plate.type == ElementType.WALL)
                    {
                        // A wall with three nodes fails outright. A quad must have equal heights
                        // within each edge pair N1-N2 and N3-N4.
                        if (ocdSize != 4)
                        {
                            overList.Add(i);
                        }
                        else
                        {
                            //4개의 점중에 평면
                            if (Math.Abs(asPoints[0][2] - asPoints[1][2]) > eps || Math.Abs(asPoints[2][2] - asPoints[3][2]) > eps)
                            {
                                overList.Add(i);
                            }

                            // Node 1 must be strictly lower than node 4. Equal heights also fail.
                            if (asPoints[0][2] >= asPoints[3][2])
                            {
                                //1-2 노드가 위에 있다.
                                overList.Add(i);
                            }

                            // N4 must lie over N1 in plan; the next check requires N3 over N2.
                            if (Math.Abs(asPoints[0][0] - asPoints[3][0]) > eps || Math.Abs(asPoints[0][1] - asPoints[3][1]) > eps)
                            {
                                overList.Add(i);
                            }

                            if (Math.Abs(asPoints[1][0] - asPoints[2][0]) > eps || Math.Abs(asPoints[1][1] - asPoints[2][1]) > eps)
                            {
                                overList.Add(i);
                            }
                        }
                    }
                    break;//PLATE
                }
            }

            if (overList.Count > 0)
            {
                // An element failing several checks appears several times in overList. Each entry
                // re-reads the key at that position, removes it, and re-adds it with m_cesr set to
                // Nonpass under its original number.
                for (int timesI = 0; timesI < overList.Count; timesI++)
                {
                    int index = overList[timesI];

                    MGTElement elem = (MGTElement)m_cmdData.GetKey(index);
                    m_cmdData.Remove(elem);
                    elem.m_cesr = CheckElemShapeResult.Nonpass;
                    m_cmdData.Add(elem, elem.iEL);
                }
            }
        }

        public override void Convert() { }

        public override void writeCmd(ref System.Text.StringBuilder sb)
        {
            // An empty command writes nothing, not even its header.
            if (m_cmdData.Count == 0)
            {
                return;
            }

            // en-US formatting keeps '.' as the decimal separator whatever the machine's culture.
            CultureInfo ci = new CultureInfo("en-US");
            sb.AppendFormat(ci, "*{0}  ; {1}\n", m_cmdName, m_cmdComment);
            sb.Append(m_cmdDesc + "\n");
            IDictionaryEnumerator enumerator;
            enumerator = m_cmdData.GetEnumerator();

            // Re-keys by element number so lines come out in numeric order, for example 1, 2, 10,
            // whatever the MGTElement order. Two elements with the same number would make this Add
            // throw.
            SortedList elementsByNumber = new SortedList();

            while (enumerator.MoveNext())
            {
                elementsByNumber.Add(enumerator.Value, enumerator.Key);
            }

            IList elementList = elementsByNumber.GetValueList();

            for (int i = 0; i < elementList.Count; i++)
            {
                MGTElement el = (MGTElement)elementList[i];
                // Elements whose first two nodes are equal are not written at all.
                if (el.iN1 != el.iN2)
                {
                    // 겹치는 plate, wall shape검토 후 Gen에서 제어를 위해 notation이 필요한 경우만.
                    if (el.m_cesr == CheckElemShapeResult.Nonpass)
                    {
                        // ';' starts a comment, as in the header line, so a Nonpass element stays
                        // visible in the output but is inert.
                        sb.Append(";;;");
                    }

                    switch (el.type)
                    {
                    case ElementType.BEAM:
                    case ElementType.COLUMN:
                    case ElementType.BRACE:
                        // Columns and braces are written with the BEAM keyword. The angle is taken
                        // modulo 360 with C# sign rules, so 450 becomes 90 and -30 stays -30.
                        sb.AppendFormat(ci, "   {0},  {1},  {2},  {3}, {4}, {5}, {6}\n", el.iEL, "BEAM", el.iMAT, el.iPRO, el.iN1, el.iN2, (el.angle % 360));
                        break;
                    case ElementType.PLATE:
                    case ElementType.WALL:
                        // Plates and walls write their enum name as the keyword, followed by four
                        // nodes, iSUB and iWID.
                        sb.AppendFormat(ci, "   {0},  {1},  {2},  {3}, {4}, {5}, {6}, {7}, {8}, {9}\n", el.iEL, el.type.ToString(), el.iMAT, el.iPRO, el.iN1, el.iN2, el.iN3, el.iN4, el.iSUB, el.iWID);
                        break;
                    }
                }
            }
            sb.Append("\n");
        }
    }
}
