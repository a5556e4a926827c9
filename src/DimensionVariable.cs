using DraftingExtensions;
using SolidWorks.Interop.sldworks;
using System.Linq;
using System.Text.Json.Serialization;

namespace DiffTool
{
    /// <summary>
    /// The "Class" discriminator lets a DimensionValue stored where a DimensionVariable is expected
    /// be read back as DimensionValue; a new subclass needs its own JsonDerivedType entry here.
    /// </summary>
    [JsonPolymorphic(TypeDiscriminatorPropertyName = "Class"), JsonDerivedType(typeof(DimensionValue), "DimensionValue")]
    public class DimensionVariable
    {
        /// <summary>
        /// Equals returns true if the variables have matching default values as well as the same type. Returns false if
        /// the variables have unequal types, and throws an application defined exception if the type is unknown.
        /// </summary>
        /// <param name="Variable">The dimension variable.</param>
        public bool Equals(DimensionVariable Variable)
        {
            // Comparing runtime types first means an int 2 and a double 2.0 count as different, so
            // the casts below cannot fail.
            var Type = DefaultValue.GetType();
            if (Type != Variable.DefaultValue.GetType())
            {
                return false;
            }
            if (Type == typeof(int))
            {
                if ((int)DefaultValue != (int)Variable.DefaultValue)
                {
                    return false;
                }
            }
            else if (Type == typeof(double))
            {
                // Exact comparison is used; the constructor rounds doubles to
                // DoubleConverter.Digits places, so values from the drawing compare after the same
                // rounding.
                if ((double)DefaultValue != (double)Variable.DefaultValue)
                {
                    return false;
                }
            }
            else if (Type == typeof(string))
            {
                if ((string)DefaultValue != (string)Variable.DefaultValue)
                {
                    return false;
                }
            }
            else
            {
                // Any type other than int, double or string throws instead of being compared by
                // reference.
                throw new ApplicationDefinedException("DiffTool.DimensionVariable.Equals error code 0x1: Unexpected object type.");
            }
            return true;
        }

        /// <summary>
        /// DefaultValue stores the default value. The value is either an integer, double, or string.
        /// </summary>
        public object DefaultValue { get; set; }

        /// <summary>
        /// DimensionVariable is a parameterless constructor. This constructor is needed for the json serializer. Note that the value for
        /// DefaultValue can only be an integer, double, or string, as these are the types supported in a Dimension object, for an 
        /// example of a Dimension object see the System Options -> Drawings -> Drafting Standard page. Note
        /// that object types that are derived from DimensionVariable such as "DimensionValue" need their own constructors. These constructors
        /// are needed for the json serializer and should call the base constructor of DimensionVariable.
        /// </summary>
        public DimensionVariable() { }

        /// <summary>
        /// DimensionVariable is a constructor which accepts an integer, double, or string.
        /// </summary>
        /// <param name="DefaultValue">The default value.</param>
        public DimensionVariable(object DefaultValue)
        {
            // A null DefaultValue throws here, before any type check.
            var Type = DefaultValue.GetType();
            if (Type == typeof(int) || Type == typeof(string))
            {
                this.DefaultValue = DefaultValue;
            }
            else if (Type == typeof(double))
            {
                // Doubles are rounded to the same digit count the JSON writer uses, so a value
                // written and read back still matches one built from the drawing.
                this.DefaultValue = System.Math.Round((double)DefaultValue, DoubleConverter.Digits);
            }
            else
            {
                throw new ApplicationDefinedException("DiffTool.DimensionVariable.DimensionVariable error code 0x1: Unexpected object type.");
            }
        }
    }
}
