/*
 * Loads a section table from the add-in folder on first use. It answers listing and lookup queries
 * by code, shape and name, and keeps a current shape and dimensions that SetSectionInfo sets and
 * DrawSection reads. SectionPath turns a shape letter and its dimensions into a GraphicsPath
 * outline in section units. DrawSection fits that outline into the PictureBox, with y pointing up.
 * CheckSectSize applies the same zero-means-default rules as SectionPath to test whether the
 * dimensions form the shape.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace GenExpt
{
    /// <summary>
    /// 단면 DB 항목 : code = Gen.Section.DB, shape = Gen.Section.Shapes 중 하나, name = Gen.Section.name
    /// </summary>
    internal class GenSectEntry
    {
        internal string name = "";
        internal string shape = "";
        internal string code = "";
    }

    /// <summary>
    /// 단면 DB (add-in 폴더의 GenSectionDB.txt, 치수 cm) 조회와 현재 단면 그리기
    /// </summary>
    internal sealed class SectionUtil
    {
        private static SectionUtil instance;
        internal static SectionUtil Instance
        {
            get
            {
                if (instance == null) instance = new SectionUtil();
                return instance;
            }
        }

        private List<Tuple<GenSectEntry, double[]>> db = new List<Tuple<GenSectEntry, double[]>>();
        /// <summary>
        /// A null curShape makes DrawSection do nothing.
        /// </summary>
        private string curShape;   // 그릴 단면
        /// <summary>
        /// The overload that takes dims stores the caller's array itself, so later changes to it
        /// show up on the next draw.
        /// </summary>
        private double[] curDims;

        private SectionUtil()
        {
            // CODE, SHAPE, NAME, D1, D2, ... (';' 이후는 주석)
            foreach (string line in File.ReadAllLines(Path.Combine(DALVITIX.ExCmdDllPath.Location, "GenSectionDB.txt")))
            {
                // Lines with fewer than 4 fields are skipped. Each row gets 10 dimension slots.
                // Trailing slots a row does not give stay 0, which the drawing and size checks
                // read as "same as the matching flange" for C, H and B.
                string[] f = line.Split(';')[0].Split(',');
                if (f.Length < 4) continue;
                double[] dims = new double[10];
                for (int i = 3; i < f.Length; i++)
                    dims[i - 3] = double.Parse(f[i], CultureInfo.InvariantCulture);
                db.Add(Tuple.Create(new GenSectEntry { code = f[0].Trim(), shape = f[1].Trim(), name = f[2].Trim() }, dims));
            }
        }

        private Tuple<GenSectEntry, double[]> Find(string code, string name)
        {
            // Shape is not compared. If several rows match, the first in file order wins.
            return db.FirstOrDefault(e => e.Item1.code == code && e.Item1.name == name);
        }

        internal void GetSectionAll(List<GenSectEntry> all)
        {
            all.AddRange(db.Select(e => new GenSectEntry { code = e.Item1.code, shape = e.Item1.shape, name = e.Item1.name }));
        }

        internal void GetSectionAll(string code, string shape, StringCollection names)
        {
            // Names are added in file order, and duplicates are kept.
            foreach (var e in db.Where(e => e.Item1.code == code && e.Item1.shape == shape))
                names.Add(e.Item1.name);
        }

        internal void GetCodeAll(StringCollection codes)
        {
            codes.AddRange(db.Select(e => e.Item1.code).Distinct().ToArray());
        }

        /// DB 단면의 치수 (cm, Gen.Section.Params 순서)
        internal void GetSectionInfo(string code, string name, double[] dims)
        {
            var e = Find(code, name);
            // With no match, dims is left as the caller filled it.
            if (e != null) Array.Copy(e.Item2, dims, Math.Min(dims.Length, e.Item2.Length));
        }

        internal void SetSectionInfo(GenSectEntry entry)
        {
            var e = Find(entry.code, entry.name);
            // An unknown code or name sets curShape to null, so nothing is drawn.
            curShape = e?.Item1.shape;
            curDims = e?.Item2;
        }

        internal void SetSectionInfo(string shape, double[] dims)
        {
            curShape = shape;
            curDims = dims;
        }

        /// 치수가 단면 형상을 이루는지 (단위 무관). B2, tf2 = 0 이면 B1, tf1, 박스의 C = 0 이면 B - tw
        internal bool CheckSectSize(string shape, double[] d)
        {
            // d needs at least six entries. The letters follow the index order: a = d[0], b =
            // d[1], c = d[2], e = d[3], f = d[4], g = d[5].
            double a = d[0], b = d[1], c = d[2], e = d[3], f = d[4], g = d[5];
            switch (shape)
            {
                case "L":
                case "T":
                    // Height a, width b, web thickness c and flange thickness e. For example,
                    // a=20, b=10, c=1, e=1.5 passes because 1 < 10 and 1.5 < 20.
                    return a > 0 && b > 0 && c > 0 && e > 0 && c < b && e < a;
                case "C":
                case "H":
                    // For H, a=30, b=15, c=0.8, e=1.2 with f=g=0 gives f=15 and g=1.2. Then 0.8 <
                    // 15 and 2.4 < 30, so it passes.
                    if (f == 0) f = b;
                    if (g == 0) g = e;
                    return a > 0 && b > 0 && c > 0 && e > 0 && g > 0 && c < Math.Min(b, f) && e + g < a;
                case "B":
                    // f is the distance between the web centrelines, and its default b - c puts
                    // the outer web faces flush with the flange edges. The 1e-9 relative slack
                    // lets that default pass despite rounding, e.g. b=20, c=1 gives f=19 and 19+1
                    // <= 20. Requiring f > c keeps the two webs from overlapping.
                    if (f == 0) f = b - c;
                    if (g == 0) g = e;
                    return a > 0 && b > 0 && c > 0 && e > 0 && g > 0 && f > c && f + c <= b * (1 + 1e-9) && e + g < a;
                case "P":
                    // The wall thickness must be less than the radius: a=10 with b=5 fails because
                    // 10 < 10 is false.
                    return a > 0 && b > 0 && 2 * b < a;
                case "2L":
                    // f is the gap between the two angles and may be 0 for angles placed back to
                    // back.
                    return a > 0 && b > 0 && c > 0 && e > 0 && c < b && e < a && f >= 0;
                case "SB":
                    return a > 0 && b > 0;
                case "SR":
                    return a > 0;
            }
            // An unknown shape string fails the check.
            return false;
        }

        /// 현재 단면의 윤곽을 owner 크기에 맞추어 그림 (배경은 호출측에서 검게 칠함)
        internal void DrawSection(IntPtr hdc, PictureBox owner)
        {
            if (curShape == null) return;
            using (GraphicsPath path = SectionPath(curShape, curDims))
            {
                RectangleF r = path.GetBounds();
                if (r.Width <= 0 || r.Height <= 0) return;
                // Fits the outline to 80% of the smaller ratio. For example, bounds of 20x30 in a
                // 200x200 box give min(10, 6.67) * 0.8 ≈ 5.33.
                float scale = 0.8f * Math.Min(owner.ClientSize.Width / r.Width, owner.ClientSize.Height / r.Height);
                using (Matrix m = new Matrix())
                using (Graphics g = Graphics.FromHdc(hdc))
                {
                    // Matrix calls prepend by default, so points are moved in reverse order. First
                    // the bounds centre goes to the origin, then it is scaled with y flipped so
                    // the section points up, then it is moved to the client centre.
                    m.Translate(owner.ClientSize.Width / 2f, owner.ClientSize.Height / 2f);
                    m.Scale(scale, -scale);
                    m.Translate(-(r.Left + r.Width / 2), -(r.Top + r.Height / 2));
                    path.Transform(m);
                    g.SmoothingMode = SmoothingMode.AntiAlias;
                    g.FillPath(Brushes.SteelBlue, path);
                    g.DrawPath(Pens.White, path);
                }
            }
        }

        private static GraphicsPath SectionPath(string shape, double[] d)
        {
            float a = (float)d[0], b = (float)d[1], c = (float)d[2], e = (float)d[3], f = (float)d[4], g = (float)d[5];
            // Alternate fill leaves overlaps unfilled, which is how the inner ellipse of P cuts
            // out the bore. The four B rectangles do not overlap when CheckSectSize passes, so
            // each one fills solid.
            GraphicsPath p = new GraphicsPath(FillMode.Alternate);
            switch (shape)
            {
                case "L": // H, B, tw, tf
                    // The corner is at the origin: a vertical leg of thickness c up to height a
                    // and a horizontal leg of width b and thickness e along the bottom.
                    Poly(p, 0, 0, b, 0, b, e, c, e, c, a, 0, a);
                    break;
                case "C": // H, B1, tw, tf1, B2, tf2
                    if (f == 0) f = b;
                    if (g == 0) g = e;
                    // The bottom flange has width f and thickness g, the top flange has width b
                    // and thickness e, and the web of thickness c runs along the left edge x = 0.
                    Poly(p, 0, 0, f, 0, f, g, c, g, c, a - e, b, a - e, b, a, 0, a);
                    break;
                case "H": // H, B1, tw, tf1, B2, tf2, r1, r2
                    if (f == 0) f = b;
                    if (g == 0) g = e;
                    // Symmetric about the y axis: the bottom flange has width f and thickness g,
                    // and the top flange has width b and thickness e.
                    Poly(p, -f / 2, 0, f / 2, 0, f / 2, g, c / 2, g, c / 2, a - e, b / 2, a - e, b / 2, a,
                        -b / 2, a, -b / 2, a - e, -c / 2, a - e, -c / 2, g, -f / 2, g);
                    break;
                case "T": // H, B, tw, tf
                    // The stem of width c rises from y = 0, and the flange of width b and
                    // thickness e sits at the top.
                    Poly(p, -c / 2, 0, c / 2, 0, c / 2, a - e, b / 2, a - e, b / 2, a, -b / 2, a, -b / 2, a - e, -c / 2, a - e);
                    break;
                case "B": // H, B, tw, tf1, C, tf2
                    if (f == 0) f = b - c;
                    if (g == 0) g = e;
                    // The bottom flange (thickness g), the top flange (thickness e) and the two
                    // webs centred at x = ±f/2 fill the space between the flanges.
                    p.AddRectangle(new RectangleF(-b / 2, 0, b, g));
                    p.AddRectangle(new RectangleF(-b / 2, a - e, b, e));
                    p.AddRectangle(new RectangleF(-f / 2 - c / 2, g, c, a - e - g));
                    p.AddRectangle(new RectangleF(f / 2 - c / 2, g, c, a - e - g));
                    break;
                case "P": // D, tw
                    p.AddEllipse(-a / 2, -a / 2, a, a);
                    // The inner circle is inset by the wall thickness b on every side.
                    p.AddEllipse(-a / 2 + b, -a / 2 + b, a - 2 * b, a - 2 * b);
                    break;
                case "2L": // H, B, tw, tf, C
                    // s = -1 draws the left angle and s = +1 its mirror. Their backs are f apart
                    // and their horizontal legs of width b point outward.
                    for (int s = -1; s <= 1; s += 2)
                        Poly(p, s * f / 2, 0, s * (f / 2 + b), 0, s * (f / 2 + b), e, s * (f / 2 + c), e, s * (f / 2 + c), a, s * f / 2, a);
                    break;
                case "SB": // H, B
                    // SB and SR are placed from a corner at the origin, not centred. DrawSection
                    // re-centres them from the path bounds.
                    p.AddRectangle(new RectangleF(0, 0, b, a));
                    break;
                case "SR": // D
                    p.AddEllipse(0, 0, a, a);
                    break;
            }
            return p;
        }

        private static void Poly(GraphicsPath p, params float[] xy)
        {
            // An odd count of numbers drops the last one.
            PointF[] pts = new PointF[xy.Length / 2];
            for (int i = 0; i < pts.Length; i++) pts[i] = new PointF(xy[2 * i], xy[2 * i + 1]);
            p.AddPolygon(pts);
        }
    }
}
