/*
 * LineLoad offers a parameterless static Rvt2Gen method; its body is empty, so calling it changes
 * nothing.
 */
using System;

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;

using Gen;
using GenExpt;
using REX.ContentGeneratorLT;

namespace DALVITIX.Convert.Load
{
    internal static class LineLoad
    {
        public static void Rvt2Gen()
        {
        }
    }
}
