/*
 * Reads a centerline annotation's type, style and lineweight from the first entry of its display
 * data, then compares them against another centerline after the shared annotation properties. Each
 * raw number becomes a label by indexing a static table. A range check runs first, so bad data
 * throws ApplicationDefinedException instead of IndexOutOfRangeException.
 */
using DraftingExtensions;
using SolidWorks.Interop.sldworks;
using System;

namespace DiffTool
{
    public class Centerline : Annotation
    {
        #region constructors

        public Centerline() { }
        public Centerline(SolidWorks.Interop.sldworks.Annotation AnnotationReference, string SheetName) : base(AnnotationReference, SheetName)
        {
            DisplayData centerlineData = (DisplayData)AnnotationReference.GetDisplayData();
            // Only the entry at index 0 is read, and the returned array must have exactly
            // _PropertiesLength elements before any element is used.
            double[] propertiesArray = (double[])centerlineData.GetLineAtIndex3(0);

            if (propertiesArray is null || propertiesArray.Length != _PropertiesLength) { throw new ApplicationDefinedException("DiffTool.Centerline.Centerline error code 0x1: Failed to get properties."); }
            // Elements 1, 2 and 3 hold the type, style and lineweight codes, and each is truncated
            // to int, so a value of 2.0 at element 2 selects _Styles[2], "phantom".
            if ((int)propertiesArray[1] < 0 || (int)propertiesArray[1] >= _Types.Length) { throw new ApplicationDefinedException("DiffTool.Centerline.Centerline error code 0x2: Failed to get type."); }
            Type = _Types[(int)propertiesArray[1]];
            if ((int)propertiesArray[2] < 0 || (int)propertiesArray[2] >= _Styles.Length) { throw new ApplicationDefinedException("DiffTool.Centerline.Centerline error code 0x3: Failed to get style."); }
            Style = _Styles[(int)propertiesArray[2]];
            // The lineweight code is shifted by one before indexing, so a raw -1 maps to index 0,
            // "none", and a raw 0 maps to "thin". A raw -2 or lower still fails the range check.
            int lineweightIndex = (int)propertiesArray[3] + 1;
            if (lineweightIndex < 0 || lineweightIndex >= _Lineweights.Length) { throw new ApplicationDefinedException("DiffTool.Centerline.Centerline error code 0x4: Failed to get lineweight."); }
            Lineweight = _Lineweights[lineweightIndex];

            return;
        }

        #endregion

        #region properties

        public string Type { get; set; }
        public string Style { get; set; }
        public string Lineweight { get; set; }

        #endregion

        #region methods

        public override DiffObject Compare(DrawingObject DrawingObjectReference, string Name, bool IsVerbose)
        {
            Centerline otherCenterline = (Centerline)DrawingObjectReference;
            DiffObject diff = new DiffObject("centerline");
            Name = Diff.SelectName(Name, "centerline");

            // The base Annotation comparison runs first, so its entries come before the
            // centerline-specific ones in the returned diff.
            diff.Add(base.Compare(otherCenterline, Name, IsVerbose));
            if (Type != otherCenterline.Type) { diff.Add(nameof(Type), "type", Name, Type, otherCenterline.Type); }
            if (Style != otherCenterline.Style) { diff.Add(nameof(Style), "style", Name, Style, otherCenterline.Style); }
            if (Lineweight != otherCenterline.Lineweight) { diff.Add(nameof(Lineweight), "lineweight", Name, Lineweight, otherCenterline.Lineweight); }

            return diff;
        }

        #endregion

        #region fields

        /// <summary>
        /// The order of each table below must match the numeric codes it is indexed by. Reordering
        /// or inserting an entry silently changes which label a code receives, and in _Lineweights
        /// every position also absorbs the +1 shift.
        /// </summary>
        private readonly static int _PropertiesLength = 10;
        private readonly static string[] _Types = new string[]
        {
            "visible",
            "hidden",
            "sketch",
            "detail",
            "section",
            "dimension",
            "center",
            "hatch",
            "tangent"
        };
        private readonly static string[] _Styles = new string[]
        {
            "solid",
            "dashed",
            "phantom",
            "chain",
            "center",
            "stitch",
            "thin/thick chain",
            "default"
        };
        private readonly static string[] _Lineweights = new string[]
        {
            "none",
            "thin",
            "normal",
            "thick #1",
            "thick #2",
            "thick #3",
            "thick #4",
            "thick #5",
            "thick #6",
            "number",
            "layer",
            "custom"
        };

        #endregion

    }
}
