using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;

namespace Gen
{
    internal partial class MgtCmdSTLDCase
    {
        // Revit load case -> STLDCASE row; the type comes from the name of its load nature
        private void getLoadCase(LoadCase ld)
        {
            Element nature = DALVITIX.ExCmdRvt2DALVITIX.RvtDoc.GetElement(ld.NatureId);
            string natureName = nature != null ? nature.Name : "";

            LoadCaseType type;
            // Case-insensitive match on the nature name. A missing nature gives an empty name,
            // which falls to USER.
            switch (natureName.ToLowerInvariant())
            {
                case "dead": type = LoadCaseType.D; break;
                case "live": type = LoadCaseType.L; break;
                case "roof live": type = LoadCaseType.LR; break;
                case "wind": type = LoadCaseType.W; break;
                case "snow": type = LoadCaseType.S; break;
                case "seismic": type = LoadCaseType.E; break;
                case "temperature": type = LoadCaseType.T; break;
                default: type = LoadCaseType.USER; break;
            }

            // A case whose number is already stored is dropped by addSTLDCase.
            addSTLDCase(ld.Number, ld.Name, type, natureName);    // the name as the loads and combinations refer to it
        }
    }
}
