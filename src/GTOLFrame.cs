/*
 * Reads one frame of a Gtol annotation into strings that can be serialized and compared. The
 * constructor fetches the frame's values, symbols and diameter flags by index, throws if any array
 * is missing or has an unexpected length, and then fills the tolerance and datum members for each
 * value slot that is not empty. GetTolerance turns a diameter flag and a material-condition symbol
 * into the two display strings for a tolerance. IsEmpty stays true unless the frame has a
 * geometric symbol or any value, and the GTOL constructor drops such empty frames.
 */
using DraftingExtensions;
using SolidWorks.Interop.sldworks;
using System;
using System.Text.Json.Serialization;

namespace DiffTool
{
    public class GTOLFrame
    {
        /// <summary>
        /// A true flag gives "⌀" and a false flag gives an empty string. A null or empty condition
        /// gives an empty string, and any other condition is passed through
        /// Application.FormatString. For example, (true, null) yields "⌀" and "".
        /// </summary>
        private static void GetTolerance(bool HasDiameterSymbol, string Condition, out string ToleranceDiameterSymbol, out string ToleranceMaterialCondition)
        {
            if (HasDiameterSymbol)
            {
                ToleranceDiameterSymbol = "⌀";
            }
            else
            {
                ToleranceDiameterSymbol = string.Empty;
            }
            if (!string.IsNullOrEmpty(Condition))
            {
                ToleranceMaterialCondition = Application.FormatString(Condition);
            }
            else
            {
                ToleranceMaterialCondition = string.Empty;
            }
        }

        /// <summary>
        /// Holds fourteen readable labels, one for each property below, in the same order as the
        /// properties are declared.
        /// </summary>
        public static string[] Members = [
            "geometric tolerance symbol",
            "primary tolerance diameter symbol",
            "primary tolerance",
            "primary tolerance material Condition",
            "secondary tolerance diameter symbol",
            "secondary tolerance",
            "secondary tolerance material Condition",
            "primary datum",
            "primary datum material Condition",
            "secondary datum",
            "secondary datum material Condition",
            "tertiary datum",
            "tertiary datum material Condition",
            "composite frame state"];

        public string GeometricToleranceSymbol { get; set; }
        public string Tolerance1DiameterSymbol { get; set; }
        public string Tolerance1 { get; set; }
        public string Tolerance1MaterialCondition { get; set; }
        public string Tolerance2DiameterSymbol { get; set; }
        public string Tolerance2 { get; set; }
        public string Tolerance2MaterialCondition { get; set; }
        public string Datum1 { get; set; }
        public string Datum1MaterialCondition { get; set; }
        public string Datum2 { get; set; }
        public string Datum2MaterialCondition { get; set; }
        public string Datum3 { get; set; }
        public string Datum3MaterialCondition { get; set; }
        /// <summary>
        /// Holds "composite" or "not composite", and stays null when the frame is empty.
        /// </summary>
        public string IsCompositeFrame { get; set; }

        /// <summary>
        /// _FrameValueLength is used as the expected length for string arrays available from
        /// sldworks.GTOL.GetFrameValues().
        /// </summary>
        private static int _FrameValueLength = 5;

        /// <summary>
        /// _FrameSymbolLength is used as the expected length for string arrays available from
        /// sldworks.GTOL.GetFrameSymbols3().
        /// </summary>
        private static int _FrameSymbolLength = 6;

        /// <summary>
        /// _DiameterSymbolLength is used as the expected length for string arrays available from
        /// sldworks.GTOL.GetFrameDiameterSymbols().
        /// </summary>
        private static int _DiameterSymbolLength = 2;

        /// <summary>
        /// GTOLFrame is a parameterless constructor. This constructor is needed for the json serializer.
        /// </summary>
        public GTOLFrame() { }

        /// <summary>
        /// GTOLFrame is a constructor which accepts Annotation Gtol object and index. With a GTOL object, the tolerance values
        /// can be extracted based on the sldworks.Gtol index.
        /// </summary>
        /// <param name="GTOLReference">sldworks.Gtol object.</param>
        /// <param name="Index">index of Frame.</param>
        /// <param name="IsEmpty">Determines if the GTOLFrame is empty.</param>
        public GTOLFrame(Gtol GTOLReference, short Index, out bool IsEmpty)
        {
            // Values slots 0 and 1 are the two tolerances and slots 2 to 4 are the three datums,
            // so exactly five entries are required.
            var Values = (string[])GTOLReference.GetFrameValues(Index);
            if (Values == null || Values.Length != _FrameValueLength)
            {
                throw new ApplicationDefinedException("DiffTool.GTOLFrame.GTOLFrame error code 0x1: Failed to get values.");
            }
            // Symbols slot 0 is the geometric symbol, slots 1 and 2 are the tolerance material
            // conditions, and slots 3 to 5 are the datum material conditions, so exactly six
            // entries are required.
            var Symbols = (string[])GTOLReference.GetFrameSymbols3(Index);
            if (Symbols == null || Symbols.Length != _FrameSymbolLength)
            {
                throw new ApplicationDefinedException("DiffTool.GTOLFrame.GTOLFrame error code 0x2: Failed to get symbols.");
            }
            // Any filled slot below clears this flag, so a frame with no symbol and five empty
            // values is reported as empty.
            IsEmpty = true;
            if (!string.IsNullOrEmpty(Symbols[0]))
            {
                IsEmpty = false;
                GeometricToleranceSymbol = Application.FormatString(Symbols[0]);
            }
            // Holds one flag per tolerance: index 0 goes with Values[0] and index 1 goes with
            // Values[1].
            var DiameterSymbol = (bool[])GTOLReference.GetFrameDiameterSymbols(Index);
            if (DiameterSymbol == null || DiameterSymbol.Length != _DiameterSymbolLength)
            {
                throw new ApplicationDefinedException("DiffTool.GTOLFrame.GTOLFrame error code 0x3: Failed to get diameter symbol indicators.");
            }
            // A tolerance's members are set only when its value is present. With an empty value,
            // they stay null even if a diameter flag or condition symbol exists.
            if (!string.IsNullOrEmpty(Values[0]))
            {
                GetTolerance(DiameterSymbol[0], Symbols[1], out string Symbol, out string MaterialCondition);
                Tolerance1DiameterSymbol = Symbol;
                Tolerance1 = Values[0];
                Tolerance1MaterialCondition = MaterialCondition;
                IsEmpty = false;
            }
            if (!string.IsNullOrEmpty(Values[1]))
            {
                GetTolerance(DiameterSymbol[1], Symbols[2], out string Symbol, out string MaterialCondition);
                Tolerance2DiameterSymbol = Symbol;
                Tolerance2 = Values[1];
                Tolerance2MaterialCondition = MaterialCondition;
                IsEmpty = false;
            }
            if (!string.IsNullOrEmpty(Values[2]))
            {
                Datum1 = Values[2];
                if (!string.IsNullOrEmpty(Symbols[3]))
                {
                    // Every occurrence of the condition symbol is removed from the datum text, and
                    // the symbol is kept in its own member. For example, a value made of "A"
                    // followed by the symbol leaves Datum1 as "A".
                    Datum1 = Datum1.Replace(Symbols[3], string.Empty);
                    Datum1MaterialCondition = Application.FormatString(Symbols[3]);
                }
                IsEmpty = false;
            }
            if (!string.IsNullOrEmpty(Values[3]))
            {
                Datum2 = Values[3];
                if (!string.IsNullOrEmpty(Symbols[4]))
                {
                    Datum2 = Datum2.Replace(Symbols[4], string.Empty);
                    Datum2MaterialCondition = Application.FormatString(Symbols[4]);
                }
                IsEmpty = false;
            }
            if (!string.IsNullOrEmpty(Values[4]))
            {
                Datum3 = Values[4];
                if (!string.IsNullOrEmpty(Symbols[5]))
                {
                    Datum3 = Datum3.Replace(Symbols[5], string.Empty);
                    Datum3MaterialCondition = Application.FormatString(Symbols[5]);
                }
                IsEmpty = false;
            }
            // The composite state is read only for non-empty frames, which the GTOL constructor
            // keeps.
            if (!IsEmpty)
            {
                IsCompositeFrame = GTOLReference.GetCompositeFrame2(Index) ? "composite" : "not composite";
            }
        }
    }
}
