/*
 * Captures the properties shared by every SolidWorks drawing annotation as plain strings and
 * counts, and reports which of them differ between two captures. Resolve reads an annotation's
 * type code and hands it to the matching subclass constructor, or returns null for types it does
 * not handle. The protected constructor reads the owner, dangling state, visibility, layer, color
 * and leader counts from the live annotation. Compare then checks these stored values against an
 * earlier capture and records each mismatch in a DiffObject.
 */
using DraftingExtensions;
using SolidWorks.Interop.swconst;

namespace DiffTool
{
    public class Annotation : DrawingObject
    {
        public string SheetName { get; set; }
        public string Owner { get; set; }
        public string Layer { get; set; }
        public string Color { get; set; }
        public string Visibility { get; set; }
        public string IsDangling { get; set; }
        public int MultiJogLeaderCount { get; set; }
        public int ArrowHeadCount { get; set; }
        public int LeaderCount { get; set; }
        /// <summary>
        /// Casts the reference to Annotation, so passing any other DrawingObject throws
        /// InvalidCastException. Each property that differs adds one entry holding its property
        /// name, a readable label, the caller's Name, then the current value followed by the
        /// previous one. When everything matches, no entries are added.
        /// </summary>
        public override DiffObject Compare(DrawingObject DrawingObjectReference, string Name, bool IsVerbose)
        {
            Annotation Previous = (Annotation)DrawingObjectReference;
            DiffObject Result = new DiffObject(nameof(Annotation));
            if (SheetName != Previous.SheetName)
            {
                Result.Add(nameof(SheetName), "sheet Name", Name, SheetName, Previous.SheetName);
            }
            if (Owner != Previous.Owner)
            {
                Result.Add(nameof(Owner), "owner", Name, Owner, Previous.Owner);
            }
            if (Layer != Previous.Layer)
            {
                Result.Add(nameof(Layer), "layer", Name, Layer, Previous.Layer);
            }
            if (Color != Previous.Color)
            {
                Result.Add(nameof(Color), "color", Name, Color, Previous.Color);
            }
            if (Visibility != Previous.Visibility)
            {
                Result.Add(nameof(Visibility), "visibility", Name, Visibility, Previous.Visibility);
            }
            if (MultiJogLeaderCount != Previous.MultiJogLeaderCount)
            {
                Result.Add(nameof(MultiJogLeaderCount), "multi-jog leader count", Name, MultiJogLeaderCount, Previous.MultiJogLeaderCount);
            }
            if (ArrowHeadCount != Previous.ArrowHeadCount)
            {
                Result.Add(nameof(ArrowHeadCount), "arrowhead count", Name, ArrowHeadCount, Previous.ArrowHeadCount);
            }
            if (LeaderCount != Previous.LeaderCount)
            {
                Result.Add(nameof(LeaderCount), "leader count", Name, LeaderCount, Previous.LeaderCount);
            }
            if (IsDangling != Previous.IsDangling)
            {
                Result.Add(nameof(IsDangling), "dangling state", Name, IsDangling, Previous.IsDangling);
            }
            return Result;
        }
        /// <summary>
        /// Any type code not listed here, such as leader, block or center mark, returns null, so
        /// callers must check the result. App is passed only to Dimension, and IsTitleBlockNote
        /// only to Note.
        /// </summary>
        public static DrawingObject Resolve(SolidWorks.Interop.sldworks.SldWorks App, SolidWorks.Interop.sldworks.Annotation AnnotationReference, bool IsTitleBlockNote, string SheetName)
        {
            return (swAnnotationType_e)AnnotationReference.GetType() switch
            {
                swAnnotationType_e.swDatumTag => new DatumTag(AnnotationReference, SheetName),
                swAnnotationType_e.swDatumTargetSym => new DatumTarget(AnnotationReference, SheetName),
                swAnnotationType_e.swDisplayDimension => new Dimension(App, AnnotationReference, SheetName),
                swAnnotationType_e.swGTol => new GTOL(AnnotationReference, SheetName),
                swAnnotationType_e.swNote => new Note(AnnotationReference, IsTitleBlockNote, SheetName),
                swAnnotationType_e.swSFSymbol => new SurfaceFinish(AnnotationReference, SheetName),
                swAnnotationType_e.swWeldSymbol => new WeldSymbol(AnnotationReference, SheetName),
                swAnnotationType_e.swDowelSym => new Dowel(AnnotationReference, SheetName),
                swAnnotationType_e.swTableAnnotation => new TableAnnotation(AnnotationReference, SheetName),
                swAnnotationType_e.swCenterLine => new Centerline(AnnotationReference, SheetName),
                swAnnotationType_e.swWeldBeadSymbol => new WeldBead(AnnotationReference, SheetName),
                swAnnotationType_e.swRevisionCloud => new RevisionCloud(AnnotationReference, SheetName),
                _ => null
            };
        }
        /// <summary>
        /// Leaves every string null and every count zero.
        /// </summary>
        public Annotation() { }
        /// <summary>
        /// The base name comes from _Types at index type code minus one, so code 1 gives "c thread"
        /// and code 4 gives "dimension". A code below 1 or above 19 throws
        /// IndexOutOfRangeException.
        /// </summary>
        protected Annotation(SolidWorks.Interop.sldworks.Annotation AnnotationReference, string SheetName) : base(_Types[AnnotationReference.GetType() - 1])
        {
            this.SheetName = SheetName;

            // Unknown owner codes, including 0, leave Owner as an empty string.
            switch (AnnotationReference.OwnerType)
            {
                case _OwnerView:
                    // Owner is cast to View only in this case, because only view-owned annotations
                    // are read as views here.
                    SolidWorks.Interop.sldworks.View ViewReference = (SolidWorks.Interop.sldworks.View)AnnotationReference.Owner;
                    Owner = ViewReference.GetName2();
                    break;
                case _OwnerSheet:
                    Owner = "drawing sheet";
                    break;
                case _OwnerTemplate:
                    Owner = "drawing template";
                    break;
                default:
                    Owner = string.Empty;
                    break;
            }
            // Stored as words rather than a bool so that a diff entry reads naturally.
            IsDangling = AnnotationReference.IsDangling() ? "dangling" : "not dangling";
            // Range check on Visible before it is used as an index into the visibility name table;
            // out-of-range values throw instead of indexing past the table.
            if (AnnotationReference.Visible < 0 || AnnotationReference.Visible >= _ObjectVisibility.Length)
            {
                throw new ApplicationDefinedException("DiffTool.Annotation.Annotation error code 0x1: Failed to get visibility.");
            }
            Visibility = _ObjectVisibility[AnnotationReference.Visible];
            // A null or empty layer is stored as "none", so the two cases compare equal.
            Layer = string.IsNullOrEmpty(AnnotationReference.Layer) ? "none" : AnnotationReference.Layer;
            // The packed color keeps red in the low byte, then green, then blue. For example,
            // 0x00FF8040 gives rgb(64, 128, 255). Because >> binds tighter than &, each shift
            // happens before its mask.
            Color = $"rgb({AnnotationReference.Color & 255}, {AnnotationReference.Color >> 8 & 255}, {AnnotationReference.Color >> 16 & 255})";
            LeaderCount = AnnotationReference.GetLeaderCount();
            ArrowHeadCount = AnnotationReference.GetArrowHeadCount();
            MultiJogLeaderCount = AnnotationReference.GetMultiJogLeaderCount();
        }
        /// <summary>
        /// These values must match the owner type codes that OwnerType returns, where 0 is unknown.
        /// </summary>
        const int
            _OwnerView = 1,
            _OwnerSheet = 2,
            _OwnerTemplate = 3;
        /// <summary>
        /// Display names indexed by annotation type code minus one, so the order must follow the
        /// type codes starting at 1.
        /// </summary>
        static string[] _Types = new string[]
        {
            "c thread",
            "datum tag",
            "datum target",
            "dimension",
            "GTOL",
            "note",
            "surface finish",
            "weld symbol",
            "custom",
            "dowel",
            "leader",
            "block",
            "center mark",
            "table",
            "center line",
            "datum origin",
            "weld bead",
            "revision cloud",
            "PMI"
        };
    }
}
