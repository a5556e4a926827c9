/*
 * Snapshots a datum target symbol and compares two snapshots after the shared annotation
 * comparison. The snapshot holds the symbol's display flags, target-area shape and size, free text
 * and datum reference labels. The constructor turns boolean flags into words such as "visible" or
 * "outside" and turns the shape code into a name through _AreaShapes. GetAreaSize builds a size
 * string from that same code, and the array properties are compared by order and content.
 */
using DraftingExtensions;
using SolidWorks.Interop.sldworks;
using System;
using System.Linq;

namespace DiffTool
{
    public class DatumTarget : Annotation
    {
        /// <summary>
        /// Builds the area size string from the shape code. Codes 1 and 2 use the first size value
        /// alone, and code 3 joins the first and second with "x", so "10" and "5" give "10x5". Any
        /// other code, including 0, gives an empty string.
        /// </summary>
        private string GetAreaSize(DatumTargetSym Target, int Shape)
        {
            string size;
            switch (Shape)
            {
                case 1:
                    size = Target.GetTargetAreaSize(0);
                    break;
                case 2:
                    size = Target.GetTargetAreaSize(0);
                    break;
                case 3:
                    size = Target.GetTargetAreaSize(0) + "x" + Target.GetTargetAreaSize(1);
                    break;
                default:
                    size = string.Empty;
                    break;
            }
            return size;
        }

        #region constructors

        public DatumTarget() { }
        public DatumTarget(SolidWorks.Interop.sldworks.Annotation AnnotationReference, string SheetName) : base(AnnotationReference, SheetName)
        {
            DatumTargetSym target = (DatumTargetSym)AnnotationReference.GetSpecificAnnotation();

            int shape = target.GetTargetShape();

            // The shape code is checked before any property is set, so an out-of-range code throws
            // before GetAreaSize is reached.
            if (shape < 0 || shape >= _AreaShapes.Length) { throw new ApplicationDefinedException("DiffTool.DatumTarget.DatumTarget error code 0x1: Failed to get area shape."); }
            SymbolVisibility = target.GetDisplaySymbol() ? "visible" : "hidden";
            AreaShape = _AreaShapes[shape];
            AreaSize = GetAreaSize(target, shape);
            AreaVisibility = target.GetDisplayTargetArea() ? "visible" : "hidden";
            AreaLocation = target.GetDisplaySizeOutside() ? "outside" : "inside";
            // TextItems is sized from the reported count and filled by index, so its length
            // matches TextItemCount for every object built here.
            TextItemCount = target.GetTextCount();
            TextItems = new string[TextItemCount];
            for (int i = 0; i < TextItemCount; i++) { TextItems[i] = target.GetTextAtIndex(i); }
            // Exactly three labels, at indexes 0 to 2, are always read, so both arrays compared
            // later have length three.
            DatumReferenceLabels = new string[3];
            for (int i = 0; i < 3; i++) { DatumReferenceLabels[i] = target.GetDatumReferenceLabel(i); }

            return;
        }

        #endregion

        #region properties

        public string[] DatumReferenceLabels { get; set; }
        public string[] TextItems { get; set; }
        public string AreaShape { get; set; }
        public string AreaSize { get; set; }
        public string AreaLocation { get; set; }
        public string AreaVisibility { get; set; }
        public string SymbolVisibility { get; set; }
        public int TextItemCount { get; set; }

        #endregion

        #region methods

        public override DiffObject Compare(DrawingObject DrawingObjectReference, string Name, bool IsVerbose)
        {
            DatumTarget otherDatumTarget = (DatumTarget)DrawingObjectReference;
            DiffObject diff = new DiffObject("datum target");
            Name = Diff.SelectName(Name, "datum target");

            diff.Add(base.Compare(otherDatumTarget, Name, IsVerbose));
            if (SymbolVisibility != otherDatumTarget.SymbolVisibility) { diff.Add(nameof(SymbolVisibility), "symbol visibility", Name, SymbolVisibility, otherDatumTarget.SymbolVisibility); }
            if (AreaVisibility != otherDatumTarget.AreaVisibility) { diff.Add(nameof(AreaVisibility), "area visibility", Name, AreaVisibility, otherDatumTarget.AreaVisibility); }
            if (AreaShape != otherDatumTarget.AreaShape) { diff.Add(nameof(AreaShape), "area shape", Name, AreaShape, otherDatumTarget.AreaShape); }
            if (AreaSize != otherDatumTarget.AreaSize) { diff.Add(nameof(AreaSize), "area size", Name, AreaSize, otherDatumTarget.AreaSize); }
            if (AreaLocation != otherDatumTarget.AreaLocation) { diff.Add(nameof(AreaLocation), "area location", Name, AreaLocation, otherDatumTarget.AreaLocation); }
            // The count is reported apart from the items, so a target with one extra text item
            // produces both a count entry and a text items entry.
            if (TextItemCount != otherDatumTarget.TextItemCount)
            {
                diff.Add(nameof(TextItemCount), "text item count", Name, TextItemCount, otherDatumTarget.TextItemCount);
            }
            // SequenceEqual compares element by element in order, so the same text items in a
            // different order count as a difference.
            if(!Enumerable.SequenceEqual(TextItems, otherDatumTarget.TextItems))
            {
                diff.Add(nameof(TextItems), "text items", Name, TextItems, otherDatumTarget.TextItems);
            }
            if (!Enumerable.SequenceEqual(DatumReferenceLabels, otherDatumTarget.DatumReferenceLabels))
            {
                diff.Add(nameof(DatumReferenceLabels), "datum reference labels", Name, DatumReferenceLabels, otherDatumTarget.DatumReferenceLabels);
            }

            return diff;
        }

        #endregion

        #region fields

        /// <summary>
        /// Indexed by the shape code from GetTargetShape, and GetAreaSize relies on the same order,
        /// with 3 meaning rectangle.
        /// </summary>
        private readonly static string[] _AreaShapes = new string[]
        {
            "none",
            "point",
            "circle",
            "rectangle"
        };

        #endregion

    }
}
