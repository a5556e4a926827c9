using DraftingExtensions;
using SolidWorks.Interop.sldworks;
using System.Linq;
using System.Text.Json.Serialization;

namespace DiffTool
{
    public class RevisionCloud : Annotation
    {
        /// <summary>
        /// Compare calls the virtual Compare function in the base object, which returns a DiffObject. Any members
        /// which need to be compared are then appended to the DiffObject and it is returned.
        /// </summary>
        /// <param name="DrawingObjectReference">The object to compare to.</param>
        /// <param name="Name">The name of the current drawing, sheet, view, etc. This name is used as a basic identifier
        /// to specify which objects have differences. Ex. Sheet1 Top Note1, etc.</param>
        /// <param name="IsVerbose">Indicates if the verbose output Flag (-v) was set.</param>
        public override DiffObject Compare(DrawingObject DrawingObjectReference, string Name, bool IsVerbose)
        {
            var Object = (RevisionCloud)DrawingObjectReference;
            var DiffObject = new DiffObject("revision cloud");
            Name = Diff.SelectName(Name, "revision cloud");
            DiffObject.Add(base.Compare(Object, Name, IsVerbose));
            // The radius is rounded in the constructor to DoubleConverter.Digits, so exact
            // comparison works for values from the drawing and values read back from JSON.
            if (MaxArcRadius != Object.MaxArcRadius)
            {
                DiffObject.Add("MaxArcRadius", "max arc radius", Name, MaxArcRadius, Object.MaxArcRadius);
            }
            if (Shape != Object.Shape)
            {
                DiffObject.Add("Shape", "shape", Name, Shape, Object.Shape);
            }
            // Only the number of path points is compared, so moving points without adding or
            // removing any gives no difference.
            if (PathPointCount != Object.PathPointCount)
            {
                DiffObject.Add("PathPointCount", "path point count", Name, PathPointCount, Object.PathPointCount);
            }
            return DiffObject;
        }
        public double MaxArcRadius { get; set; }
        public string Shape { get; set; }
        public int PathPointCount { get; set; }
        /// <summary>
        /// If more shapes other than swRevisionCloudShape_e.swRevisionCloud_FreeHand, swRevisionCloud_Ellipse,
        /// swRevisionCloud_Rectangle, or swRevisionCloud_Polygon exist, then additional strings will be needed in this array.
        /// </summary>
        private static string[] _Shapes = [
            "free hand",
            "ellipse",
            "rectangle",
            "polygon"];

        /// <summary>
        /// RevisionCloud is a parameterless constructor. This constructor is needed for the json serializer.
        /// </summary>
        public RevisionCloud() : base() { }

        /// <summary>
        /// RevisionCloud is a secondary constructor which takes as input a Annotation RevisionCloudReference object. From a drawings sldworks.Annotation object,
        /// get the revision cloud object with GetSpecificAnnotation() and cast to (RevisionCloud). The secondary constructor allows for
        /// RevisionCloud objects to extract data from that object.
        /// </summary>
        /// <param name="AnnotationReference">A drawing sldworks.Annotation object.</param>
        /// <param name="SheetName">The name of the sheet which contains the revision cloud.</param>
        public RevisionCloud(SolidWorks.Interop.sldworks.Annotation AnnotationReference, string SheetName) : base(AnnotationReference, SheetName)
        {
            var RevisionCloudReference = (SolidWorks.Interop.sldworks.RevisionCloud)AnnotationReference.GetSpecificAnnotation();
            // Rounding to the same digits used by the JSON writer keeps a read-back value equal to
            // one just taken from the drawing.
            MaxArcRadius = System.Math.Round(RevisionCloudReference.ArcRadius, DoubleConverter.Digits);
            PathPointCount = RevisionCloudReference.GetPathPointCount();
            // The shape value is used directly as the index into _Shapes. Values outside the known
            // shapes throw rather than indexing out of range.
            if (RevisionCloudReference.Shape < 0 || RevisionCloudReference.Shape >= _Shapes.Length)
            {
                throw new ApplicationDefinedException("DiffTool.RevisionCloud.RevisionCloud error code 0x1: Failed to get shape.");
            }
            Shape = _Shapes[RevisionCloudReference.Shape];
        }
    }
}
