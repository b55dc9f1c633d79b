/*
 * Small vector helpers working on three-element double arrays: length, triangle area, an
 * unnormalized normal, normalization, and the angle between unit vectors in degrees.
 */
using System;
using Autodesk.Revit.DB;

namespace DALVITIX
{
	class MathFunc
    {
        // p2 - p1
        public static double mathLength(double dx, double dy, double dz)
		{
            return Math.Sqrt(dx * dx + dy * dy + dz * dz);
		}

        /// <summary>
        /// Heron's formula over the three side lengths. Example: (0,0,0), (1,0,0), (0,1,0) give
        /// sides 1, √2 and 1, s ≈ 1.707, s(s−a)(s−b)(s−c) = 0.25, and an area of 0.5.
        /// </summary>
        public static double mathArea(double[] xyz1, double[] xyz2, double[] xyz3)
		{
            double a = mathLength(xyz1[0] - xyz2[0], xyz1[1] - xyz2[1], xyz1[2] - xyz2[2]);
            double b = mathLength(xyz2[0] - xyz3[0], xyz2[1] - xyz3[1], xyz2[2] - xyz3[2]);
            double c = mathLength(xyz3[0] - xyz1[0], xyz3[1] - xyz1[1], xyz3[2] - xyz1[2]);

            double s = (a + b + c) / 2.0;

            //- Heron's formula                    -//
            double tt = s * (s - a) * (s - b) * (s - c);
            // For a flat triangle, rounding can push the product slightly below zero; any value
            // under 1E-10 is treated as zero area before the square root.
            if (tt < 1E-10)
            {
                tt = 0.0;
            }
            return Math.Sqrt(tt);
		}

        /// <summary>
        /// Cross product (V2−V1)×(V3−V1), not normalized; its length is twice the triangle's area.
        /// It is computed into a temporary first, so VectorN may be the same array as an input.
        /// </summary>
        public static void mathNormal(double[] V1, double[] V2, double[] V3, double[] VectorN)
		{
            double[] xyz = new double[3];

            xyz[0] = (V2[1] - V1[1]) * (V3[2] - V1[2]) - (V2[2] - V1[2]) * (V3[1] - V1[1]);
            xyz[1] = (V2[2] - V1[2]) * (V3[0] - V1[0]) - (V2[0] - V1[0]) * (V3[2] - V1[2]);
            xyz[2] = (V2[0] - V1[0]) * (V3[1] - V1[1]) - (V2[1] - V1[1]) * (V3[0] - V1[0]);

            VectorN[0] = xyz[0];
            VectorN[1] = xyz[1];
            VectorN[2] = xyz[2];
		}

        public static bool mathNormalize(double[] xyz, double[] xyzn)
		{
            double ZEROTOL = 1e-15;

            double d = mathLength(xyz[0], xyz[1], xyz[2]);
            // A near-zero vector returns false and leaves xyzn unchanged.
            if (d < ZEROTOL)
            {
                return false;
            }

            xyzn[0] = xyz[0] / d;
            xyzn[1] = xyz[1] / d;
            xyzn[2] = xyz[2] / d;

            return true;
		}

        public static double mathAcos(double x)
		{
			if (x < -1.0)
				x = -1.0;
			if (x > 1.0)
				x = 1.0;
            return Math.Acos(x);
		}

        /// <summary>
        /// Clamped to [-1, 1] so the result can go straight to mathAcos. This assumes unit vectors,
        /// because longer vectors are clamped rather than scaled.
        /// </summary>
        public static double mathDot(double[] xyz1, double[] xyz2)
		{
            double ret = xyz1[0] * xyz2[0] + xyz1[1] * xyz2[1] + xyz1[2] * xyz2[2];

            if (ret > 1.0)
                ret = 1.0;

            if (ret < -1.0)
                ret = -1.0;

            return ret;		
		}

        /// <summary>
        /// Inputs should already be normalized. For example, (1,0,0) and (0,1,0) give a dot product
        /// of 0, acos of π/2, and 90 degrees.
        /// </summary>
        public static double mathCrossAngle(double[] Vector1, double[] Vector2)
		{
			double XX0 = mathAcos(mathDot(Vector1, Vector2));
            double RAD2DEG = 180.0 / Math.PI;

			return XX0 * RAD2DEG;
		}
    }
}
