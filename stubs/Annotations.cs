// Stand-in for the CAD host's interop assembly (namespace SolidWorks.Interop.sldworks): annotations,
// the objects behind each kind, and dimension data. Each object holds its state, set by the tests
// and the example, and answers from it.
using SolidWorks.Interop.swconst;

namespace SolidWorks.Interop.sldworks
{
    public class Annotation
    {
        public int Type;
        public string Name;
        public object Specific;
        public View View;
        public int OwnerType { get; set; } = (int)swAnnotationOwner_e.swAnnotationOwner_DrawingView;
        public object Owner { get; set; }
        public bool Dangling;
        public int Visible { get; set; } = 1;
        public string Layer { get; set; }
        public int Color { get; set; }
        public int LeaderCount;
        public int ArrowHeadCount;
        public int MultiJogLeaderCount;
        public Paragraphs Paragraphs;
        public DisplayData DisplayData;

        /// <summary>
        /// An annotation of a kind, with the object behind it (a note, a GTOL, ...), or null.
        /// </summary>
        public Annotation(swAnnotationType_e Type, string Name, object Specific)
        {
            this.Type = (int)Type;
            this.Name = Name;
            this.Specific = Specific;
            if (Specific is SpecificAnnotation Item)
            {
                Item.Annotation = this;
            }
        }

        public new int GetType() => Type;

        public string GetName() => Name;

        /// <summary>
        /// Refuses an empty name and a name that another annotation of the document already has.
        /// </summary>
        public bool SetName(string Name)
        {
            if (string.IsNullOrEmpty(Name))
            {
                return false;
            }
            IEnumerable<View> Views = View == null ? [] :
                View.Sheet.Document.Sheets.SelectMany(S => S.Views.Prepend(S.SheetView));
            if (Views.SelectMany(V => V.Annotations).Any(A => A != this && A.Name == Name))
            {
                return false;
            }
            this.Name = Name;
            return true;
        }

        public object GetSpecificAnnotation() => Specific;

        public bool IsDangling() => Dangling;

        public int GetLeaderCount() => LeaderCount;

        public int GetArrowHeadCount() => ArrowHeadCount;

        public int GetMultiJogLeaderCount() => MultiJogLeaderCount;

        public object GetParagraphs() => Paragraphs;

        public object GetDisplayData() => DisplayData;
    }

    /// <summary>
    /// The object behind an annotation, which leads back to it.
    /// </summary>
    public class SpecificAnnotation
    {
        public Annotation Annotation;

        public Annotation GetAnnotation() => Annotation;
    }

    public class DatumTag : SpecificAnnotation
    {
        public string Label;

        public string GetLabel() => Label;
    }

    public class DatumTargetSym : SpecificAnnotation
    {
        public int Shape;
        public string[] AreaSizes = ["", ""];
        public bool DisplaySymbol = true;
        public bool DisplayTargetArea = true;
        public bool DisplaySizeOutside;
        public List<string> Texts = [];
        public string[] DatumReferenceLabels = ["", "", ""];

        public int GetTargetShape() => Shape;

        public string GetTargetAreaSize(int Index) => AreaSizes[Index];

        public bool GetDisplaySymbol() => DisplaySymbol;

        public bool GetDisplayTargetArea() => DisplayTargetArea;

        public bool GetDisplaySizeOutside() => DisplaySizeOutside;

        public int GetTextCount() => Texts.Count;

        public string GetTextAtIndex(int Index) => Texts[Index];

        public string GetDatumReferenceLabel(int Index) => DatumReferenceLabels[Index];
    }

    public class DisplayDimension : SpecificAnnotation
    {
        public bool HoleCallout;
        public int Type2 { get; set; }
        public Dimension[] Dimensions = [];
        public int ChamferTextStyle { get; set; }
        public bool ShowDimensionValue { get; set; } = true;
        /// <summary>
        /// Text by position: 1 before the value, 2 after it, 3 above, 4 below, 5 a hole callout's text.
        /// </summary>
        public string[] Text = ["", "", "", "", "", ""];
        public object[] CalloutVariables;
        public bool Inspection { get; set; }
        public bool ShowParenthesis { get; set; }
        public int Units = -1;
        public int ChamferLengthUnits = -1;
        public int ChamferAngleUnits = -1;
        public bool Override;
        public double OverrideValue;
        public int FractionBase = -1;
        public int FractionValue = -1;
        public int PrimaryPrecision = -2;
        public int[] ChamferPrecisions = [-2, -2];

        /// <summary>
        /// The precision of a chamfer's length (0) or angle (1).
        /// </summary>
        public int this[int Index] => ChamferPrecisions[Index];

        public bool IsHoleCallout() => HoleCallout;

        /// <summary>
        /// A chamfer's dimension by index; a dimension with a single value answers it for any index.
        /// </summary>
        public Dimension GetDimension2(int Index) => Dimensions[Math.Min(Index, Dimensions.Length - 1)];

        public string GetText(int WhichText) => Text[WhichText];

        public object GetHoleCalloutVariables() => CalloutVariables;

        public int GetUnits() => Units;

        public bool GetChamferUnits(out int LengthUnit, out int AngularUnit)
        {
            LengthUnit = ChamferLengthUnits;
            AngularUnit = ChamferAngleUnits;
            return Type2 == (int)swDimensionType_e.swChamferDimension;
        }

        public bool GetOverride() => Override;

        public double GetOverrideValue() => OverrideValue;

        public int GetFractionBase() => FractionBase;

        public int GetFractionValue() => FractionValue;

        public int GetPrimaryPrecision2() => PrimaryPrecision;
    }

    /// <summary>
    /// A model dimension: its value in the document's units, and its tolerance in metres or radians.
    /// </summary>
    public class Dimension
    {
        public double Value;
        public DimensionTolerance Tolerance { get; set; } = new();

        public object GetValue3(int WhichConfigurations, object ConfigNames) => new double[] { Value };
    }

    public class DimensionTolerance
    {
        public int Type { get; set; }
        public double MinValue;
        public double MaxValue;
        public string HoleFit;
        public string ShaftFit;
        public int FitDisplayStyle { get; set; } = 1;

        private bool HasLimits => Type == (int)swTolType_e.swTolBILAT || Type == (int)swTolType_e.swTolLIMIT ||
            Type == (int)swTolType_e.swTolSYMMETRIC;

        /// <summary>
        /// Gives the lower limit; returns 0 when the tolerance type has limits.
        /// </summary>
        public int GetMinValue2(out double Value)
        {
            Value = MinValue;
            return HasLimits ? 0 : 1;
        }

        public int GetMaxValue2(out double Value)
        {
            Value = MaxValue;
            return HasLimits ? 0 : 1;
        }

        public string GetHoleFitValue() => HoleFit;

        public string GetShaftFitValue() => ShaftFit;
    }

    public class CalloutVariable
    {
        public int Type { get; protected set; }
        public string UserReadableVariableName { get; set; }
        public string VariableName { get; set; }
        public int ToleranceType { get; set; }
        public double ToleranceMin { get; set; }
        public double ToleranceMax { get; set; }
        public int FitDisplayStyle { get; set; } = 1;
        public string HoleFit { get; set; }
        public string ShaftFit { get; set; }
    }

    public class CalloutLengthVariable : CalloutVariable
    {
        public CalloutLengthVariable() { Type = 1; }

        public double Length { get; set; }
        public int Precision { get; set; }
        public int TolerancePrecision { get; set; }
    }

    public class CalloutAngleVariable : CalloutVariable
    {
        public CalloutAngleVariable() { Type = 2; }

        /// <summary>
        /// In radians, as its tolerances are.
        /// </summary>
        public double Angle { get; set; }
    }

    public class CalloutStringVariable : CalloutVariable
    {
        public CalloutStringVariable() { Type = 3; }

        public string String { get; set; }
    }

    /// <summary>
    /// A frame of a GTOL: values (2 tolerances, 3 datums), symbols (the characteristic, then one
    /// condition for each value), the tolerances' diameter flags and the composite flag.
    /// </summary>
    public class GtolFrame
    {
        public string[] Values = ["", "", "", "", ""];
        public string[] Symbols = ["", "", "", "", "", ""];
        public bool[] DiameterSymbols = [false, false];
        public bool Composite;
    }

    public class Gtol : SpecificAnnotation
    {
        public List<GtolFrame> Frames = [];
        /// <summary>
        /// Text by position: 1 prefix, 2 suffix, 3 upper callout, 4 lower callout.
        /// </summary>
        public string[] Text = ["", "", "", "", ""];
        public List<string> BelowFrameText = [];

        public short GetFrameCount() => (short)Frames.Count;

        public object GetFrameValues(short Index) => Frames[Index - 1].Values;

        public object GetFrameSymbols3(short Index) => Frames[Index - 1].Symbols;

        public object GetFrameDiameterSymbols(short Index) => Frames[Index - 1].DiameterSymbols;

        public bool GetCompositeFrame2(short Index) => Frames[Index - 1].Composite;

        public string GetText(int WhichText) => Text[WhichText];

        public int GetBelowFrameTextLineCount() => BelowFrameText.Count;

        public string GetBelowFrameTextAt(int Index) => BelowFrameText[Index - 1];
    }

    public class Note : SpecificAnnotation
    {
        public bool BomBalloon;
        public int BomBalloonTextStyle = 1;

        public bool IsBomBalloon() => BomBalloon;

        public int GetBomBalloonTextStyle(bool Upper) => BomBalloonTextStyle;
    }

    /// <summary>
    /// A paragraph of a note: its text and, when it is bulleted or numbered, how.
    /// </summary>
    public class ParagraphFormat
    {
        public string Text;
        public bool Listed;
        public int Bullet;
        public int Direction;
        public int Format;
        public int Type;
        public int Start;
        public double FirstLineIndent;
        public double Indent;
    }

    /// <summary>
    /// The paragraphs of a note, read one at a time through CurrentParagraph.
    /// </summary>
    public class Paragraphs
    {
        public List<ParagraphFormat> Items = [];
        public int CurrentParagraph { get; set; }
        public int Count => Items.Count;

        /// <summary>
        /// Returns false for a paragraph that is neither bulleted nor numbered.
        /// </summary>
        public bool GetBulletsAndNumbering(out int Bullet, out int Direction, out int Format, out int Type, out int Start)
        {
            ParagraphFormat Item = Items[CurrentParagraph];
            (Bullet, Direction, Format, Type, Start) = (Item.Bullet, Item.Direction, Item.Format, Item.Type, Item.Start);
            return Item.Listed;
        }

        public bool GetIndentation(out double FirstLineIndent, out double Indent, out double TabIndent)
        {
            ParagraphFormat Item = Items[CurrentParagraph];
            (FirstLineIndent, Indent, TabIndent) = (Item.FirstLineIndent, Item.Indent, 0);
            return true;
        }

        public string GetText(bool Evaluated) => Items[CurrentParagraph].Text;
    }

    public class SFSymbol : SpecificAnnotation
    {
        public int Symbol;
        public bool AllAround;
        /// <summary>
        /// Text by position 1 to 7.
        /// </summary>
        public string[] Text = ["", "", "", "", "", "", "", ""];
        public int DirectionOfLay;

        public int GetSymbol() => Symbol;

        public bool GetSymbolAllAround() => AllAround;

        public string GetText(int WhichText) => Text[WhichText];

        public int GetDirectionOfLay() => DirectionOfLay;
    }

    public class WeldSymbol : SpecificAnnotation
    {
        public int FieldWeld = 1;
        public bool Peripheral;
        public bool Process;
        public bool ProcessReference;
        public bool Stagger;
        public bool Attached = true;
        public int Symmetric = 1;
        public int OtherSideContour = 1;
        public int ArrowSideContour = 1;
        /// <summary>
        /// Text by position 1 to 9.
        /// </summary>
        public string[] Text = ["", "", "", "", "", "", "", "", "", ""];
        public int TriangleCount;

        public int GetFieldWeld() => FieldWeld;

        public bool GetPeripheral() => Peripheral;

        public bool GetProcess() => Process;

        public bool GetProcessReference() => ProcessReference;

        public bool GetStagger() => Stagger;

        public bool IsAttached() => Attached;

        public int GetSymmetric() => Symmetric;

        public int GetContour(bool OtherSide) => OtherSide ? OtherSideContour : ArrowSideContour;

        public string GetText(int WhichText) => Text[WhichText];

        public int GetTriangleCount() => TriangleCount;
    }

    public class DowelSymbol : SpecificAnnotation
    {
        public bool Flipped { get; set; }
    }

    public class TableAnnotation : SpecificAnnotation
    {
        public int Type { get; set; }
        public int HeaderStyle = 1;
        public string Title { get; set; }
        public bool TitleVisible { get; set; }
        public string[,] Cells = new string[0, 0];

        public int RowCount => Cells.GetLength(0);

        public int ColumnCount => Cells.GetLength(1);

        public string this[int Row, int Column] => Cells[Row, Column];

        public int GetHeaderStyle() => HeaderStyle;
    }

    public interface ICenterLine
    {
        Annotation GetAnnotation();
    }

    public class CenterLine : SpecificAnnotation, ICenterLine;

    /// <summary>
    /// The lines that draw an annotation, each as its array of numbers.
    /// </summary>
    public class DisplayData
    {
        public List<double[]> Lines = [];

        public object GetLineAtIndex3(int Index) => Index < Lines.Count ? Lines[Index] : null;
    }

    public class WeldBead : SpecificAnnotation
    {
        public bool SolidFill { get; set; }
    }

    public class RevisionCloud : SpecificAnnotation
    {
        public double ArcRadius { get; set; }
        public int Shape { get; set; }
        public int PathPointCount;

        public int GetPathPointCount() => PathPointCount;
    }
}
