/*
 * Holds the fixed English texts that the export and import show to users or write to the log. Some
 * are composite format strings whose {0} to {3} placeholders must match, in number and order, the
 * arguments passed with them. Many Start and Finish texts end with a space, and the Summary texts
 * end with ": ", so that an element id, count or phrase can be appended directly.
 */
namespace DALVITIX
{
    // user and log texts
    static class RevitMgtText
    {
        // export
        public const string CHMFileName = "DALVITIX.chm";
        /// <summary>
        /// StartImportMgtForm shows this text when any of its three file names is empty after
        /// trimming.
        /// </summary>
        public const string EnterNecessaryFileName = "Enter the model file name and the backup file name.";
        public const string ExistingFile = "Existing File";
        /// <summary>
        /// {0} takes the name of the file that would be overwritten.
        /// </summary>
        public const string OverWriteFile = "{0} already exists. Do you want to overwrite it?";
        public const string OpenHelpFileError = "Cannot open the help file.";
        /// <summary>
        /// {0} is the grid name in this text and in the next one.
        /// </summary>
        public const string GridLineIsCurved = "Grid {0} is curved and was not exported.";
        public const string GridLineNotRegular = "Grid {0} is not parallel to the X or Y axis and was not exported.";
        /// <summary>
        /// Takes four arguments: the three coordinates of the missing node, then the area load.
        /// </summary>
        public const string NotFoundSupportPointForAreaload = "No node at ({0}, {1}, {2}) supports area load {3}; the load was not exported.";
        /// <summary>
        /// Takes three arguments: the two node numbers, then the area load.
        /// </summary>
        public const string NotFoundSupportBeamForAreaload = "No beam between nodes {0} and {1} supports area load {2}; the load was not exported.";

        // import
        public const string ImportMgtAndUpdateRevit = "Update Revit Model from norbevia Civil";
        public const string UpdateRevitModel = "Updating Revit model...";
        public const string StartUpdateRevit = "Start updating the Revit model.";
        public const string FailUpdateRevit = "Failed to update the Revit model.";
        public const string FinishUpdateRevit = "Finished updating the Revit model.";
        public const string UpdateSummary = "Update Summary";
        public const string StartModifyElement = "Start modifying element";
        public const string FinishModifyElement = "Finished modifying element ";
        public const string StartDeleteElement = "Start deleting element ";
        public const string FinishDeleteElement = "Finished deleting element ";
        public const string StartAddNewElement = "Start adding element ";
        public const string FinishAddNewElement = "Finished adding element ";
        /// <summary>
        /// Used as a separator when texts are joined piece by piece.
        /// </summary>
        public const string OneSpace = " ";
        public const string WrongTypeSection = "The section type does not fit the element";
        public const string UpdateColumnNotVertical = "The column is no longer vertical";
        /// <summary>
        /// The leading space lets this follow another message without a separator.
        /// </summary>
        public const string CheckLogFile = " See the log file.";
        public const string Skipped = "skipped";
        public const string SummaryComplete = "done";
        /// <summary>
        /// These labels end with ": " so that the count or list can follow on the same line.
        /// </summary>
        public const string SummaryEditThick = "Thicknesses edited: ";
        public const string SummaryEditSection = "Sections edited: ";
        public const string SummaryEditMaterial = "Materials edited: ";
        public const string SummaryDelete = "Members deleted: ";
        public const string SummaryNewMember = "Members added: ";
        public const string SummarySetDefault = "with the default section";
        public const string SummaryEditMember = "Members edited: ";
        /// <summary>
        /// The "by ..." phrases and SummarySetDefault read as qualifiers appended after a summary
        /// label.
        /// </summary>
        public const string SummaryEndPoints = "by end points";
        public const string SummaryThicknessID = "by thickness";
        public const string SummarySectionID = "by section";
        public const string SummaryMaterialID = "by material";
        public const string SummaryDefaultSection = "by default section";
        public const string SummaryRotationAngle = "by rotation angle";
    }
}
