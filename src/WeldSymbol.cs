/*
 * Turns a SolidWorks weld symbol annotation into plain strings and one count, then reports which
 * of those values differ from another instance. The constructor reads each setting from the
 * specific weld symbol and maps numbered states to readable text through the static tables. It
 * throws on any number outside a table. Compare checks the base annotation fields first and then
 * each stored value, so both objects must already be filled.
 */
using DraftingExtensions;
using SolidWorks.Interop.sldworks;

namespace DiffTool;

/// <summary>
/// Every setting except the triangle count is held as a string, so Compare treats flags and states
/// the same way and reports them as readable words.
/// </summary>
public class WeldSymbol : Annotation {
   /// <summary>
   /// Each table is indexed by the SolidWorks state number minus one, so its order must match that
   /// numbering; for example contour state 3 gives index 2, "convex".
   /// </summary>
   private static string[] _ContourStates = ["none", "flat", "convex", "concave"];
   private static string[] _FieldWeldStates = ["no field weld", "field weld"];
   private static string[] _SymmetryStates = ["symmetric", "not symmetric with a dashed line above", "not symmetric with a dashed line below"];
   public string FieldWeldProcess { get; set; }
   public string IsPeripheral { get; set; }
   public string IsProcessIndicated { get; set; }
   public string IsProcessReference { get; set; }
   public string IsStaggered { get; set; }
   public string IsAttached { get; set; }
   public string Symmetry { get; set; }
   public string OtherSideContour { get; set; }
   public string ArrowSideContour { get; set; }
   public string OtherSideLeftText { get; set; }
   public string ArrowSideLeftText { get; set; }
   public string ProcessText { get; set; }
   public string OtherSideRightText { get; set; }
   public string ArrowSideRightText { get; set; }
   public string OtherSideStaggerText { get; set; }
   public string ArrowSideStaggerText { get; set; }
   public string OtherSideWeldSymbol { get; set; }
   public string ArrowSideWeldSymbol { get; set; }
   public int TriangleCount { get; set; }
   public WeldSymbol() : base() { }
   /// <summary>
   /// The base constructor runs first with the same annotation and sheet name. The explicit cast
   /// below throws on an object of another type, so the null check only catches a null result.
   /// </summary>
   public WeldSymbol(SolidWorks.Interop.sldworks.Annotation annotation, string sheetName) : base(annotation, sheetName) {
      SolidWorks.Interop.sldworks.WeldSymbol symbol = (SolidWorks.Interop.sldworks.WeldSymbol)annotation.GetSpecificAnnotation();
      if (symbol == null) throw new ApplicationDefinedException("DiffTool.WeldSymbol error code 0x01: Symbol cannot be null.");
      // Field weld state 1 or 2 becomes index 0 or 1; any other number, including 0, fails the
      // range check and throws before a table entry is read.
      int index = symbol.GetFieldWeld() - 1;
      if (index < 0 || index >= _FieldWeldStates.Length) throw new ApplicationDefinedException("DiffTool.WeldSymbol error code 0x02: Failed to get field state.");
      FieldWeldProcess = _FieldWeldStates[index];
      // Flags are stored as fixed word pairs, so a changed flag is reported as the two words
      // rather than true and false.
      IsPeripheral = symbol.GetPeripheral() ? "peripheral" : "not peripheral";
      IsProcessIndicated = symbol.GetProcess() ? "specified" : "unspecified";
      IsProcessReference = symbol.GetProcessReference() ? "referenced" : "unreferenced";
      IsStaggered = symbol.GetStagger() ? "staggered" : "not staggered";
      IsAttached = symbol.IsAttached() ? "attached" : "unattached";
      // The index variable is reused for each table; symmetry state 3 gives index 2, the dashed
      // line below text, while 4 or more throws.
      index = symbol.GetSymmetric() - 1;
      if (index < 0 || index >= _SymmetryStates.Length) throw new ApplicationDefinedException("DiffTool.WeldSymbol error code 0x03: Failed to get symmetry state.");
      Symmetry = _SymmetryStates[index];
      // GetContour(true) fills the other side and GetContour(false) the arrow side, each with its
      // own error code so a failure names the side.
      index = symbol.GetContour(true) - 1;
      if (index < 0 || index >= _ContourStates.Length) throw new ApplicationDefinedException("DiffTool.WeldSymbol error code 0x04: Failed to get other side contour state.");
      OtherSideContour = _ContourStates[index];
      index = symbol.GetContour(false) - 1;
      if (index < 0 || index >= _ContourStates.Length) throw new ApplicationDefinedException("DiffTool.WeldSymbol error code 0x05: Failed to get arrow side contour state.");
      ArrowSideContour = _ContourStates[index];
      // Text slots 1 to 4 fill the other side left, weld symbol, right and stagger values, slots 5
      // to 8 the arrow side values in the same order, and slot 9 the process text; the assignments
      // are not in slot order, so keep each slot paired with its property.
      OtherSideLeftText = symbol.GetText(1);
      ArrowSideLeftText = symbol.GetText(5);
      ProcessText = symbol.GetText(9);
      OtherSideRightText = symbol.GetText(3);
      ArrowSideRightText = symbol.GetText(7);
      OtherSideStaggerText = symbol.GetText(4);
      ArrowSideStaggerText = symbol.GetText(8);
      OtherSideWeldSymbol = symbol.GetText(2);
      ArrowSideWeldSymbol = symbol.GetText(6);
      TriangleCount = symbol.GetTriangleCount();
   }
   /// <summary>
   /// Returns a DiffObject holding the base annotation differences plus one entry per differing
   /// value, with the field name, a label, the chosen name, this value and the reference value.
   /// </summary>
   public override DiffObject Compare(DrawingObject DrawingObjectReference, string Name, bool isVerbose) {
      // An object of another drawing type makes this cast throw, so only a null reference reaches
      // the check below.
      WeldSymbol symbolRef = (WeldSymbol)DrawingObjectReference;
      if (symbolRef == null) throw new ApplicationDefinedException("DiffTool.WeldSymbol.Compare error code 0x01: Symbol cannot be null.");
      DiffObject diffObject = new("weld symbol");
      // Name is replaced before the base comparison so base entries and the entries here carry the
      // same name.
      Name = Diff.SelectName(Name, "weld symbol");
      diffObject.Add(base.Compare(symbolRef, Name, isVerbose));
      // String != compares text by value, so two null texts count as equal while null against an
      // empty string counts as a change.
      if (FieldWeldProcess != symbolRef.FieldWeldProcess) diffObject.Add("FieldWeldProcess", "field weld process", Name, FieldWeldProcess, symbolRef.FieldWeldProcess);
      if (IsPeripheral != symbolRef.IsPeripheral) diffObject.Add("IsPeripheral", "peripheral state", Name, IsPeripheral, symbolRef.IsPeripheral);
      if (IsProcessIndicated != symbolRef.IsProcessIndicated) diffObject.Add("IsProcessIndicated", "process state", Name, IsProcessIndicated, symbolRef.IsProcessIndicated);
      if (IsProcessReference != symbolRef.IsProcessReference) diffObject.Add("IsProcessReference", "process reference state", Name, IsProcessReference, symbolRef.IsProcessReference);
      if (IsStaggered != symbolRef.IsStaggered) diffObject.Add("IsStaggered", "staggered state", Name, IsStaggered, symbolRef.IsStaggered);
      if (IsAttached != symbolRef.IsAttached) diffObject.Add("IsAttached", "attached state", Name, IsAttached, symbolRef.IsAttached);
      if (Symmetry != symbolRef.Symmetry) diffObject.Add("Symmetry", "symmetry state", Name, Symmetry, symbolRef.Symmetry);
      if (OtherSideContour != symbolRef.OtherSideContour) diffObject.Add("OtherSideContour", "other side contour", Name, OtherSideContour, symbolRef.OtherSideContour);
      if (ArrowSideContour != symbolRef.ArrowSideContour) diffObject.Add("ArrowSideContour", "arrow side contour", Name, ArrowSideContour, symbolRef.ArrowSideContour);
      if (OtherSideLeftText != symbolRef.OtherSideLeftText) diffObject.Add("OtherSideLeftText", "other side left text", Name, OtherSideLeftText, symbolRef.OtherSideLeftText);
      if (ArrowSideLeftText != symbolRef.ArrowSideLeftText) diffObject.Add("ArrowSideLeftText", "arrow side left text", Name, ArrowSideLeftText, symbolRef.ArrowSideLeftText);
      if (ProcessText != symbolRef.ProcessText) diffObject.Add("ProcessText", "process text", Name, ProcessText, symbolRef.ProcessText);
      if (OtherSideRightText != symbolRef.OtherSideRightText) diffObject.Add("OtherSideRightText", "other side right text", Name, OtherSideRightText, symbolRef.OtherSideRightText);
      if (ArrowSideRightText != symbolRef.ArrowSideRightText) diffObject.Add("ArrowSideRightText", "arrow side right text", Name, ArrowSideRightText, symbolRef.ArrowSideRightText);
      if (OtherSideStaggerText != symbolRef.OtherSideStaggerText) diffObject.Add("OtherSideStaggerText", "other side stagger text", Name, OtherSideStaggerText, symbolRef.OtherSideStaggerText);
      if (ArrowSideStaggerText != symbolRef.ArrowSideStaggerText) diffObject.Add("ArrowSideStaggerText", "arrow side stagger text", Name, ArrowSideStaggerText, symbolRef.ArrowSideStaggerText);
      if (OtherSideWeldSymbol != symbolRef.OtherSideWeldSymbol) diffObject.Add("OtherSideWeldSymbol", "other side weld symbol", Name, OtherSideWeldSymbol, symbolRef.OtherSideWeldSymbol);
      if (ArrowSideWeldSymbol != symbolRef.ArrowSideWeldSymbol) diffObject.Add("ArrowSideWeldSymbol", "arrow side weld symbol", Name, ArrowSideWeldSymbol, symbolRef.ArrowSideWeldSymbol);
      if (TriangleCount != symbolRef.TriangleCount) diffObject.Add("TriangleCount", "triangle count", Name, TriangleCount, symbolRef.TriangleCount);
      return diffObject;
   }
}
