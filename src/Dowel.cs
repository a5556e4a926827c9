using SolidWorks.Interop.sldworks;
using System.Linq;
using System.Text.Json.Serialization;

namespace DiffTool
{
    public class Dowel : Annotation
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
            var Object = (Dowel)DrawingObjectReference;
            var DiffObject = new DiffObject("dowel");
            // The name gets the "dowel" label before the base comparison, so inherited differences
            // report under the same label as Orientation.
            Name = Diff.SelectName(Name, "dowel");
            DiffObject.Add(base.Compare(Object, Name, IsVerbose));
            if (Orientation != Object.Orientation)
            {
                DiffObject.Add("Orientation", "orientation", Name, Orientation, Object.Orientation);
            }
            return DiffObject;
        }

        public string Orientation { get; set; }
        /// <summary>
        /// Dowel is a parameterless constructor. This constructor is needed for the json serializer.
        /// </summary>
        public Dowel() : base() { }

        /// <summary>
        /// Dowel is a secondary constructor which takes as input a Annotation dowel symbol object. From a drawings sldworks.Annotation object,
        /// get the dowel symbol object with GetSpecificAnnotation() and cast to (DowelSymbol). The secondary constructor allows for Dowel objects to
        /// extract data from that object.
        /// </summary>
        /// <param name="AnnotationReference">A drawing sldworks.Annotation object.</param>
        /// <param name="SheetName">The name of the sheet which contains the dowel symbol.</param>
        public Dowel(SolidWorks.Interop.sldworks.Annotation AnnotationReference, string SheetName) : base(AnnotationReference, SheetName)
        {
            // The flag is stored as text so the diff output shows a readable state and a plain
            // string comparison is enough.
            Orientation = ((DowelSymbol)AnnotationReference.GetSpecificAnnotation()).Flipped ? "flipped" : "not flipped";
        }
    }
}
