using System.Collections;
using Autodesk.Revit.DB;

namespace DALVITIX
{
    // one *REVITMGTMAP row: Revit element id, MGT number, type ("element", "section", "material", ...)
    class IDMAP
    {
        public ElementId revit;
        public int gen;
        public string type;

        public IDMAP() { }

        public IDMAP(ElementId revit, int gen, string type)
        {
            this.revit = revit;
            this.gen = gen;
            this.type = type;
        }

        // Revit id of an MGT number read from the original file, InvalidElementId when absent
        public static ElementId GetRevitID(int gen, string type)
        {
            // Linear scan of all mappings. The first with an equal number and a case-sensitively
            // equal type wins, in the order Values yields.
            foreach (object o in ImptDatabase.IDs.Mapping.Values)
            {
                IDMAP id = (IDMAP)o;
                if (id.gen == gen && id.type == type)
                    return id.revit;
            }
            return ElementId.InvalidElementId;
        }
    }
}
