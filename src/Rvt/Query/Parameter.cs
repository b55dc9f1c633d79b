/*
 * Reads a built-in parameter's value from a Revit element, either boxed by storage type or
 * converted to a requested type.
 */
using System;

using Autodesk.Revit.DB;

namespace Rvt.Query
{
    /// <summary>
    /// 파라미터 관련
    /// </summary>
    internal static class Parameter
    {
        /// <summary>
        /// Element에서 원하는 attr(BuiltInParameter enum value)를 리턴
        /// </summary>
        internal static object Get(Element e, BuiltInParameter btpEnum, ForgeTypeId parameterGroup)
        {
            // Scans every parameter for one whose definition name equals the built-in parameter's
            // and whose group is parameterGroup; the value is read from that scanned parameter.
            // Null comes back when the element lacks the built-in parameter or nothing in the
            // group matches.
            foreach (Autodesk.Revit.DB.Parameter p in e.Parameters)
            {
                Autodesk.Revit.DB.Parameter pp = e.get_Parameter(btpEnum);
                if (pp != null && p.Definition.Name == pp.Definition.Name && parameterGroup == p.Definition.GetGroupTypeId())
                {
                    // StorageType picks the accessor: numbers are returned in internal units, and
                    // None falls back to the display string.
                    switch (p.StorageType)
                    {
                        case StorageType.Double:
                            return p.AsDouble();
                        case StorageType.Integer:
                            return p.AsInteger();
                        case StorageType.ElementId:
                            return p.AsElementId();
                        case StorageType.String:
                            return p.AsString();
                        case StorageType.None:
                            return p.AsValueString();
                        default:
                            return null;
                    }
                }
            }
            return null;
        }

        // Get converted to T (enum or number); default(T) when the parameter is missing
        internal static T Get<T>(Element e, BuiltInParameter btpEnum, ForgeTypeId parameterGroup)
        {
            object o = Get(e, btpEnum, parameterGroup);
            if (o == null)
                return default(T);
            // Enums are built from the raw integer with Enum.ToObject; other types go through
            // Convert.ChangeType, so a stored double 2.6 requested as int becomes 3, and a
            // conversion that fails throws.
            if (typeof(T).IsEnum)
                return (T)Enum.ToObject(typeof(T), o);
            return (T)System.Convert.ChangeType(o, typeof(T));
        }
    }
}
