/*
 * IsolatedFoundationSupport offers a parameterless static Rvt2Gen method whose empty body makes
 * calls do nothing.
 */
using System;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.DB;
using Gen;
using GenExpt;

namespace DALVITIX.Convert.BoundaryCondition
{
    internal static class IsolatedFoundationSupport
    {
        public static void Rvt2Gen()
        {
        }
    }
}
