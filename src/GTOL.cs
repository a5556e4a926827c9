using DraftingExtensions;
using SolidWorks.Interop.sldworks;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Serialization;

namespace DiffTool
{
    public class GTOL : Annotation
    {
        /// <summary>
        /// GtolText lists the text positions of a sldworks.Gtol object used with GetText().
        /// </summary>
        private enum GtolText
        {
            Prefix = 1,
            Suffix = 2,
            UpperCallout = 3,
            LowerCallout = 4
        }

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
            var Object = (GTOL)DrawingObjectReference;
            var DiffObject = new DiffObject("GTOL");
            // The label is applied before the base comparison, so annotation-level differences and
            // frame differences share one identifier.
            Name = Diff.SelectName(Name, "GTOL");
            DiffObject.Add(base.Compare(Object, Name, IsVerbose));
            // Frames are compared in order through SequenceEqual. GTOLFrame does not override
            // Equals, so this compares references, and two deserialized frame lists count as
            // different unless they are the same instances.
            if (!Frames.SequenceEqual(Object.Frames))
            {
                DiffObject.Add("Frames", "frames", Name, Frames, Object.Frames);
            }
            if (UpperCallout != Object.UpperCallout)
            {
                DiffObject.Add("UpperCallout", "upper callout", Name, UpperCallout, Object.UpperCallout);
            }
            if (Prefix != Object.Prefix)
            {
                DiffObject.Add("Prefix", "prefix", Name, Prefix, Object.Prefix);
            }
            if (Suffix != Object.Suffix)
            {
                DiffObject.Add("Suffix", "suffix", Name, Suffix, Object.Suffix);
            }
            if (LowerCallout != Object.LowerCallout)
            {
                DiffObject.Add("LowerCallout", "lower callout", Name, LowerCallout, Object.LowerCallout);
            }
            if (BelowFrameText != Object.BelowFrameText)
            {
                DiffObject.Add("BelowFrameText", "below Frame text", Name, BelowFrameText, Object.BelowFrameText);
            }
            return DiffObject;
        }
        public List<GTOLFrame> Frames { get; set; }
        public string UpperCallout { get; set; }
        public string Prefix { get; set; }
        public string Suffix { get; set; }
        public string LowerCallout { get; set; }
        public string BelowFrameText { get; set; }
        /// <summary>
        /// GTOL is a parameterless constructor. This constructor is needed for the json serializer.
        /// </summary>
        public GTOL() : base() { }

        /// <summary>
        /// GTOL is a secondary constructor which takes as input a Annotation GTOL object. From a drawings sldworks.Annotation object,
        /// get the Gtol object with GetSpecificAnnotation() and cast to (Gtol). The secondary constructor allows for GTOL objects to
        /// extract data from that object.
        /// </summary>
        /// <param name="AnnotationReference">A drawing sldworks.Annotation object.</param>
        /// <param name="SheetName">The name of the sheet which contains the GTOL.</param>
        public GTOL(SolidWorks.Interop.sldworks.Annotation AnnotationReference, string SheetName) : base(AnnotationReference, SheetName)
        {
            var GTOLReference = (Gtol)AnnotationReference.GetSpecificAnnotation();

            Frames = [];
            // Frame indices for the Gtol API start at 1 and run through GetFrameCount inclusive.
            for (short i = 1, j = GTOLReference.GetFrameCount(); i <= j; i++)
            {
                var Frame = new GTOLFrame(GTOLReference, i, out bool IsEmpty);
                // Frames with no symbol, tolerance or datum are dropped, so empty trailing rows do
                // not produce differences.
                if (!IsEmpty)
                {
                    Frames.Add(Frame);
                }
            }
            // These values are the positions passed to GetText, taken from the GtolText enum;
            // changing the enum changes which text is read.
            UpperCallout = Application.FormatString(GTOLReference.GetText((int)GtolText.UpperCallout));
            Prefix = Application.FormatString(GTOLReference.GetText((int)GtolText.Prefix));
            Suffix = Application.FormatString(GTOLReference.GetText((int)GtolText.Suffix));
            LowerCallout = Application.FormatString(GTOLReference.GetText((int)GtolText.LowerCallout));
            BelowFrameText = string.Empty;
            // Below-frame text lines are also indexed from 1. They are joined with single spaces
            // and the trailing space is trimmed, so lines "A" and "B" give "A B".
            for (int i = 1, j = GTOLReference.GetBelowFrameTextLineCount(); i <= j; i++)
            {
                BelowFrameText += GTOLReference.GetBelowFrameTextAt(i) + " ";
            }
            BelowFrameText = Application.FormatString(BelowFrameText.TrimEnd());
        }
    }
}
