/*
 * Snapshots a datum tag annotation, keeping its label alongside the shared annotation properties,
 * and reports a label mismatch after the base comparison.
 */
using DraftingExtensions;
using SolidWorks.Interop.sldworks;

namespace DiffTool
{
    public class DatumTag : Annotation
    {
        #region constructors

        public DatumTag() { }
        public DatumTag(SolidWorks.Interop.sldworks.Annotation AnnotationReference, string SheetName) : base(AnnotationReference, SheetName)
        {
            // The specific annotation is cast to the interop DatumTag, so this constructor throws
            // InvalidCastException for any other kind of annotation.
            SolidWorks.Interop.sldworks.DatumTag tag = (SolidWorks.Interop.sldworks.DatumTag)AnnotationReference.GetSpecificAnnotation();

            Label = tag.GetLabel();

            return;
        }

        #endregion

        #region properties

        public string Label { get; set; }

        #endregion

        #region methods

        public override DiffObject Compare(DrawingObject DrawingObjectReference, string Name, bool IsVerbose)
        {
            DatumTag otherDatumTag = (DatumTag)DrawingObjectReference;
            DiffObject diff = new DiffObject("datum tag");
            Name = Diff.SelectName(Name, "datum tag");

            // Base differences are added first, and the label uses ordinal string equality, so a
            // difference in case counts as a change.
            diff.Add(base.Compare(otherDatumTag, Name, IsVerbose));
            if (Label != otherDatumTag.Label) { diff.Add(nameof(Label), "label", Name, Label, otherDatumTag.Label); }

            return diff;
        }

        #endregion

    }
}
