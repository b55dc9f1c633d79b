/*
 * Supplies display strings for load natures and structural categories in the platform's UI
 * language, together with fixed family parameter names and lists of family names written in
 * several languages. setUICulturePerRegistrySetting sets the thread's UI culture from a registry
 * value. initializeRevitString then picks the platform resource DLL for that culture and replaces
 * each default string with the one loaded through Win32 LoadLibrary and LoadString. This order is
 * required because the second call reads the culture the first one sets. Any string that cannot be
 * loaded keeps its default, and all state is static for the life of the process.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using System.Globalization;
using System.Threading;

using Microsoft.Win32;

namespace DALVITIX
{
    class LocalizationUtilities
    {
        /// <summary>
        /// Resource ids passed to LoadString; an id missing from the loaded DLL's string table
        /// leaves the matching default in place.
        /// </summary>
        private const int IDS_LOAD_NATURE_SNOW = 42602;
        private const int IDS_LOAD_NATURE_DEAD = 42599;
        private const int IDS_LOAD_NATURE_LIVE = 42600;
        private const int IDS_LOAD_NATURE_SEISMIC = 42606;
        private const int IDS_LOAD_NATURE_TEMP = 42605;
        private const int IDS_LOAD_NATURE_WIND = 42601;
        private const int IDS_LOAD_NATURE_ROOF_LIVE = 42603;
        private const int IDS_LOAD_NATURE_ACCIDENTAL = 42604;
        private const int IDS_STRUCTURAL_FRAMING = 10830;
        private const int IDS_STRUCTURAL_COLUMNS = 39970;

        /// <summary>
        /// Win32 imports. LoadLibrary maps the resource DLL into the process and returns zero on
        /// failure. LoadString copies one string-table entry into the buffer and returns the number
        /// of characters copied, or zero when the id is missing.
        /// </summary>
        [DllImport("KERNEL32.DLL", EntryPoint="LoadLibrary", SetLastError=true)]
        private static extern IntPtr LoadLibrary(string libPath);
        [DllImport("user32.dll", EntryPoint="LoadString", CharSet=CharSet.Auto, SetLastError=true)]
        private static extern int LoadString(IntPtr module, int resourceId, [Out] StringBuilder strResource, int size);

        /// <summary>
        /// Defaults kept when no resource string is found; initializeRevitString may overwrite
        /// them.
        /// </summary>
        public static string csAccidental = "우발";
        public static string csDead = "고정";
        public static string csLive = "적재";
        public static string csRoofLive = "지붕 활 하중";
        public static string csSeismic = "지진";
        public static string csSnow = "눈";
        public static string csTemperature = "온도";
        public static string csWind = "풍";

        //structural elements
        public static string csStructuralFraming = "Structural Framing";
        public static string csStructuralColumns ="Structural Columns";

        //Family Attribute
        public static string bFamilyParameter = "b";
        /// <summary>
        /// These parameter names are fixed; nothing in this class replaces them from resources.
        /// </summary>
        public static string hFamilyParameter = "h";
        public static string h1FamilyParameter = "h1";
        public static string seatFamilyParameter = "Seat";
        public static string widthFamilyParameter = "Width";
        public static string depthFamilyParameter = "Depth";
        public static string stemWidthFamilyParameter = "Stem Width";
        public static string slabDepthFamilyParameter = "Slab Depth"; 

        /// <summary>
        /// Set only after a successful registry read. A failed attempt is therefore retried on the
        /// next call, while a success makes every later call return at once.
        /// </summary>
        private static bool m_cultureIsSet = false;
        /// <summary>
        /// Zero until the first lookup loads the DLL. After that the handle is reused, so changing
        /// csRevitResourcePath later does not switch the DLL already loaded.
        /// </summary>
        private static IntPtr m_moduleRes = IntPtr.Zero; // handle to module res (DLL or EXE)
        /// <summary>
        /// A file name only; getResourcePath places it next to the host executable. It stays on the
        /// English DLL unless initializeRevitString matches the culture.
        /// </summary>
        private static string csRevitResourcePath = "RevitENU.dll";

        /// <summary>
        /// Each array gathers alternative names for one family across languages and spellings.
        /// Entries are not tied to a culture, and the arrays differ in length.
        /// </summary>
        public static string[] csConcreteRectangularBeam = {
                                                               "Concrete-Rectangular Beam",
                                                               "콘크리트-직사각형 보",
                                                               "コンクリート - 長方形梁",
                                                               "Cemento - Trave rettangolare",
                                                               "Cemento-Trave rettangolare",
                                                               "コンクリート-長方形-梁",
                                                               "콘크리트-직사각형 보",
                                                               "混凝土-矩形梁"
                                                           };

        public static string[] csPrecastRectangularBeam = {
                                                              "Precast-Rectangular Beam",
                                                              "프리캐스트-직사각형 보",
                                                              "プレキャスト - 長方形梁",
                                                              "Prefabbricato - Trave rettangolare",
                                                              "预制-矩形梁"
                                                          };

        public static string[] csConcreteRectangularColumn = {
                                                                 "Concrete-Rectangular-Column",
                                                                 "콘크리트-직사각형-기둥",
                                                                 "コンクリート - 長方形 - 柱",
                                                                 "Pialstro Cemento - Rettangolare",
                                                                 "Cemento-Rettangolare-Pilastro",                                                              
                                                                 "コンクリート-長方形-柱",
                                                                 "콘트리트-직사각형-기둥",
                                                                 "混凝土-矩形-柱"
                                                             };
        public static string[] csPrecastRectangularColumn = {
                                                                "Precast-Rectangular Column",
                                                                "프리캐스트-직사각형 기둥",
                                                                "プレキャスト - 長方形柱",
                                                                "Pilastro Prefabbricato - Rettangolare",
                                                                "预制-矩形柱"
                                                            };
        /// <summary>
        /// Only one spelling is listed for this family.
        /// </summary>
        public static string[] csConcreteSquareBeam = {
                                                          "Concrete-Square Beam"
                                                      };

        public static string[] csConcreteSquareColumn = {
                                                            "Concrete-Square-Column",
                                                            "콘크리트-정사각형-기둥",
                                                            "コンクリート - 正方形 - 柱",
                                                            "Pialstro Cemento - Quadrato",
                                                            "混凝土-正方形-柱"
                                                        };

        public static string[] csPrecastLShapedBeam = {
                                                          "Precast-L Shaped Beam",
                                                          "프리캐스트-L자형 보",
                                                          "プレキャスト - L 字型梁",
                                                          "Prefabbricato - Trave a L",
                                                          "预制-L 形梁"
                                                      };

        public static string[] csPrecastSingleTee = {
                                                         "Precast-Single Tee",
                                                         "프리캐스트-단일 T자형",
                                                         "프리캐스트 - 단일 T자형",
                                                         "プレキャスト - 一重 T 型",
                                                         "Prefabbricato - Raccordo a T singolo",
                                                         "预制-单 T 形"
                                                     };

        public static string[] csPrecastInvertedTee = {
                                                          "Precast-Inverted Tee",
                                                          "프리캐스트-반전된 T자형",
                                                          "プレキャスト - 逆T字型",
                                                          "Trave T rovescia",
                                                          "预制-倒 T 形"
                                                      };

        public static string[] csConcreteRoundColumn = {
                                                           "Concrete-Round-Column",
                                                           "콘크리트-원형-기둥",
                                                           "コンクリート - 円形 - 柱",
                                                           "Pialstro Cemento - Circolare",
                                                           "混凝土-圆形-柱"
                                                       };
        public static string[] csPrecastDoubleTee = {
                                                        "Precast-Double Tee",
                                                        "프리캐스트-이중 T자형",
                                                        "프리캐스트 - 이중 T자형",
                                                        "プレキャスト - 二重逆T字型",
                                                        "プレキャスト - 二重 T 型",
                                                        "Prefabbricato - Doppio raccordo a T",
                                                        "预制-双 T 形"
                                                    };

        /**
         * Check if culture is already set
         * 
         * If it's not check the registry for Norbevia culture setting
         * 
         * Set the culture based on the setting.
         * 
         * @return true - culture is already set or culture is successfully set
         * else false         
        */
        public static bool setUICulturePerRegistrySetting()
        {
            if (m_cultureIsSet)
            {
                return true;
            }

            try
            {

                using RegistryKey key = Registry.LocalMachine.OpenSubKey(@"Software\Autodesk\Revit\Norbevia Link 2009");
                // A missing key returns false without setting the flag. The using declaration
                // disposes the key when the try block ends.
                if (key == null)
                {
                    return false;
                }
                // The value is read as an integer locale id for the CultureInfo(int) constructor.
                // A value that cannot be converted, or an id that is not known, throws, and the
                // catch turns that into false.
                int regCultureId = System.Convert.ToInt32(key.GetValue("CultureId"));

                // Only the calling thread's UI culture changes; CurrentCulture, which drives
                // number formatting, is left as it was.
                Thread.CurrentThread.CurrentUICulture = new CultureInfo(regCultureId);

                m_cultureIsSet = true;
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static void initializeRevitString()
        {
            CultureInfo cultureInfo = Thread.CurrentThread.CurrentUICulture;

            // Korean, Japanese, Italian and French match on both the neutral tag and the regional
            // tag, while Chinese matches only zh-CN. Any other tag leaves the path unchanged: the
            // English DLL, unless an earlier call changed it.
            switch (cultureInfo.IetfLanguageTag)
            {
                case "ko":
                    csRevitResourcePath = "RevitKOR.dll";
                    break;
                case "ko-KR":
                    csRevitResourcePath = "RevitKOR.dll";
                    break;
                case "ja":
                    csRevitResourcePath = "RevitJPN.dll";
                    break;
                case "ja-JP":
                    csRevitResourcePath = "RevitJPN.dll";
                    break;
                case "it":
                    csRevitResourcePath = "RevitITA.dll";
                    break;
                case "it-IT":
                    csRevitResourcePath = "RevitITA.dll";
                    break;
                case "fr":
                    csRevitResourcePath = "RevitFRA.dll";
                    break;
                case "fr-FR":
                    csRevitResourcePath = "RevitFRA.dll";
                    break;
                case "zh-CN":
                    csRevitResourcePath = "RevitCHS.dll";
                    break;
            }

            // A lookup that returns null keeps the current value, so a missing DLL or id falls
            // back to the defaults above.
            csStructuralColumns = getStringFromRevitResource(IDS_STRUCTURAL_COLUMNS) ?? csStructuralColumns;
            csStructuralFraming = getStringFromRevitResource(IDS_STRUCTURAL_FRAMING) ?? csStructuralFraming;
            csAccidental = getStringFromRevitResource(IDS_LOAD_NATURE_ACCIDENTAL) ?? csAccidental;
            csDead = getStringFromRevitResource(IDS_LOAD_NATURE_DEAD) ?? csDead;
            csLive = getStringFromRevitResource(IDS_LOAD_NATURE_LIVE) ?? csLive;
            csRoofLive = getStringFromRevitResource(IDS_LOAD_NATURE_ROOF_LIVE) ?? csRoofLive;
            csSeismic = getStringFromRevitResource(IDS_LOAD_NATURE_SEISMIC) ?? csSeismic;
            csSnow = getStringFromRevitResource(IDS_LOAD_NATURE_SNOW) ?? csSnow;
            csTemperature = getStringFromRevitResource(IDS_LOAD_NATURE_TEMP) ?? csTemperature;
            csWind = getStringFromRevitResource(IDS_LOAD_NATURE_WIND) ?? csWind;
        }

        private static string getResourcePath()
        {
            // Keeps everything up to and including the last backslash of the executable path, then
            // appends the DLL name. With no backslash, LastIndexOf returns -1 and the bare DLL
            // name is used.
            string appPath = System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName;
            string resPath = appPath.Substring(0, appPath.LastIndexOf('\\') + 1) + csRevitResourcePath;
            return resPath;
        }

        /**
         * Load string from revit resource
         * 
         * @param resId resource id
         * 
         * @return the string for the resource
         */
        private static string getStringFromRevitResource(int resId)
        {
            try
            {
                // If LoadLibrary fails, the handle stays zero and the load is tried again on the
                // next lookup.
                if (m_moduleRes == IntPtr.Zero)
                {
                    m_moduleRes = LoadLibrary(getResourcePath());
                }

                // LoadString cuts off strings longer than the 256-character buffer. A return of 0
                // means the id was not found, and null is returned.
                StringBuilder temp = new StringBuilder(256);
                if (LoadString(m_moduleRes, resId, temp, temp.Capacity) > 0)
                {
                    return temp.ToString();
                }
                return null;
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
