/*
 * Captures a weld bead annotation for diffing. The constructor runs the base annotation capture,
 * then stores whether the bead is solid-filled as words. Compare labels the pair, merges the base
 * comparison and adds an entry when the fill state differs.
 */
using SolidWorks.Interop.sldworks;


using DraftingExtensions;

namespace DiffTool
{
    public class WeldBead : Annotation
    {
        public string IsSolidFilled
        {
            get;
            set;
        }

        public override DiffObject Compare(DrawingObject DrawingObjectReference, string Name, bool IsVerbose)
        {
            WeldBead Previous = (WeldBead)DrawingObjectReference;

            DiffObject Result = new DiffObject("weld bead");

            // The label is picked before the base comparison, so both use it.
            Name = Diff.SelectName(Name, "weld bead");
            Result.Add(base.Compare(Previous, Name, IsVerbose));

            if (this.IsSolidFilled != Previous.IsSolidFilled)
            {
                Result.Add("IsSolidFilled", "solid fill", Name, this.IsSolidFilled, Previous.IsSolidFilled);
            }

            return Result;
        }

        public WeldBead()
        {
        }

        public WeldBead(SolidWorks.Interop.sldworks.Annotation AnnotationReference, string SheetName) : base(AnnotationReference, SheetName)
        {
            SolidWorks.Interop.sldworks.WeldBead Instance = (SolidWorks.Interop.sldworks.WeldBead)AnnotationReference.GetSpecificAnnotation();

            this.IsSolidFilled = Instance.SolidFill ? "filled" : "not filled";
        }
    }
}
