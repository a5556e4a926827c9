using System;
using System.Globalization;
using System.Linq;
using SolidWorks.Interop.sldworks;
using SolidWorks.Interop.swconst;
using Microsoft.Win32;
using DraftingExtensions;

namespace DiffTool
{
  /// <summary>
  /// An unspecified callout, dimension, or driving dimension value.
  /// </summary>
  public class DimensionValue : DimensionVariable
  {
    /// <summary>
    /// Dimension types.
    /// </summary>
    public static string[] DimensionTypes = new string[] { "unknown", "ordinate", "linear", "angular", "arc length", "radial",
          "diametric", "horizontal ordinate", "vertical ordinate", "z axis", "chamfer", "horizontal linear", "vertical linear",
          "scalar", "radial linear", "diametric linear" };

    /// <summary>
    /// The minimum value or tolerance.
    /// </summary>
    public double MinimumValue;

    /// <summary>
    /// The maximum value or tolerance.
    /// </summary>
    public double MaximumValue;

    /// <summary>
    /// The value override, in SolidWorks document units.
    /// </summary>
    public double OverrideValue { get; set; }

    /// <summary>
    /// The formatted default value.
    /// </summary>
    public string FormattedDefaultValue { get; set; }

    /// <summary>
    /// The formatted minimum value.
    /// </summary>
    public string FormattedMinimumValue { get; set; }

    /// <summary>
    /// The formatted maximum value.
    /// </summary>
    public string FormattedMaximumValue { get; set; }

    /// <summary>
    /// The dimension type.
    /// </summary>
    public string Type { get; set; }

    /// <summary>
    /// The dimension text.
    /// </summary>
    public string Text { get; set; }

    /// <summary>
    /// The dimension units.
    /// </summary>
    public string Units { get; set; }

    /// <summary>
    /// The dimension tolerance type.
    /// </summary>
    public string ToleranceType { get; set; }

    /// <summary>
    /// The dimension fraction display type.
    /// </summary>
    public string FractionDisplayType { get; set; }

    /// <summary>
    /// The dimension hole fit value.
    /// </summary>
    public string HoleFitValue { get; set; }

    /// <summary>
    /// The dimension shaft fit value.
    /// </summary>
    public string ShaftFitValue { get; set; }

    /// <summary>
    /// The dimension limit fit display style.
    /// </summary>
    public string FitDisplayStyle { get; set; }

    /// <summary>
    /// The dimension override state.
    /// </summary>
    public string Override { get; set; }

    /// <summary>
    /// The dimension visibility.
    /// </summary>
    public string VisibleDimensionValue { get; set; }

    /// <summary>
    /// The dimension inspection requirement.
    /// </summary>
    public string IsInspected { get; set; }

    /// <summary>
    /// The dimension driving status.
    /// </summary>
    public string IsReference { get; set; }

    /// <summary>
    /// The dimension fraction denominator, applicable only for dimensions with fraction displays.
    /// </summary>
    public int FractionDenominator { get; set; }

    /// <summary>
    /// The dimension primary unit precision.
    /// </summary>
    public int PrimaryPrecision { get; set; }

    /// <summary>
    /// The dimension tolerance unit precision.
    /// </summary>
    public int TolerancePrecision { get; set; }

    /// <summary>
    /// Length unit types in SolidWorks.
    /// </summary>
    public static string[] LengthUnits = new string[]
    {
          "mm", // millimeters
          "cm", // centimeters
          "m", // meters
          "in", // inches
          "ft", // feet
          "ft-in", // feet and inches
          "Å", // angstroms
          "nm", // nanometers
          "µm", // micrometers
          "mil", // mils
          "µin" // microinches
    };

    /// <summary>
    /// Angle unit types in SolidWorks.
    /// </summary>
    public static string[] AngularUnits = new string[]
    {
          "°", // decimal degrees
          "°-'", // degrees and decimal minutes
          "°-'-\"", // degrees, minutes, and decimal seconds
          "radians"
    };

    /// <summary>
    /// Tolerance types.
    /// </summary>
    private static string[] _ToleranceTypes = new string[]
    {
          "none", // no tolerance
          "basic",
          "bilateral",
          "limit",
          "symmetric",
          "Min",
          "Max",
          "fit",
          "fit with tolerance",
          "fit with tolerance only",
          "block",
          "general"
    };

    /// <summary>
    /// Limit tolerance display styles.
    /// </summary>
    private static string[] _FitToleranceDisplay = new string[]
    {
          "stacked with line",
          "stacked",
          "linear"
    };

    /// <summary>
    /// Dimension fraction display styles.
    /// </summary>
    private static string[] _FractionDisplay = new string[]
    {
          "none",
          "decimal",
          "Fraction"
    };

    /// <summary>
    /// Unit preferences.
    /// </summary>
    private static int[] _UserPreferenceDimensionOptions = new int[]
    {
          200,
          200,
          206,
          201,
          202,
          208,
          204,
          200,
          200,
          200,
          203,
          206,
          206,
          200
    };

    /// <summary>
    /// Scaling values corresponding to each possible length unit.
    /// </summary>
    private static double[] _LengthScaling = new double[]
    {
          1000, // mm
          100, // cm
          1, // m
          39.37, // in
          3.28, // ft
          39.37, // ft-in
          10000000000, // angstroms
          1000000000, // nm
          1000000, // µm
          39370, // mil
          39370 * 1000 // µin
    };

    /// <summary>
    /// Scaling values corresponding to each possible angular unit
    /// </summary>
    private static double[] _AngularScaling = new double[]
    {
          180 / Math.PI, // degrees
          180 / Math.PI, // °-' 
          180 / Math.PI, // °-'-"
          1 // rad
    };

    /// <summary>
    /// Formats foot-inch units.  Corresponds to swDIMENSIONALUNITS_LENGTH_FEET_INCH in the SolidWorks API Help documentation.
    /// </summary>
    /// <param name="DecimalValue">The value in decimal.</param>
    /// <param name="Precision">Precision (number of digits after the decimal) of the SolidWorks document.</param>
    /// <param name="LeadingZeroOption">Leading zero display option.</param>
    /// <param name="IsTolerance">True if being applied to tolerances, false if being applied to the actual value.</param>
    /// <param name="IsFraction">True if the dimension displays as a decimal fraction, false otherwise.</param>
    /// <param name="ShowUnits">True if inch units should be shown, false otherwise.</param>
    /// <param name="ShowDoublePrimeMark">True if the double prime (") symbol should be shown, false otherwise.</param>
    /// <returns>The value formatted in foot-inch measurement.</returns>
    private string FormatFootInch(string DecimalValue, int Precision, int LeadingZeroOption,
          bool IsTolerance, bool IsFraction, bool ShowUnits, bool ShowDoublePrimeMark)
    {
      // The input is a decimal count of inches, so the digits before the point are whole inches
      // and the rest is the fractional inch. A value with no point is treated as all whole inches.
      int DecimalLocation;
      if (!DecimalValue.Contains('.')) DecimalLocation = DecimalValue.Length;
      else DecimalLocation = DecimalValue.IndexOf('.');

      // Example: "27.5" gives 27 total inches, which splits into 2 feet and 3 inches; the 0.5 is
      // added back below to give 2'-3.5.
      int TotalInches = System.Convert.ToInt32(DecimalValue.Substring(0, DecimalLocation));
      int Feet = TotalInches / 12;
      int Inches = TotalInches % 12;

      string LengthUnitCharacters;
      // Once feet are shown the inch part always takes the double-prime mark. A tolerance with no
      // feet takes it only when the document asks for the mark; otherwise "in" is used when units
      // are shown.
      if (Feet > 0 || (IsTolerance & ShowDoublePrimeMark)) LengthUnitCharacters = "\"";
      else if (ShowUnits) LengthUnitCharacters = "in";
      else LengthUnitCharacters = string.Empty;

      // This covers both "27" and "27.", which have no fractional digits, so only whole feet and
      // inches are printed.
      if (DecimalLocation >= DecimalValue.Length - 1)
      {
        if (Feet == 0) return $"{Inches}{LengthUnitCharacters}";
        return $"{Feet}'-{Inches}{LengthUnitCharacters}";
      }

      // Substring keeps the leading point, so ".5" parses as 0.5 and is added to the leftover
      // inches, not to the total.
      double ProcessedDecimalValue = Inches + System.Convert.ToDouble(DecimalValue.Substring(DecimalLocation));
      string ProcessedInchValue;
      if (IsFraction) ProcessedInchValue = GetAsFraction(ProcessedDecimalValue.ToString());
      else ProcessedInchValue = CheckForLeadingZero(ProcessedDecimalValue.ToString($"F{Precision}", CultureInfo.InvariantCulture), LeadingZeroOption);

      if (Feet > 0) return $"{Feet}'-{ProcessedInchValue}{LengthUnitCharacters}";
      return ProcessedInchValue + LengthUnitCharacters;
    }

    /// <summary>
    /// Formats degree-minute units.  Corresponds to swDIMENSIONALUNITS_ANGULAR_DEGREES_MINUTES.
    /// </summary>
    /// <param name="DecimalValue">The value in decimal.</param>
    /// <param name="Precision">The precision of the core value.</param>
    /// <param name="LeadingZeroOption">Leading zero option.</param>
    /// <param name="IsFraction">True if the dimension displays as a decimal fraction, false otherwise.</param>
    /// <returns>The value formatted in degrees-minutes .</returns>
    private string FormatDegreeMinute(string DecimalValue, int Precision, int LeadingZeroOption, bool IsFraction)
    {
      // A whole number of degrees is printed with an explicit zero-minute part, so "30" becomes
      // 30°0'.
      if (!DecimalValue.Contains(".")) return DecimalValue + "°0'";
      int DecimalLocation = DecimalValue.IndexOf(".");

      if (DecimalLocation == DecimalValue.Length - 1) return DecimalValue + "°0'";

      // Example: "30.5" gives the degrees "30" and a fraction of 0.5, which times 60 is 30
      // minutes, giving 30°30'.
      string Degrees = DecimalValue.Substring(0, DecimalLocation);

      double ProcessedMinuteValue = System.Convert.ToDouble(DecimalValue.Substring(DecimalLocation)) * 60;
      string MinuteValue;
      if (IsFraction) MinuteValue = GetAsFraction(ProcessedMinuteValue.ToString());
      else MinuteValue = CheckForLeadingZero(ProcessedMinuteValue.ToString($"F{Precision}", CultureInfo.InvariantCulture), LeadingZeroOption);

      // An empty degree part happens when the string starts with the point, such as ".25". Only
      // the minutes are printed then.
      if (string.IsNullOrEmpty(Degrees)) return MinuteValue + "'";
      return Degrees + "°" + MinuteValue + "'";
    }

    /// <summary>
    /// Formats degree-minute-second units.  Corresponds to swDIMENSIONALUNITS_ANGULAR_DEGREES_MINUTES_SECONDS.
    /// </summary>
    /// <param name="DecimalValue">The value in decimal.</param>
    /// <param name="Precision">The precision of the core value.</param>
    /// <param name="LeadingZeroOption">Leading zero option.</param>
    /// <param name="IsFraction">True if the dimension displays as a decimal fraction, false otherwise.</param>
    /// <returns>The value formatted in degree-minute-second units.</returns>
    private string FormatDegreeMinuteSecond(string DecimalValue, int Precision, int LeadingZeroOption, bool IsFraction)
    {
      // Whole degrees get zero minutes and zero seconds appended, so "45" becomes 45°0'0".
      if (!DecimalValue.Contains('.')) return DecimalValue + "°0'0\"";
      int DecimalLocation = DecimalValue.IndexOf('.');

      if (DecimalLocation == DecimalValue.Length - 1) return DecimalValue + "°0'0\"";

      string Degrees = DecimalValue.Substring(0, DecimalLocation);

      // Example: "30.51" gives 0.51 × 60 = 30.6 minutes. The .6 is carried into seconds below as
      // 0.6 × 60 = 36, giving 30°30'36".
      double MinuteValue = System.Convert.ToDouble(DecimalValue.Substring(DecimalLocation)) * 60;
      // The cast truncates to the whole minutes, and this count is what is printed as the
      // minutes.
      long Minutes = (long)MinuteValue;
      // The minutes are re-read through their default string form so the fractional part can be
      // split off the same way as the degrees.
      string ProcessedMinuteValue = MinuteValue.ToString();

      // Whole minutes leave nothing to convert into seconds, so the seconds are shown as zero.
      if (!ProcessedMinuteValue.Contains('.'))
        return Degrees + "°" + ProcessedMinuteValue + "'0\""; // Minutes

      DecimalLocation = ProcessedMinuteValue.IndexOf('.');

      if (DecimalLocation == ProcessedMinuteValue.Length - 1)
        return Degrees + "°" + ProcessedMinuteValue + "'0\""; // Fractional Minute

      double SecondValue = System.Convert.ToDouble(ProcessedMinuteValue.Substring(DecimalLocation)) * 60;

      string ProcessedSecondValue;
      if (IsFraction) ProcessedSecondValue = GetAsFraction(SecondValue.ToString());
      else ProcessedSecondValue = CheckForLeadingZero(SecondValue.ToString($"F{Precision}", CultureInfo.InvariantCulture), LeadingZeroOption);

      // With no degree part, zero minutes are dropped and only the seconds are shown.
      if (string.IsNullOrEmpty(Degrees))
      {
        if (Minutes == 0) return ProcessedSecondValue + "\"";
        return $"{Minutes}'{ProcessedSecondValue}\"";
      }

      return $"{Degrees}°{Minutes}'{ProcessedSecondValue}\"";
    }

    /// <summary>
    /// Checks for the edge case where the formatted value's first character is 0 and leading zero suppression is enabled.
    /// </summary>
    /// <param name="FormattedValue">The formatted value.</param>
    /// <param name="LeadingZeroOption">Leading zero option.</param>
    /// <returns>The formatted value with leading zero suppressed, or the original string if there is no leading zero.</returns>
    private string CheckForLeadingZero(string FormattedValue, int LeadingZeroOption)
    {
      // Option 3 means leading zeros are removed. Example: "0.25" becomes ".25". The length check
      // keeps a bare "0" from becoming empty.
      if (FormattedValue[0] == '0' && FormattedValue.Length > 1 && LeadingZeroOption == 3)
        FormattedValue = FormattedValue.Substring(1);
      return FormattedValue;
    }

    /// <summary>
    /// Checks if a dimension type is measured in length units.
    /// </summary>
    /// <param name="Type">Dimension type code.</param>
    /// <returns>True if the dimension uses length units, false otherwise.</returns>
    private bool UsesLengthUnits(int Type)
    {
      // Codes are DisplayDimension.Type2 values and index DimensionTypes. Angular (3), chamfer (10)
      // and scalar (13) are not length-based here. Unknown also counts as length, which the
      // callout constructor relies on when it calls Format.
      switch (Type)
      {
        case 1:
        case 2:
        case 4:
        case 5:
        case 6:
        case 7:
        case 8:
        case 9:
        case 11:
        case 12:
        case 14:
        case 15:
        case (int)swDimensionType_e.swDimensionTypeUnknown:
          return true;
        default:
          return false;
      }
    }

    /// <summary>
    /// Finds the greatest common divisor of two numbers.
    /// </summary>
    /// <param name="a">First number.</param>
    /// <param name="b">Second number.</param>
    /// <returns>The largest number that evenly divides into both a and b.</returns>
    private static int GetGCD(int a, int b)
    {
      // Euclid's algorithm by remainders. Example: 6 and 16 go to 6 and 4, then 2 and 4, then 2
      // and 0, giving 2.
      while (a != 0 && b != 0)
      {
        if (a > b)
          a %= b;
        else
          b %= a;
      }
      // The loop ends when one side is zero, so OR returns the other side. GCD(0, d) is d, so a
      // zero numerator reduces to 0/1.
      return a | b;
    }

    /// <summary>
    /// Displays a value when the document displays in fractions.
    /// </summary>
    /// <param name="DecimalValue">The value in decimal.</param>
    /// <returns>The value as a fraction.</returns>
    private string GetAsFraction(string DecimalValue)
    {
      // Whole numbers are returned unchanged, with no fraction part.
      if (!DecimalValue.Contains(".")) return DecimalValue;
      // The minus sign is dropped here and not put back, so the result has no sign.
      if (DecimalValue[0] == '-') DecimalValue = DecimalValue.Substring(1);
      var DecimalLocation = DecimalValue.IndexOf(".");

      if (DecimalLocation == DecimalValue.Length - 1)
        return DecimalValue.Substring(0, DecimalLocation);

      // Substring keeps the point, so ".375" parses as 0.375.
      double FractionalComponent = System.Convert.ToDouble(DecimalValue.Substring(DecimalLocation));

      var Denominator = FractionDenominator;
      // The fraction is snapped to the nearest multiple of 1/FractionDenominator. Example: 0.375 ×
      // 16 = 6, and 6/16 reduces to 3/8, so "2.375" becomes "2 3/8".
      int Numerator = System.Convert.ToInt32(FractionalComponent * Denominator);
      var GreatestCommonDivisor = GetGCD(Numerator, Denominator);
      Numerator = Numerator / GreatestCommonDivisor;
      Denominator = Denominator / GreatestCommonDivisor;

      string RoundedValue;
      string IntegerComponent = DecimalValue.Substring(0, DecimalLocation);
      // A zero or empty integer part is left out, so "0.375" prints as "3/8" and not "0 3/8".
      if (IntegerComponent != string.Empty && IntegerComponent[0] != '0')
        RoundedValue = $"{IntegerComponent} {Numerator}/{Denominator}";
      else
        RoundedValue = $"{Numerator}/{Denominator}";

      return RoundedValue;
    }

    /// <summary>
    /// Formats the value.
    /// </summary>
    /// <param name="Extension">SolidWorks document extension.</param>
    /// <param name="Type">Dimension type.</param>
    private void Format(ModelDocExtension Extension, int Type)
    {
      // Preference 1 is resolved below into 2 or 3 using preference 13. CheckForLeadingZero only
      // acts on 3, so this step decides whether zeros are removed.
      int LeadingZeroOption = Extension.GetUserPreferenceInteger(265, 0);

      if (LeadingZeroOption == 1)
      {
        if (Extension.GetUserPreferenceInteger(13, 0) == 1) LeadingZeroOption = 3;
        else LeadingZeroOption = 2;
      }

      bool ShowUnits = Extension.GetUserPreferenceToggle(445, (int)swUserPreferenceOption_e.swDetailingNoOptionSpecified);
      bool ShowDoublePrimeMark = Extension.GetUserPreferenceToggle(410, (int)swUserPreferenceOption_e.swDetailingNoOptionSpecified);
      bool ShowUnitSpace = Extension.GetUserPreferenceToggle(349, (int)swUserPreferenceOption_e.swDetailingNoOptionSpecified);

      bool IsFraction = FractionDisplayType == "Fraction";
      int Style = Extension.GetUserPreferenceInteger(522, 0);

      bool UseLengthUnits = UsesLengthUnits(Type);
      string BonusUnitString = string.Empty;

      // Length units are appended only when they are shown and there is no unit space. Fractional
      // inches use the double-prime mark instead of "in". Feet-inch values get their marks inside
      // FormatFootInch, so they get nothing here.
      if (UseLengthUnits)
      {
        if (IsFraction && ShowDoublePrimeMark && Units == "in" && !ShowUnitSpace)
          BonusUnitString = "\"";
        else if (ShowUnits && !ShowUnitSpace && Units != "ft-in")
          BonusUnitString = Units;
      }
      else if (Units != "°-'" && Units != "°-'-\"")
        BonusUnitString = Units;
      // Defer adding units for angular dimensions because SolidWorks applies the symbols in different orders and locations
      // depending on the shown units

      int RoundDirection;
      // The rounding preference maps 0 to away-from-zero and 2 to round-half-to-even. Styles 1 and
      // 3 both map to -1, which leaves the values unrounded. Any other value stops formatting with
      // an exception.
      switch (Style)
      {
        case 0:
          RoundDirection = 1;
          break;
        case 1:
          RoundDirection = -1;
          break;
        case 2:
          RoundDirection = 0;
          break;
        case 3:
          RoundDirection = -1;
          break;
        default:
          throw new ApplicationDefinedException("DiffTool.DimensionValue.Format error code 0x1: Failed to get rounding preference.");
      }

      double UnroundedDefaultValue, UnroundedMaximumValue, UnroundedMinimumValue;
      // With -1 the raw values go straight to the "F" format strings, which round on their own
      // when printed. A limit dimension still takes the limit branch below.
      if (RoundDirection == -1 && ToleranceType != "limit")
      {
        UnroundedDefaultValue = (double)DefaultValue;
        UnroundedMaximumValue = MaximumValue;
        UnroundedMinimumValue = MinimumValue;
      }
      else if (ToleranceType != "limit")
      {
        MidpointRounding RoundBehavior = RoundDirection == 1 ? MidpointRounding.AwayFromZero : MidpointRounding.ToEven;
        // The nominal value rounds to PrimaryPrecision and the tolerances round to
        // TolerancePrecision, because the drawing sets the two separately.
        UnroundedDefaultValue = Math.Round((double)DefaultValue, PrimaryPrecision, RoundBehavior);
        UnroundedMaximumValue = Math.Round(MaximumValue, TolerancePrecision, RoundBehavior);
        UnroundedMinimumValue = Math.Round(MinimumValue, TolerancePrecision, RoundBehavior);
      }
      else // Limit
      {
        MidpointRounding RoundBehavior = RoundDirection == 1 ? MidpointRounding.AwayFromZero : MidpointRounding.ToEven;
        // A limit dimension shows the two bounds, not the offsets. Example: 10 + 0.05 = 10.05 over
        // 10 - 0.02 = 9.98, so Text becomes "10.05/9.98". FormattedDefaultValue is not set on this
        // path.
        double MaxConstant = Math.Round((double)DefaultValue + MaximumValue, TolerancePrecision, RoundBehavior);
        double MinConstant = Math.Round((double)DefaultValue + MinimumValue, TolerancePrecision, RoundBehavior);

        if (Units == "ft-in")
        {
          FormattedMaximumValue = FormatFootInch(MaxConstant.ToString("F" + TolerancePrecision.ToString(), CultureInfo.InvariantCulture), TolerancePrecision,
              LeadingZeroOption, false, IsFraction, ShowUnits, ShowDoublePrimeMark);
          FormattedMinimumValue = FormatFootInch(MinConstant.ToString("F" + TolerancePrecision.ToString(), CultureInfo.InvariantCulture), TolerancePrecision,
              LeadingZeroOption, false, IsFraction, ShowUnits, ShowDoublePrimeMark);
        }
        else if (Units == "°-'")
        {
          // Angular formats use PrimaryPrecision even for tolerance values, while the length
          // formats use TolerancePrecision.
          FormattedMaximumValue = FormatDegreeMinute(MaxConstant.ToString("F" + PrimaryPrecision.ToString(), CultureInfo.InvariantCulture),
              PrimaryPrecision, LeadingZeroOption, IsFraction);
          FormattedMinimumValue = FormatDegreeMinute(MinConstant.ToString("F" + PrimaryPrecision.ToString(), CultureInfo.InvariantCulture),
              PrimaryPrecision, LeadingZeroOption, IsFraction);
        }
        else if (Units == "°-'-\"")
        {
          FormattedMaximumValue = FormatDegreeMinuteSecond(MaxConstant.ToString("F" + PrimaryPrecision.ToString(), CultureInfo.InvariantCulture),
              PrimaryPrecision, LeadingZeroOption, IsFraction);
          FormattedMinimumValue = FormatDegreeMinuteSecond(MinConstant.ToString("F" + PrimaryPrecision.ToString(), CultureInfo.InvariantCulture),
              PrimaryPrecision, LeadingZeroOption, IsFraction);
        }
        else if (IsFraction)
        {
          FormattedMaximumValue = GetAsFraction(MaxConstant.ToString()) + BonusUnitString;
          FormattedMinimumValue = GetAsFraction(MinConstant.ToString()) + BonusUnitString;
        }
        else
        {
          FormattedMaximumValue = CheckForLeadingZero(MaxConstant.ToString("F" + TolerancePrecision.ToString(), CultureInfo.InvariantCulture), LeadingZeroOption) + BonusUnitString;
          FormattedMinimumValue = CheckForLeadingZero(MinConstant.ToString("F" + TolerancePrecision.ToString(), CultureInfo.InvariantCulture), LeadingZeroOption) + BonusUnitString;
        }

        // The maximum is written first, on top, to match the drawing's limit layout.
        Text = FormattedMaximumValue + "/" + FormattedMinimumValue;

        // Limit text is complete at this point, so the shared nominal formatting below is skipped.
        return;
      }

      // Format Unrounded Default, Max, and Min Values to Strings

      if (Units == "ft-in")
      {
        FormattedDefaultValue = FormatFootInch(UnroundedDefaultValue.ToString("F" + PrimaryPrecision.ToString(),
            CultureInfo.InvariantCulture), PrimaryPrecision, LeadingZeroOption, false, IsFraction, ShowUnits, ShowDoublePrimeMark);
      }
      else if (Units == "°-'")
      {
        FormattedDefaultValue = FormatDegreeMinute(UnroundedDefaultValue.ToString("F" + PrimaryPrecision.ToString(),
            CultureInfo.InvariantCulture), PrimaryPrecision, LeadingZeroOption, IsFraction);
      }
      else if (Units == "°-'-\"")
      {
        FormattedDefaultValue = FormatDegreeMinuteSecond(UnroundedDefaultValue.ToString("F" + PrimaryPrecision.ToString(),
            CultureInfo.InvariantCulture), PrimaryPrecision, LeadingZeroOption, IsFraction);
      }
      else if (IsFraction)
      {
        FormattedDefaultValue = GetAsFraction(UnroundedDefaultValue.ToString()) + BonusUnitString;
      }
      else
      {
        FormattedDefaultValue = CheckForLeadingZero(UnroundedDefaultValue.ToString("F" + PrimaryPrecision.ToString(),
            CultureInfo.InvariantCulture), LeadingZeroOption) + BonusUnitString;
      }

      // These tolerance types add nothing to the nominal value on the drawing.
      if (ToleranceType == "none" || ToleranceType == "fit with tolerance only" || ToleranceType == "block" || ToleranceType == "general")
      {
        Text = FormattedDefaultValue;
        return;
      }
      else if (ToleranceType == "basic" || ToleranceType == "Min" || ToleranceType == "Max")
      {
        // The tolerance type name is appended after a space, as in "25.00 basic".
        Text = FormattedDefaultValue + " " + ToleranceType;
        return;
      }
      else if (ToleranceType == "symmetric")
      {
        if (Units == "ft-in")
        {
          // Symmetric tolerances show only the maximum, after a ± sign. Example: "10.00±0.05".
          FormattedMaximumValue = FormatFootInch(UnroundedMaximumValue.ToString("F" + TolerancePrecision.ToString(),
              CultureInfo.InvariantCulture), TolerancePrecision, LeadingZeroOption, true, IsFraction, ShowUnits, ShowDoublePrimeMark);
        }
        else if (Units == "°-'")
        {
          FormattedMaximumValue = FormatDegreeMinute(UnroundedMaximumValue.ToString("F" + PrimaryPrecision.ToString(),
              CultureInfo.InvariantCulture), PrimaryPrecision, LeadingZeroOption, IsFraction);
        }
        else if (Units == "°-'-\"")
        {
          FormattedMaximumValue = FormatDegreeMinuteSecond(UnroundedMaximumValue.ToString("F" + PrimaryPrecision.ToString(),
              CultureInfo.InvariantCulture), PrimaryPrecision, LeadingZeroOption, IsFraction);
        }
        else if (IsFraction)
        {
          FormattedMaximumValue = GetAsFraction(UnroundedMaximumValue.ToString()) + BonusUnitString;
        }
        else
        {
          FormattedMaximumValue = CheckForLeadingZero(UnroundedMaximumValue.ToString("F" + TolerancePrecision.ToString(),
              CultureInfo.InvariantCulture), LeadingZeroOption) + BonusUnitString;
        }

        Text = FormattedDefaultValue + "±" + FormattedMaximumValue;

        return;
      }
      else if (ToleranceType == "bilateral")
      {
        if (Units == "ft-in")
        {
          FormattedMaximumValue = FormatFootInch(UnroundedMaximumValue.ToString("F" + TolerancePrecision.ToString(), CultureInfo.InvariantCulture),
              TolerancePrecision, LeadingZeroOption, true, IsFraction, ShowUnits, ShowDoublePrimeMark);
          FormattedMinimumValue = FormatFootInch(UnroundedMinimumValue.ToString("F" + TolerancePrecision.ToString(), CultureInfo.InvariantCulture),
              TolerancePrecision, LeadingZeroOption, true, IsFraction, ShowUnits, ShowDoublePrimeMark);
        }
        else if (Units == "°-'")
        {
          FormattedMaximumValue = FormatDegreeMinute(UnroundedMaximumValue.ToString("F" + PrimaryPrecision.ToString(),
              CultureInfo.InvariantCulture), PrimaryPrecision, LeadingZeroOption, IsFraction);
          FormattedMinimumValue = FormatDegreeMinute(UnroundedMinimumValue.ToString("F" + PrimaryPrecision.ToString(),
              CultureInfo.InvariantCulture), PrimaryPrecision, LeadingZeroOption, IsFraction);
        }
        else if (Units == "°-'-\"")
        {
          FormattedMaximumValue = FormatDegreeMinuteSecond(UnroundedMaximumValue.ToString("F" + PrimaryPrecision.ToString(),
              CultureInfo.InvariantCulture), PrimaryPrecision, LeadingZeroOption, IsFraction);
          FormattedMinimumValue = FormatDegreeMinuteSecond(UnroundedMinimumValue.ToString("F" + PrimaryPrecision.ToString(),
              CultureInfo.InvariantCulture), PrimaryPrecision, LeadingZeroOption, IsFraction);
        }
        else if (IsFraction)
        {
          FormattedMaximumValue = GetAsFraction(UnroundedMaximumValue.ToString()) + BonusUnitString;
          FormattedMinimumValue = GetAsFraction(UnroundedMinimumValue.ToString()) + BonusUnitString;
        }
        else
        {
          FormattedMaximumValue = CheckForLeadingZero(UnroundedMaximumValue.ToString("F" + TolerancePrecision.ToString(), CultureInfo.InvariantCulture), LeadingZeroOption) + BonusUnitString;
          FormattedMinimumValue = CheckForLeadingZero(UnroundedMinimumValue.ToString("F" + TolerancePrecision.ToString(), CultureInfo.InvariantCulture), LeadingZeroOption) + BonusUnitString;
        }

        // The signs are added after formatting. Some formatters keep a minus and others drop it, so
        // a kept minus is trimmed and the sign checks read the numeric values. The + goes on zero
        // as well.
        if (UnroundedMaximumValue < 0) FormattedMaximumValue = "-" + FormattedMaximumValue.TrimStart('-');
        else FormattedMaximumValue = "+" + FormattedMaximumValue;
        if (UnroundedMinimumValue < 0) FormattedMinimumValue = "-" + FormattedMinimumValue.TrimStart('-');
        else FormattedMinimumValue = "+" + FormattedMinimumValue;

        Text = $"{FormattedDefaultValue} {FormattedMaximumValue}/{FormattedMinimumValue}";

        return;
      }
      else if (ToleranceType == "fit" || ToleranceType == "fit with tolerance")
      {
        // Fit types show the fit classes after the nominal value, for example "10.00 H7/g6". "fit
        // with tolerance only" is handled earlier and shows the nominal value alone.
        Text = $"{FormattedDefaultValue} {HoleFitValue}/{ShaftFitValue}";
      }
    }

    /// <summary>
    /// Performs a direct attribute-by-attribute comparison between dimension values.
    /// </summary>
    /// <param name="DimensionValueReference">Dimension values.</param>
    /// <returns>All differences between the given dimension values.</returns>
    public DiffObject Compare(DimensionValue DimensionValueReference, string Name)
    {
      // Each attribute that differs adds an entry with the member name, a readable label, Name,
      // and both values. Equal values add nothing, so an empty result means no difference.
      DiffObject Result = new DiffObject("dimension value");

      if (VisibleDimensionValue != DimensionValueReference.VisibleDimensionValue)
        Result.Add("VisibleDimensionValue", "value visible state", Name, VisibleDimensionValue, DimensionValueReference.VisibleDimensionValue);
      if (Text != DimensionValueReference.Text)
        Result.Add("Text", "text", Name, Text, DimensionValueReference.Text);
      // DefaultValue is compared here only when it holds a string. Numeric defaults are compared
      // through FormattedDefaultValue and Text instead.
      if (DefaultValue.GetType() == typeof(string))
      {
        string CurrentString = (string)DefaultValue;
        string PreviousString = (string)DimensionValueReference.DefaultValue;
        if (CurrentString != PreviousString)
          Result.Add("DefaultValue", "default value", Name, CurrentString, PreviousString);
      }
      if (OverrideValue != DimensionValueReference.OverrideValue)
        Result.Add("OverrideValue", "override value", Name, OverrideValue, DimensionValueReference.OverrideValue);
      if (FormattedDefaultValue != DimensionValueReference.FormattedDefaultValue)
        Result.Add("FormattedDefaultValue", "default value", Name, FormattedDefaultValue, DimensionValueReference.FormattedDefaultValue);
      if (FormattedMinimumValue != DimensionValueReference.FormattedMinimumValue)
        Result.Add("FormattedMinimumValue", "minimum value limit", Name, FormattedMinimumValue, DimensionValueReference.FormattedMinimumValue);
      if (FormattedMaximumValue != DimensionValueReference.FormattedMaximumValue)
        Result.Add("FormattedMaximumValue", "maximum value limit", Name, FormattedMaximumValue, DimensionValueReference.FormattedMaximumValue);
      if (Type != DimensionValueReference.Type)
        Result.Add("Type", "type", Name, Type, DimensionValueReference.Type);
      if (IsInspected != DimensionValueReference.IsInspected)
        Result.Add("IsInspected", "inspection requirement", Name, IsInspected, DimensionValueReference.IsInspected);
      if (IsReference != DimensionValueReference.IsReference)
        Result.Add("IsReference", "driving state", Name, IsReference, DimensionValueReference.IsReference);
      if (Units != DimensionValueReference.Units)
        Result.Add("Units", "units", Name, Units, DimensionValueReference.Units);
      if (ToleranceType != DimensionValueReference.ToleranceType)
        Result.Add("ToleranceType", "tolerance type", Name, ToleranceType, DimensionValueReference.ToleranceType);
      if (FractionDisplayType != DimensionValueReference.FractionDisplayType)
        Result.Add("FractionDisplayType", "fraction display type", Name, FractionDisplayType, DimensionValueReference.FractionDisplayType);
      if (HoleFitValue != DimensionValueReference.HoleFitValue)
        Result.Add("HoleFitValue", "hole fit value", Name, HoleFitValue, DimensionValueReference.HoleFitValue);
      if (ShaftFitValue != DimensionValueReference.ShaftFitValue)
        Result.Add("ShaftFitValue", "shaft fit value", Name, ShaftFitValue, DimensionValueReference.ShaftFitValue);
      if (FitDisplayStyle != DimensionValueReference.FitDisplayStyle)
        Result.Add("FitDisplayStyle", "fit display style", Name, FitDisplayStyle, DimensionValueReference.FitDisplayStyle);
      if (FractionDenominator != DimensionValueReference.FractionDenominator)
        Result.Add("FractionDenominator", "fraction denominator", Name, FractionDenominator, DimensionValueReference.FractionDenominator);
      if (PrimaryPrecision != DimensionValueReference.PrimaryPrecision)
        Result.Add("PrimaryPrecision", "primary precision", Name, PrimaryPrecision, DimensionValueReference.PrimaryPrecision);
      if (TolerancePrecision != DimensionValueReference.TolerancePrecision)
        Result.Add("TolerancePrecision", "tolerance precision", Name, TolerancePrecision, DimensionValueReference.TolerancePrecision);
      if (Override != DimensionValueReference.Override)
        Result.Add("Override", "override state", Name, Override, DimensionValueReference.Override);

      return Result;
    }

    /// <summary>
    /// Returns an empty DimensionValue object.
    /// </summary>
    public DimensionValue() : base() { }

    /// <summary>
    /// Populates the object with information about a tolerance callout.
    /// </summary>
    /// <param name="CalloutVariableReference">The callout tolerance value.</param>
    /// <param name="CalloutLength">The length callout.</param>
    /// <param name="DefaultValue">The default callout value.</param>
    /// <param name="Extension">SolidWorks document extension.</param>
    /// <param name="AnglePrecision">The angle unit precision.</param>
    /// <param name="Units">The length units used in the callout.</param>
    public DimensionValue(CalloutVariable CalloutVariableReference, CalloutLengthVariable CalloutLength,
        object DefaultValue, ModelDocExtension Extension, int AnglePrecision, int Units)
        : base(DefaultValue)
    {
      // The tolerance type indexes _ToleranceTypes directly, so out-of-range codes are rejected
      // before the lookup.
      if (CalloutVariableReference.ToleranceType < 0 || CalloutVariableReference.ToleranceType >= _ToleranceTypes.Length)
        throw new ApplicationDefinedException("DiffTool.DimensionValue.DimensionValue error code 0x1: Failed to get hole callout variable tolerance type.");
      ToleranceType = _ToleranceTypes[CalloutVariableReference.ToleranceType];

      FractionDisplayType = "none";

      // Type 1 marks a length callout. All other callout types take the angle precision, and the
      // same test chooses the units below.
      PrimaryPrecision = CalloutVariableReference.Type == 1 ?
          CalloutLength.Precision : AnglePrecision;

      double Scaling;

      // Length or Angle Units
      if (CalloutVariableReference.Type == 1)
      {
        // Units indexes both the name table and the scaling table. Length values are scaled from
        // meters, so 0.0254 × 39.37 gives about 1.000 in.
        this.Units = LengthUnits[Units];
        Scaling = _LengthScaling[Units];
      }
      else
      {
        // Angle values are scaled from radians.
        this.Units = AngularUnits[Units];
        Scaling = _AngularScaling[Units];
      }
      // The scaled value is rounded like the base constructor's, so that it equals its read-back
      // value.
      this.DefaultValue = Math.Round((double)DefaultValue * Scaling, DoubleConverter.Digits);
      if (CalloutVariableReference.ToleranceType == (int)swTolType_e.swTolBILAT ||
        CalloutVariableReference.ToleranceType == (int)swTolType_e.swTolLIMIT ||
          CalloutVariableReference.ToleranceType == (int)swTolType_e.swTolSYMMETRIC)
      {
        TolerancePrecision = CalloutVariableReference.Type == 1 ?
            CalloutLength.TolerancePrecision : AnglePrecision;
        MinimumValue = CalloutVariableReference.ToleranceMin * Scaling;
        MaximumValue = CalloutVariableReference.ToleranceMax * Scaling;
      }
      else if (CalloutVariableReference.ToleranceType == (int)swTolType_e.swTolMETRIC ||
        CalloutVariableReference.ToleranceType == (int)swTolType_e.swTolFITWITHTOL)
      {
        // Fit display style codes start at 1, while _FitToleranceDisplay starts at 0.
        int FitDisplayIndex = CalloutVariableReference.FitDisplayStyle - 1;
        if (FitDisplayIndex < 0 || FitDisplayIndex >= _FitToleranceDisplay.Length)
          throw new ApplicationDefinedException("DiffTool.DimensionValue.DimensionValue error code 0x2: Failed to get hole callout variable fit tolerance display.");
        HoleFitValue = CalloutVariableReference.HoleFit;
        ShaftFitValue = CalloutVariableReference.ShaftFit;
        FitDisplayStyle = _FitToleranceDisplay[FitDisplayIndex];
      }

      // Callouts have no dimension type, so Unknown is passed, and UsesLengthUnits treats it as
      // length for unit suffixes.
      Format(Extension, (int)swDimensionType_e.swDimensionTypeUnknown);
    }

    /// <summary>
    /// Populates the object with values from a display dimension.
    /// </summary>
    /// <param name="DisplayDimensionReference">Display dimension value.</param>
    /// <param name="DimensionReference">Dimension tolerance value.</param>
    /// <param name="DefaultValue">The default value for the given dimension.</param>
    /// <param name="Extension">SolidWorks document extension.</param>
    /// <param name="ChamferType">Chamfer type.</param>
    public DimensionValue(DisplayDimension DisplayDimensionReference, SolidWorks.Interop.sldworks.Dimension DimensionReference, object DefaultValue,
        ModelDocExtension Extension, int ChamferType)
        : base(DefaultValue)
    {
      // Type2 is used directly as an index into DimensionTypes, so that table's order must follow
      // the dimension type codes.
      Type = DimensionTypes[DisplayDimensionReference.Type2];

      IsInspected = DisplayDimensionReference.Inspection ? "inspect" : "don't inspect";
      IsReference = DisplayDimensionReference.ShowParenthesis ? "reference" : "driving";

      // Units
      int GetUnits = DisplayDimensionReference.GetUnits();
      // Scaling stays 1 for chamfer and other types, so their tolerances are kept as read.
      double Scaling = 1;

      // Substitute in user preferences if the value is default
      if (GetUnits == -1)
      {
        // -1 means the dimension follows the document default. The fallback value comes from
        // _UserPreferenceDimensionOptions, indexed by Type2.
        if (UsesLengthUnits(DisplayDimensionReference.Type2))
          GetUnits = Extension.GetUserPreferenceInteger(47, _UserPreferenceDimensionOptions[DisplayDimensionReference.Type2]);
        else if (DisplayDimensionReference.Type2 == (int)swDimensionType_e.swAngularDimension)
          GetUnits = Extension.GetUserPreferenceInteger(51, _UserPreferenceDimensionOptions[DisplayDimensionReference.Type2]);
      }

      if (UsesLengthUnits(DisplayDimensionReference.Type2))
      {
        if (GetUnits < 0 || GetUnits >= LengthUnits.Length)
          throw new ApplicationDefinedException("DiffTool.DimensionValue.DimensionValue error code 0x1: Failed to get length units.");
        Units = LengthUnits[GetUnits];
        Scaling = _LengthScaling[GetUnits];
      }
      else if (DisplayDimensionReference.Type2 == (int)swDimensionType_e.swAngularDimension)
      {
        if (GetUnits < 0 || GetUnits >= AngularUnits.Length)
          throw new ApplicationDefinedException("DiffTool.DimensionValue.DimensionValue error code 0x2: Failed to get angle units.");
        Units = AngularUnits[GetUnits];
        Scaling = _AngularScaling[GetUnits];
      }
      else if (DisplayDimensionReference.Type2 == (int)swDimensionType_e.swChamferDimension)
      {
        int LengthUnits;
        int AngleUnits;
        if (!DisplayDimensionReference.GetChamferUnits(out LengthUnits, out AngleUnits))
          throw new ApplicationDefinedException("DiffTool.DimensionValue.DimensionValue error code 0x3: Failed to get chamfer units.");

        // Chamfer type 0 selects the length part; any other value selects the angle part. The same
        // ChamferType also selects the precision below.
        if (ChamferType == 0)
        {
          if (LengthUnits == -1)
            LengthUnits = Extension.GetUserPreferenceInteger(47, 203); // default value

          if (LengthUnits < 0 || LengthUnits >= DimensionValue.LengthUnits.Length)
            throw new ApplicationDefinedException("DiffTool.DimensionValue.DimensionValue error code 0x4: Failed to get chamfer length units.");
          Units = DimensionValue.LengthUnits[LengthUnits];
        }
        else
        {
          if (AngleUnits == -1)
            AngleUnits = Extension.GetUserPreferenceInteger(51, 203); // default value

          if (AngleUnits < 0 || AngleUnits >= AngularUnits.Length)
            throw new ApplicationDefinedException("DiffTool.DimensionValue.DimensionValue error code 0x5: Failed to get chamfer angle units.");
          Units = AngularUnits[AngleUnits];
        }
      }

      // Override
      if (DisplayDimensionReference.GetOverride())
      {
        Override = "overridden";
        OverrideValue = DisplayDimensionReference.GetOverrideValue();
      }
      else
      {
        Override = "not overridden";
      }

      // Fraction

      int GetFractionBase = DisplayDimensionReference.GetFractionBase();
      // -1 means the document default is used, and it must then index _FractionDisplay.
      if (GetFractionBase == -1)
        GetFractionBase = Extension.GetUserPreferenceInteger(48, 0);
      if (GetFractionBase < 0 || GetFractionBase >= _FractionDisplay.Length)
        throw new ApplicationDefinedException("DiffTool.DimensionValue.DimensionValue error code 0x6: Failed to get fraction display type.");
      FractionDisplayType = _FractionDisplay[GetFractionBase];

      // Index 2 is "Fraction", the only display that uses a denominator. FractionDenominator stays
      // 0 otherwise, and GetAsFraction depends on it being set.
      if (GetFractionBase == 2)
      {
        int GetFractionValue = DisplayDimensionReference.GetFractionValue();
        if (GetFractionValue == -1)
          GetFractionValue = Extension.GetUserPreferenceInteger(50, 0); // default value
        FractionDenominator = GetFractionValue;
      }

      VisibleDimensionValue = DisplayDimensionReference.ShowDimensionValue ? "visible" : "hidden";

      // Formatting
      int GetPrimaryPrecision;
      if (DisplayDimensionReference.Type2 == (int)swDimensionType_e.swChamferDimension)
        GetPrimaryPrecision = DisplayDimensionReference[ChamferType];
      else
        GetPrimaryPrecision = DisplayDimensionReference.GetPrimaryPrecision2();

      // -2 means the document default precision is used. Preference 28 is read for angular
      // dimensions and 24 for the rest, and a -1 there becomes 0 digits.
      if (GetPrimaryPrecision == -2) // Default
      {
        int PrecisionPreference = DisplayDimensionReference.Type2 ==
            (int)swDimensionType_e.swAngularDimension ? 28 : 24;
        GetPrimaryPrecision = Extension.GetUserPreferenceInteger(PrecisionPreference, _UserPreferenceDimensionOptions[DisplayDimensionReference.Type2]);
        if (GetPrimaryPrecision == -1)
          GetPrimaryPrecision = 0;
      }

      // Tolerance
      DimensionTolerance Tolerance = DimensionReference.Tolerance;
      int ToleranceType = Tolerance.Type;
      if (ToleranceType < 0 || ToleranceType >= _ToleranceTypes.Length)
        throw new ApplicationDefinedException("DiffTool.DimensionValue.DimensionValue error code 0x7: Failed to get tolerance type.");
      PrimaryPrecision = GetPrimaryPrecision;
      this.ToleranceType = _ToleranceTypes[ToleranceType];
      if (ToleranceType == (int)swTolType_e.swTolBILAT || ToleranceType == (int)swTolType_e.swTolLIMIT
          || ToleranceType == (int)swTolType_e.swTolSYMMETRIC)
      {
        int PrecisionPreference = DisplayDimensionReference.Type2 ==
            (int)swDimensionType_e.swAngularDimension ? 29 : 25;
        // -3 and -2 make the tolerance precision follow the primary precision.
        int ToleranceDecimals = Extension.GetUserPreferenceInteger(PrecisionPreference, 0);
        if (ToleranceDecimals == -3 || ToleranceDecimals == -2)
          ToleranceDecimals = GetPrimaryPrecision;
        TolerancePrecision = ToleranceDecimals;

        double ToleranceValue;
        // Each bound is set only when the call returns 0; otherwise it keeps its earlier value.
        // The bounds are scaled like the nominal length.
        if (Tolerance.GetMinValue2(out ToleranceValue) == 0)
          MinimumValue = ToleranceValue * Scaling;
        if (Tolerance.GetMaxValue2(out ToleranceValue) == 0)
          MaximumValue = ToleranceValue * Scaling;
      }
      else if (ToleranceType == (int)swTolType_e.swTolMETRIC || ToleranceType == (int)swTolType_e.swTolFITWITHTOL)
      {
        HoleFitValue = Tolerance.GetHoleFitValue();
        ShaftFitValue = Tolerance.GetShaftFitValue();
        int FitDisplayIndex = Tolerance.FitDisplayStyle - 1;
        if (FitDisplayIndex < 0 || FitDisplayIndex >= _FitToleranceDisplay.Length)
          throw new ApplicationDefinedException("DiffTool.DimensionValue.DimensionValue error code 0x8: Failed to get fit tolerance display.");
        FitDisplayStyle = _FitToleranceDisplay[FitDisplayIndex];
      }
      // Format reads every field set above, so it must stay the last step of construction.
      Format(Extension, DisplayDimensionReference.Type2);
    }
  }
}
