/*
 * Counts the results of a model update: members deleted, added and edited, each with an exception
 * count, plus edited materials, sections and thicknesses.
 */
namespace DALVITIX.G2R
{
  struct UpdateSummaryInfo
  {
    public int NumDeletedMem;
    public int NumDeletedMemExcp;
    public int NumAddedMem;
    public int NumAddedMemByDefaultSect;
    public int NumAddedMemExcp;
    public int NumEditMaterial;

    internal struct numEditedMem
    {
      public int NumEditByThicknessID;
      public int NumEditBySectionID;
      public int NumEditByMaterialID;
      public int NumEditByDefaultSection;
      public int NumEditByRotationAngle;
      public int NumEditByEndPoints;
    }

    public numEditedMem NumEditMem;
    public int NumEditMemExcp;
    public int NumEditSection;
    public int NumEditThickness;

    // helpers
    public int TotalEditMem()
    {
      // This adds the six per-reason edit counters and leaves out NumEditMemExcp. For example, 2
      // section edits and 3 end-point edits give 5.
      return NumEditMem.NumEditByThicknessID + NumEditMem.NumEditBySectionID + NumEditMem.NumEditByMaterialID + NumEditMem.NumEditByDefaultSection + NumEditMem.NumEditByRotationAngle + NumEditMem.NumEditByEndPoints;

    }
  }
}
