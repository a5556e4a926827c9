/*
 * Captures one block instance from a drawing sheet as plain values and reports how two such
 * snapshots differ. The constructor reads layer, visibility and scale from the live
 * SketchBlockInstance once. Compare then uses only these stored properties and adds one DiffObject
 * entry for each property that differs.
 */
using DraftingExtensions;
using SolidWorks.Interop.sldworks;
using System;

namespace DiffTool
{
    public class BlockInstance : DrawingObject
    {
        #region constructors

        public BlockInstance() { }
        public BlockInstance(SketchBlockInstance Instance, string SheetName) : base("block instance")
        {
            this.SheetName = SheetName;
            Layer = string.IsNullOrEmpty(Instance.Layer) ? "none" : Instance.Layer.ToLower();
            // Visible is used directly as an index into the inherited visibility table, so any
            // value outside that table stops construction instead of indexing out of range.
            if (Instance.Visible < 0 || Instance.Visible >= _ObjectVisibility.Length) { throw new ApplicationDefinedException("DiffTool.BlockInstance.BlockInstance error code 0x1: Failed to get visibility."); }
            Visibility = _ObjectVisibility[Instance.Visible];
            // Scale is rounded to DoubleConverter.Digits places, so two scales that round to the
            // same value pass the exact != test in Compare.
            ScaleDecimal = Math.Round(Instance.Scale2, DoubleConverter.Digits);

            return;
        }

        #endregion

        #region properties

        public string SheetName { get; set; }
        public string Layer { get; set; }
        public string Visibility { get; set; }
        public double ScaleDecimal { get; set; }

        #endregion

        #region methods

        public override DiffObject Compare(DrawingObject DrawingObjectReference, string Name, bool IsVerbose)
        {
            // The cast throws InvalidCastException if the other object is not a BlockInstance, and
            // unlike the annotation types no base comparison is added.
            BlockInstance otherBlockInstance = (BlockInstance)DrawingObjectReference;
            DiffObject diff = new DiffObject("block instance");
            Name = Diff.SelectName(Name, "block instance");

            if (SheetName != otherBlockInstance.SheetName) { diff.Add(nameof(SheetName), "sheet Name", Name, SheetName, otherBlockInstance.SheetName); }
            if (Layer != otherBlockInstance.Layer) { diff.Add(nameof(Layer), "layer", Name, Layer, otherBlockInstance.Layer); }
            if (Visibility != otherBlockInstance.Visibility) { diff.Add(nameof(Visibility), "visibility", Name, Visibility, otherBlockInstance.Visibility); }
            if (ScaleDecimal != otherBlockInstance.ScaleDecimal) { diff.Add(nameof(ScaleDecimal), "scale", Name, ScaleDecimal, otherBlockInstance.ScaleDecimal); }


            return diff;
        }

        #endregion

    }
}
