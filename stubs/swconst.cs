// Stand-in for the CAD host's interop assemblies (SolidWorks.Interop.swconst and
// SolidWorks.Interop.swpublished): only the constants and the add-in interface that the add-in uses.
// Enum values follow the add-in's own tables (Annotation._Types from code 1, DimensionValue tables
// from code 0, the owner constants of Annotation).
namespace SolidWorks.Interop.swconst
{
    public enum swAnnotationType_e
    {
        swCThread = 1, swDatumTag, swDatumTargetSym, swDisplayDimension, swGTol, swNote, swSFSymbol, swWeldSymbol,
        swCustomSymbol, swDowelSym, swLeader, swBlock, swCenterMarkSym, swTableAnnotation, swCenterLine,
        swDatumOrigin, swWeldBeadSymbol, swRevisionCloud, swPMI
    }

    public enum swAnnotationOwner_e
    {
        swAnnotationOwner_Unknown = 0, swAnnotationOwner_DrawingView = 1, swAnnotationOwner_DrawingSheet = 2,
        swAnnotationOwner_DrawingTemplate = 3
    }

    public enum swDimensionType_e
    {
        swDimensionTypeUnknown = 0, swOrdinateDimension, swLinearDimension, swAngularDimension, swArcLengthDimension,
        swRadialDimension, swDiameterDimension, swHorOrdinateDimension, swVertOrdinateDimension, swZAxisDimension,
        swChamferDimension, swHorLinearDimension, swVertLinearDimension, swScalarDimension, swRadialLinearDimension,
        swDiameterLinearDimension
    }

    public enum swTolType_e
    {
        swTolNONE = 0, swTolBASIC, swTolBILAT, swTolLIMIT, swTolSYMMETRIC, swTolMIN, swTolMAX, swTolMETRIC,
        swTolFITWITHTOL, swTolFITTOLONLY, swTolBLOCK, swTolGENERAL
    }

    public enum swSelectType_e
    {
        swSelDIMENSIONS = 14, swSelNOTES = 15, swSelSFSYMBOLS = 21, swSelGTOLS = 22, swSelDATUMTAGS = 36,
        swSelWELDS = 38, swSelDTMTARGS = 61, swSelCENTERLINES = 103, swSelDOWELSYMS = 86, swSelANNOTATIONTABLES = 98,
        swSelSUBSKETCHINST = 114, swSelWELDBEADS = 122, swSelREVISIONCLOUDS = 240
    }

    public enum swDocumentTypes_e { swDocNONE = 0, swDocPART, swDocASSEMBLY, swDocDRAWING }

    public enum swMessageBoxIcon_e { swMbWarning = 1, swMbInformation, swMbQuestion, swMbStop }

    public enum swMessageBoxBtn_e { swMbAbortRetryIgnore = 1, swMbOk, swMbOkCancel }

    public enum swUserPreferenceOption_e { swDetailingNoOptionSpecified = 0 }
}

namespace SolidWorks.Interop.swpublished
{
    /// <summary>
    /// The interface through which the host loads and unloads an add-in.
    /// </summary>
    public interface ISwAddin
    {
        bool ConnectToSW(object ThisSW, int Cookie);
        bool DisconnectFromSW();
    }
}
