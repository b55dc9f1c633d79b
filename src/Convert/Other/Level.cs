/*
 * Level offers parameterless static Rvt2Gen and Gen2Rvt methods, both with empty bodies.
 */
using System;
using Autodesk.Revit.DB;
using GenExpt;

namespace DALVITIX.Convert.Other
{
    internal static class Level
    {
        public static void Rvt2Gen()
        {
        }
        public static void Gen2Rvt()
        {
        }
    }
}
