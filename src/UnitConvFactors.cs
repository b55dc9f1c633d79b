namespace DALVITIX
{
    // factors from Revit internal units (ft, kg*ft/s^2) to a display unit system: display value = internal value * ratio
    public class UnitConvFactors
    {
        public string LengthUnit { get; private set; }    // MGT *UNIT tokens (M, MM, ..., KN, N, ...)
        public string ForceUnit { get; private set; }

        public double LengthRatio { get; private set; }
        public double PointLoadRatio { get; private set; }
        public double PointLoadMomentRatio { get; private set; }
        public double LineLoadForceRatio { get; private set; }
        public double LineLoadMomentRatio { get; private set; }
        public double AreaLoadRatio { get; private set; }
        public double AreaLoadForceRatio { get; private set; }
        public double StressRatio { get; private set; }
        public double UnitWeightRatio { get; private set; }
        public double PointSpringRatio { get; private set; }
        public double RotationalPointSpringRatio { get; private set; }

        // unit names are case-insensitive ("kN", "kn", "KN"); unknown or missing names mean m, kN
        public UnitConvFactors(string length, string force)
        {
            LengthUnit = (length ?? "M").Trim().ToUpperInvariant();
            ForceUnit = (force ?? "KN").Trim().ToUpperInvariant();

            double L;
            switch (LengthUnit)
            {
                // L is display length units per foot, for example 1 ft = 304.8 mm.
                case "MM": L = 304.8; break;
                case "CM": L = 30.48; break;
                case "FT": L = 1.0; break;
                case "IN": L = 12.0; break;
                // Any other name falls back to metres and the property is reset, so LengthUnit
                // always names the unit actually used.
                default: L = 0.3048; LengthUnit = "M"; break;
            }

            double N;    // newton -> force unit
            switch (ForceUnit)
            {
                case "N": N = 1.0; break;
                case "KGF": N = 1.0 / 9.80665; break;
                case "TONF": N = 1.0 / 9806.65; break;
                case "LBF": N = 1.0 / 4.4482216152605; break;
                case "KIPS": N = 1.0 / 4448.2216152605; break;
                default: N = 1e-3; ForceUnit = "KN"; break;
            }
            // For kN, N = 1e-3 and F = 3.048e-4, so an internal force of 1 is shown as 0.0003048
            // kN.
            double F = 0.3048 * N;    // internal force unit kg*ft/s^2 = 0.3048 N

            LengthRatio = L;
            PointLoadRatio = F;
            PointLoadMomentRatio = F * L;
            LineLoadForceRatio = F / L;
            // A moment per length is (F * L) / L, which reduces to F.
            LineLoadMomentRatio = F;
            AreaLoadRatio = F / (L * L);
            AreaLoadForceRatio = AreaLoadRatio;
            StressRatio = AreaLoadRatio;
            // Multiplying by g turns mass into weight. For m and kN, 1 kg/ft^3 gives 9.80665e-3 /
            // 0.0283168 ≈ 0.3463 kN/m^3.
            UnitWeightRatio = 9.80665 * N / (L * L * L);    // mass density kg/ft^3 -> weight density
            PointSpringRatio = F / L;
            RotationalPointSpringRatio = F * L;
        }
    }
}
