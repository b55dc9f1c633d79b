/*
 * Offset offers a static Rvt2Gen method taking an AnalyticalElement; its empty body does nothing
 * with the argument.
 */
using System;

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;

using Gen;
using GenExpt;

namespace DALVITIX.Convert.BoundaryCondition
{
    internal static class Offset
    {
        public static void Rvt2Gen(AnalyticalElement am)
        {
        }
        
    }
}
