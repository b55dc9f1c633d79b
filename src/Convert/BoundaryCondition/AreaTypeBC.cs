/*
 * AreaTypeBC exposes a parameterless static Rvt2Gen method with an empty body.
 */
using System;

using Gen;
using GenExpt;

namespace DALVITIX.Convert.BoundaryCondition
{
    internal static class AreaTypeBC
    {
        public static void Rvt2Gen()
        {
        }
    }
}
