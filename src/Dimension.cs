/*
 * Builds a comparable snapshot of a SolidWorks display dimension and reports how two such
 * snapshots differ. The constructor reads the live dimension through the SolidWorks interop
 * objects and takes one of two paths. A hole callout fills HoleCalloutVariables and Text. Any
 * other dimension fills Type, PrimaryValue, an optional SecondaryValue for chamfers, and Text. The
 * public Compare override then checks the primary and secondary values, the callout dictionary,
 * the base annotation, Text and Type in turn, collecting every mismatch in a DiffObject.
 * CompareCallouts is a separate static helper that reports per-variable differences between two
 * callout dictionaries.
 */
namespace DiffTool
{
    /// <summary>
    ///   A SolidWorks dimension.
    /// </summary>
    public class Dimension : Annotation
    {
        /// <summary>
        ///   Gets/Sets the primary dimension value.
        /// </summary>
        public DimensionValue PrimaryValue { get; set; }

        /// <summary>
        ///   Gets/Sets the secondary dimension value.
        /// </summary>
        public DimensionValue SecondaryValue { get; set; }

        /// <summary>
        ///   Gets/Sets the hole callout variables.
        /// </summary>
        public System.Collections.Generic.Dictionary<string, DimensionVariable> HoleCalloutVariables { get; set; }

        /// <summary>
        ///   Gets/Sets the text in the dimension.
        /// </summary>
        public string Text { get; set; }

        /// <summary>
        ///   Gets/Sets the dimension type.
        /// </summary>
        public string Type { get; set; }

        /// <summary>
        ///   Default dimension constructor.
        /// </summary>
        public Dimension()
        {
        }

        /// <summary>
        ///   Dimension constructor.
        /// </summary>
        /// <param name="App">
        ///   The SolidWorks application.
        /// </param>
        /// <param name="AnnotationReference">
        ///   SolidWorks annotation reference.
        /// </param>
        /// <param name="SheetName">
        ///   The sheet name.
        /// </param>
        /// <remarks>
        ///   Chamfer dimensions have a primary (angle/length) and
        ///   a secondary (length/angle) value.
        /// </remarks>
        public Dimension(SolidWorks.Interop.sldworks.SldWorks App, SolidWorks.Interop.sldworks.Annotation AnnotationReference,
            string SheetName)
            : base(AnnotationReference, SheetName)
        {
            // The cast requires the annotation's specific object to be a DisplayDimension; any
            // other annotation kind throws InvalidCastException here before any property is set.
            SolidWorks.Interop.sldworks.DisplayDimension DisplayDimensionReference =
                (SolidWorks.Interop.sldworks.DisplayDimension)
                AnnotationReference.GetSpecificAnnotation();

            // Check for hole callout.
            if (DisplayDimensionReference.IsHoleCallout())
            {
                // Get hole callout variables.
                GetHoleCalloutVariables(App, DisplayDimensionReference);
            }
            else
            {
                // Type2 is used as an index into DimensionValue.DimensionTypes, so it must lie in
                // [0, Length); anything outside that range aborts construction instead of throwing
                // IndexOutOfRangeException below.
                if ((DisplayDimensionReference.Type2 < 0) ||
                    (DisplayDimensionReference.Type2 >= DimensionValue.DimensionTypes.Length))
                {
                    throw new DraftingExtensions.ApplicationDefinedException(
                        "DiffTool.Dimension.Dimension error code 0x1: Failed to get type.");
                }
                // Type holds the readable type name from the table, while the numeric Type2 stays
                // in use for the chamfer checks further down.
                Type = DimensionValue.DimensionTypes[DisplayDimensionReference.Type2];

                // Index 1 is read as the primary dimension; for chamfers, index 0 is read later as
                // the secondary one.
                SolidWorks.Interop.sldworks.Dimension DimensionReference = DisplayDimensionReference.GetDimension2(1);
                // Only element 0 of the returned array is used below, so a null result is the one
                // case checked.
                double[] DefaultValues = (double[])DimensionReference.GetValue3(1, null);
                if (DefaultValues == null)
                {
                    throw new DraftingExtensions.ApplicationDefinedException(
                        "DiffTool.Dimension.Dimension error code 0x2: Failed to get default values.");
                }

                // These defaults apply to every non-chamfer dimension and to chamfer text styles
                // not listed in the switch. ToleranceNumber is passed to the primary value and
                // TextFormat to the secondary value.
                int ToleranceNumber = 0;
                int TextFormat = 1;
                if (DisplayDimensionReference.Type2 ==
                    (int)SolidWorks.Interop.swconst.swDimensionType_e.swChamferDimension)
                {
                    // Determine tolerance and text format from the chamfer text style.
                    switch (DisplayDimensionReference.ChamferTextStyle)
                    {
                        // Text styles 1, 3 and 4 all clear TextFormat to 0; only style 3 also sets
                        // ToleranceNumber to 1. Any other style keeps the defaults of 0 and 1.
                        case 1:
                            TextFormat = 0;
                            break;
                        case 3:
                            ToleranceNumber = 1;
                            TextFormat = 0;
                            break;
                        case 4:
                            TextFormat = 0;
                            break;
                        default:
                            break;
                    }
                }

                // Get the primary dimension
                PrimaryValue = new DimensionValue(DisplayDimensionReference, DimensionReference, DefaultValues[0],
                    App.IActiveDoc2.Extension, ToleranceNumber);

                // Check for a secondary value
                if (DisplayDimensionReference.Type2 ==
                    (int)SolidWorks.Interop.swconst.swDimensionType_e.swChamferDimension)
                {
                    // This reuses the same local variables, so DimensionReference and
                    // DefaultValues now describe the second dimension of the chamfer.
                    DimensionReference = DisplayDimensionReference.GetDimension2(0);
                    DefaultValues = (double[])DimensionReference.GetValue3(1, null);
                    if (DefaultValues == null)
                    {
                        throw new DraftingExtensions.ApplicationDefinedException(
                            "DiffTool.Dimension.Dimension error code 0x3: Failed to get chamfer default values.");
                    }

                    // Get the secondary dimension
                    SecondaryValue = new DimensionValue(DisplayDimensionReference, DimensionReference, DefaultValues[0],
                        App.IActiveDoc2.Extension, TextFormat);
                }

                // Assemble the text with value
                string ConcatText = string.Empty;
                // When the value is hidden, ConcatText stays empty, but the texts before and after
                // the value (GetText 1 and 2) are still joined below.
                if (DisplayDimensionReference.ShowDimensionValue)
                {
                    ConcatText = PrimaryValue.Text;
                    if (DisplayDimensionReference.Type2 ==
                        (int)SolidWorks.Interop.swconst.swDimensionType_e.swChamferDimension)
                    {
                        // Chamfers join both values with " X "; for example, a primary text of
                        // "1.00" and a secondary text of "45.00" give "1.00 X 45.00".
                        // SecondaryValue is non-null here because the chamfer branch above always
                        // sets it.
                        ConcatText += " X " + SecondaryValue.Text;
                    }
                }

                // Get the text before the dimension
                string FormattedText = string.Empty;
                // Only this leading text is passed through FormatString on its own; the other
                // parts are formatted once at the end. A non-empty leading text such as "2X"
                // becomes "2X " so it is separated from the value.
                string RawText = Application.FormatString(DisplayDimensionReference.GetText(3));
                if (!string.IsNullOrEmpty(RawText))
                {
                    FormattedText = RawText + " ";
                }

                // Get parts of text with the value
                RawText = DisplayDimensionReference.GetText(1) + ConcatText + DisplayDimensionReference.GetText(2);
                // An inspected primary value wraps only the value part, not the leading or
                // trailing text. For example, "10.00" becomes "(-10.00-)".
                if (!string.IsNullOrEmpty(RawText))
                {
                    if (PrimaryValue.IsInspected == "inspect")
                    {
                        RawText = "(-" + RawText + "-)";
                    }
                    FormattedText += RawText;
                }

                // Get the text after the dimension
                RawText = DisplayDimensionReference.GetText(4);
                if (!string.IsNullOrEmpty(RawText))
                {
                    // The space is added only when something precedes the trailing text, so a
                    // dimension with just trailing text gets no leading space. For example, "2X
                    // (-10.00-)" plus "THRU" gives "2X (-10.00-) THRU".
                    if (FormattedText != string.Empty)
                    {
                        FormattedText += " " + RawText;
                    }
                    else
                    {
                        FormattedText += RawText;
                    }
                }

                // A reference dimension wraps the whole formatted text in parentheses, but only
                // when the text is non-empty. Continuing the example, the result is "(2X (-10.00-)
                // THRU)".
                Text = Application.FormatString(FormattedText);
                if ((PrimaryValue.IsReference == "reference") &&
                    (Text != string.Empty))
                {
                    Text = "(" + Text + ")";
                }
            }
        }

        /// <summary>
        ///   Compares dimension fields.
        /// </summary>
        /// <param name="DimensionReference">
        ///   The reference dimension.
        /// </param>
        /// <returns>
        ///   True if the dimension are the same, false if not.
        /// </returns>
        private bool Compare(Dimension DimensionReference)
        {
            // Reference equality covers the case where both dictionaries are null. This is the
            // usual result for two non-callout dimensions, so they compare equal here.
            if (HoleCalloutVariables == DimensionReference.HoleCalloutVariables)
            {
                return true;
            }
            // If exactly one side has callout variables, for example a callout compared with an
            // ordinary dimension, they always differ.
            if (HoleCalloutVariables == null)
            {
                return false;
            }
            if (DimensionReference.HoleCalloutVariables == null)
            {
                return false;
            }

            // This pass finds keys missing from the reference and values that are not equal by
            // Equals. For example, {A:1, B:2} against {A:1} fails on B.
            foreach (System.Collections.Generic.KeyValuePair<string, DimensionVariable> HoleCalloutVariable in
                HoleCalloutVariables)
            {
                if (!DimensionReference.HoleCalloutVariables.ContainsKey(HoleCalloutVariable.Key))
                {
                    return false;
                }

                if (!HoleCalloutVariable.Value.Equals(DimensionReference.HoleCalloutVariables[HoleCalloutVariable.Key]))
                {
                    return false;
                }
            }

            // The second pass only looks for extra keys, because shared keys were already compared
            // by value. For example, {A:1} against {A:1, B:2} passes the first loop but fails here
            // on B.
            foreach (System.Collections.Generic.KeyValuePair<string, DimensionVariable> HoleCalloutVariable in
                DimensionReference.HoleCalloutVariables)
            {
                if (!HoleCalloutVariables.ContainsKey(HoleCalloutVariable.Key))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        ///   Compares dimension values.
        /// </summary>
        /// <param name="DimensionReference">
        ///   The reference dimension.
        /// </param>
        /// <param name="IsPrimary">
        ///   True if the primary value, false if the secondary value.
        /// </param>
        /// <returns>
        ///   True if the dimension values are the same, false if not.
        /// </returns>
        private bool Compare(Dimension DimensionReference, bool IsPrimary)
        {
            // A dimension of one kind compared with one of another kind can leave one side null.
            // Both are null for two hole callouts, and for two non-chamfer dimensions on the
            // secondary side.
            DimensionValue Value;
            DimensionValue ReferenceValue;

            if (IsPrimary)
            {
                Value = PrimaryValue;
                ReferenceValue = DimensionReference.PrimaryValue;
            }
            else
            {
                Value = SecondaryValue;
                ReferenceValue = DimensionReference.SecondaryValue;
            }

            // Two null values count as equal, while exactly one null counts as a difference. This
            // is what lets a non-chamfer dimension compare cleanly on its absent secondary value.
            if (Value == ReferenceValue)
            {
                return true;
            }
            if (Value == null)
            {
                return false;
            }
            if (ReferenceValue == null)
            {
                return false;
            }
            // Each property is checked in a fixed order, and the first mismatch returns false. The
            // caller only learns that the value differs, not which property differs.
            if (Value.OverrideValue != ReferenceValue.OverrideValue)
            {
                return false;
            }
            if (Value.MinimumValue != ReferenceValue.MinimumValue)
            {
                return false;
            }
            if (Value.MaximumValue != ReferenceValue.MaximumValue)
            {
                return false;
            }
            if (Value.Type != ReferenceValue.Type)
            {
                return false;
            }
            if (Value.IsInspected != ReferenceValue.IsInspected)
            {
                return false;
            }
            if (Value.IsReference != ReferenceValue.IsReference)
            {
                return false;
            }
            if (Value.Text != ReferenceValue.Text)
            {
                return false;
            }
            if (Value.Units != ReferenceValue.Units)
            {
                return false;
            }
            if (Value.ToleranceType != ReferenceValue.ToleranceType)
            {
                return false;
            }
            if (Value.FractionDisplayType != ReferenceValue.FractionDisplayType)
            {
                return false;
            }
            if (Value.HoleFitValue != ReferenceValue.HoleFitValue)
            {
                return false;
            }
            if (Value.ShaftFitValue != ReferenceValue.ShaftFitValue)
            {
                return false;
            }
            if (Value.FitDisplayStyle != ReferenceValue.FitDisplayStyle)
            {
                return false;
            }
            if (Value.Override != ReferenceValue.Override)
            {
                return false;
            }
            if (Value.VisibleDimensionValue != ReferenceValue.VisibleDimensionValue)
            {
                return false;
            }
            if (Value.FractionDenominator != ReferenceValue.FractionDenominator)
            {
                return false;
            }
            if (Value.PrimaryPrecision != ReferenceValue.PrimaryPrecision)
            {
                return false;
            }
            if (Value.TolerancePrecision != ReferenceValue.TolerancePrecision)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        ///   Gets the variables and text from a hole callout.
        /// </summary>
        /// <param name="App">
        ///   The SolidWorks application.
        /// </param>
        /// <param name="DisplayDimensionReference">
        ///   The reference display dimension.
        /// </param>
        private void GetHoleCalloutVariables(SolidWorks.Interop.sldworks.SldWorks App,
            SolidWorks.Interop.sldworks.DisplayDimension DisplayDimensionReference)
        {
            // The precision and unit settings are read once from the active document and then
            // shared by every numeric callout variable in the loop below.
            SolidWorks.Interop.sldworks.ModelDocExtension ActiveDocumentExtension =
                App.IActiveDoc2.Extension;
            // A result of -3 from the first preference means the precision is taken from the
            // second preference instead. The resulting number is passed unchanged to each
            // DimensionValue.
            int Decimals = ActiveDocumentExtension.GetUserPreferenceInteger(29, 0);
            if (Decimals == -3)
            {
                Decimals = ActiveDocumentExtension.GetUserPreferenceInteger(28, 0);
            }
            // Both unit settings are used as indexes into DimensionValue.LengthUnits and
            // AngularUnits. A value out of range throws, which stops the constructor.
            int LengthUnit = ActiveDocumentExtension.GetUserPreferenceInteger(47, 204);
            if ((LengthUnit < 0) || (LengthUnit >= DimensionValue.LengthUnits.Length))
            {
                throw new DraftingExtensions.ApplicationDefinedException(
                    "DiffTool.Dimension.GetHoleCalloutVariables error code 0x1: Failed to get length units.");
            }
            int AngularUnit = ActiveDocumentExtension.GetUserPreferenceInteger(51, 201);
            if ((AngularUnit < 0) || (AngularUnit >= DimensionValue.AngularUnits.Length))
            {
                throw new DraftingExtensions.ApplicationDefinedException(
                    "DiffTool.Dimension.GetHoleCalloutVariables error code 0x2: Failed to get angular units.");
            }

            // Get hole callout variables.
            object[] RawCalloutVariables = (object[])DisplayDimensionReference.GetHoleCalloutVariables();
            // When no variables come back, the user is warned and the method returns early. Type,
            // Text and HoleCalloutVariables then stay null, and the dimension compares like an
            // empty one.
            if (RawCalloutVariables == null)
            {
                App.SendMsgToUser2("Failed to get callout variables.",
                    (int)SolidWorks.Interop.swconst.swMessageBoxIcon_e.swMbWarning,
                    (int)SolidWorks.Interop.swconst.swMessageBoxBtn_e.swMbOk);

                return;
            }

            // Parse hole callout dimension.
            Type = "hole callout";
            // The dictionary is keyed by the user-readable variable name. If two variables share a
            // name, Dictionary.Add throws ArgumentException and construction fails.
            HoleCalloutVariables = new System.Collections.Generic.Dictionary<string, DimensionVariable>();
            // The text holds placeholders of the form "<VariableName>", which the loop replaces
            // one by one with each variable's text. For example, "<D1> THRU", with a value text of
            // "5.00" for D1, becomes "5.00 THRU".
            string RawText = DisplayDimensionReference.GetText(5);
            foreach (object RawVariable in RawCalloutVariables)
            {
                // Items that are not callout variables are skipped after a warning. The remaining
                // variables are still processed, so the resulting text may keep some placeholders
                // unreplaced.
                if (!(RawVariable is SolidWorks.Interop.sldworks.CalloutVariable))
                {
                    App.SendMsgToUser2("Failed to get callout variable.",
                        (int)SolidWorks.Interop.swconst.swMessageBoxIcon_e.swMbWarning,
                        (int)SolidWorks.Interop.swconst.swMessageBoxBtn_e.swMbOk);

                    continue;
                }

                // Determine type of variable
                SolidWorks.Interop.sldworks.CalloutVariable CalloutVariableReference =
                    (SolidWorks.Interop.sldworks.CalloutVariable)RawVariable;
                if (CalloutVariableReference == null)
                {
                    App.SendMsgToUser2("Failed to get callout variable.",
                        (int)SolidWorks.Interop.swconst.swMessageBoxIcon_e.swMbWarning,
                        (int)SolidWorks.Interop.swconst.swMessageBoxBtn_e.swMbOk);
                    continue;
                }

                // At most one of these two references is set, depending on the variable type, and
                // the if/else below relies on that choice.
                SolidWorks.Interop.sldworks.CalloutLengthVariable LengthCalloutVariableReference = null;
                SolidWorks.Interop.sldworks.CalloutAngleVariable AngleCalloutVariableReference = null;
                double VariableValue;
                int VariableUnit;
                DimensionValue DimensionValueReference;
                // Type 1 is read as a length variable, type 2 as an angle variable and type 3 as a
                // string variable. String variables are finished inside the switch, while the
                // other two continue to the shared numeric code.
                switch (CalloutVariableReference.Type)
                {
                    case 1:
                        LengthCalloutVariableReference =
                            (SolidWorks.Interop.sldworks.CalloutLengthVariable)
                            CalloutVariableReference;
                        break;
                    case 2:
                        AngleCalloutVariableReference =
                            (SolidWorks.Interop.sldworks.CalloutAngleVariable)CalloutVariableReference;
                        break;
                    case 3:
                        SolidWorks.Interop.sldworks.CalloutStringVariable
                          StringCalloutVariableReference = (SolidWorks.Interop.sldworks.CalloutStringVariable)
                            CalloutVariableReference;
                        HoleCalloutVariables.Add(CalloutVariableReference.UserReadableVariableName,
                            new DimensionVariable(StringCalloutVariableReference.String));
                        // String variables are stored and substituted verbatim, with no unit or
                        // precision formatting.
                        RawText = RawText.Replace(
                            "<" + CalloutVariableReference.VariableName + ">",
                            StringCalloutVariableReference.String);
                        // This continue skips the numeric handling below, which would otherwise
                        // choose the angle branch for this variable.
                        continue;
                }

                // Any type that is not 1 is treated as an angle here, taking its value from the
                // angle reference and its unit index from the angle preference.
                if (CalloutVariableReference.Type == 1)
                {
                    VariableValue = LengthCalloutVariableReference.Length;
                    VariableUnit = LengthUnit;
                }
                else
                {
                    VariableValue = AngleCalloutVariableReference.Angle;
                    VariableUnit = AngularUnit;
                }

                // The length reference is passed even for angle variables, where it is null. The
                // shared precision is passed together with the unit index chosen above.
                DimensionValueReference = new DimensionValue(CalloutVariableReference, LengthCalloutVariableReference,
                    VariableValue, ActiveDocumentExtension, Decimals, VariableUnit);
                // Numeric variables are stored as DimensionValue objects, which fit the
                // dictionary's DimensionVariable value type, and their formatted Text replaces the
                // placeholder.
                HoleCalloutVariables.Add(CalloutVariableReference.UserReadableVariableName, DimensionValueReference);
                RawText = RawText.Replace("<" + CalloutVariableReference.VariableName + ">",
                    DimensionValueReference.Text);
            }

            // FormatString is applied only after every placeholder has been replaced, so
            // substituted values are formatted as well.
            Text = Application.FormatString(RawText);
        }

        /// <summary>
        ///   Compares callouts.
        /// </summary>
        /// <param name="Current">
        ///   Current values.
        /// </param>
        /// <param name="Previous">
        ///   Previous values.
        /// </param>
        /// <param name="Name">
        ///   The name of the dimension.
        /// </param>
        /// <returns>
        ///   The callout differences.
        /// </returns>
        public static DiffObject CompareCallouts(System.Collections.Generic.Dictionary<string,
            DimensionVariable> Current, System.Collections.Generic.Dictionary<string, DimensionVariable> Previous,
            string Name)
        {
            // Both dictionaries must be non-null, because both are enumerated. The result is
            // labelled "hole callout" whatever the value of Name.
            DiffObject Differences = new DiffObject("hole callout");

            foreach (System.Collections.Generic.KeyValuePair<string, DimensionVariable> CurrentCallout in
                Current)
            {
                // Keys present in both dictionaries are passed to Differences.Add only when their
                // values differ.
                if (Previous.ContainsKey(CurrentCallout.Key))
                {
                    if (CurrentCallout.Value.Equals(Previous[CurrentCallout.Key]))
                    {
                        continue;
                    }
                    // The key is passed twice, once as given and once in lower case. The current
                    // value comes first and the previous value second.
                    Differences.Add(CurrentCallout.Key, CurrentCallout.Key.ToLower(), Name,
                        CurrentCallout.Value, Previous[CurrentCallout.Key]);
                }
                else
                {
                    // A variable present only in the current dictionary is reported with null as
                    // its previous value.
                    Differences.Add(CurrentCallout.Key, CurrentCallout.Key.ToLower(), Name,
                        CurrentCallout.Value, null);
                }
            }

            // The second pass reports only variables that were removed, with null as the current
            // value. For example, Current {A, B} against Previous {B, C} reports A as added, C as
            // removed, and B only if its values differ.
            foreach (System.Collections.Generic.KeyValuePair<string, DimensionVariable> PreviousCallout in
                Previous)
            {
                if (!Current.ContainsKey(PreviousCallout.Key))
                {
                    Differences.Add(PreviousCallout.Key, PreviousCallout.Key.ToLower(), Name,
                        null, PreviousCallout.Value);
                }
            }

            return Differences;
        }

        /// <summary>
        ///   Compares a document dimension to a saved dimension.
        /// </summary>
        /// <param name="DrawingObjectReference">
        ///   Reference object to compare current(saved) values.
        /// </param>
        /// <param name="Name">
        ///   The name of the parent object being compared.
        /// </param>
        /// <param name="IsVerbose">
        ///   True for verbose option.
        /// </param>
        /// <returns>
        ///   DiffObject describing the differences between the two models.
        /// </returns>
        public override DiffObject Compare(DrawingObject DrawingObjectReference, string Name,
            bool IsVerbose)
        {
            // The argument must be a Dimension, otherwise this cast throws InvalidCastException.
            // The values on this instance are treated as current, and those on Reference as saved.
            Dimension Reference = (Dimension)DrawingObjectReference;
            DiffObject Differences = new DiffObject("dimension");

            // Check dimension and if name is empty.
            Name = Diff.SelectName(Name, "dimension");

            // Check values
            if (!Compare(Reference, true))
            {
                // The whole DimensionValue objects are recorded, not just the property that failed
                // to match in Compare(Dimension, bool).
                Differences.Add("PrimaryValue", "primary", Name, PrimaryValue,
                    Reference.PrimaryValue);
            }
            if (!Compare(Reference, false))
            {
                Differences.Add("SecondaryValue", "secondary", Name, SecondaryValue,
                    Reference.SecondaryValue);
            }

            // Check hole callout variables
            if (!Compare(Reference))
            {
                // When the callouts differ, both complete dictionaries are recorded rather than
                // per-variable entries, unlike CompareCallouts.
                Differences.Add("HoleCalloutVariables", "hole callout", Name,
                    HoleCalloutVariables, Reference.HoleCalloutVariables);
            }

            // Clear the changes when not verbose, then check the base annotation.
            if (!IsVerbose)
            {
                // Changes is reset after the value and callout checks but before the base
                // annotation, text and type checks. The order of these steps therefore decides
                // what Changes holds when the comparison is not verbose.
                Differences.Changes = string.Empty;
            }

            // The base annotation comparison receives the same name and verbosity, and its result
            // is merged into this one.
            Differences.Add(base.Compare(Reference, Name, IsVerbose));

            // Check text.
            if (Text != Reference.Text)
            {
                // Text is compared as a whole formatted string, so a change in the value, in the
                // surrounding text, or in the inspection or reference wrappers all show up here.
                Differences.Add("Text", "text", Name, Text, Reference.Text);
            }

            // Check model type.
            if (Type != Reference.Type)
            {
                // For hole callouts Type is the fixed string "hole callout", so this check catches
                // a dimension that changed between a callout and a regular dimension type.
                Differences.Add("Type", "type", Name, Type, Reference.Type);
            }

            // The DiffObject is returned even when no check found a difference.
            return Differences;
        }
    }
}
