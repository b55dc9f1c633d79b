/*
 * EndRelease offers a parameterless static Rvt2Gen method; its body is empty, so calling it has no
 * effect.
 */
using System;

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;

using Gen;
using GenExpt;

namespace DALVITIX.Convert.BoundaryCondition
{
    internal static class EndRelease
    {
        public static void Rvt2Gen()
        {
        }
    }
}
