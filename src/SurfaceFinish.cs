/*
 * Captures a surface finish symbol's type, text fields, lay direction and location as strings, and
 * compares two captures. The constructor first lets the base annotation capture run. It then reads
 * the specific symbol and maps its symbol and lay codes through lookup tables, throwing if either
 * code falls outside its table, and copies seven text slots. Compare picks a label, merges the
 * base comparison into the result, then adds one entry, current value first, for each property
 * that differs.
 */
using System.Windows;

using SolidWorks.Interop.sldworks;
using SolidWorks.Interop.swconst;
using DraftingExtensions;

namespace DiffTool
{
    public class SurfaceFinish : Annotation
    {
        /// <summary>
        /// Indexed directly by the symbol code, so the entries must stay in code order; ten codes,
        /// 0 to 9, are accepted.
        /// </summary>
        private static string[] _SymbolTypes =
        {
            "basic",
            "machining required",
            "machining prohibited",
            "JIS surface texture 1",
            "JIS surface texture 2",
            "JIS surface texture 3",
            "JIS surface texture 4",
            "JIS machining prohibited",
            "JIS basic",
            "JIS machining required"
        };

        /// <summary>
        /// Indexed directly by the lay direction code; only codes 0 to 7 are accepted.
        /// </summary>
        private static string[] _LayDirections =
        {
            "none",
            "circular",
            "cross",
            "multi-directional",
            "parallel",
            "perpendicular",
            "radial",
            "particulate"
        };

        public string Symbol
        {
            get;
            set;
        }

        public string SurfaceTexture
        {
            get;
            set;
        }

        public string MaterialRemovalAllowance
        {
            get;
            set;
        }

        public string ProductionMethod
        {
            get;
            set;
        }

        public string SamplingLength
        {
            get;
            set;
        }

        public string OtherRoughnessValue
        {
            get;
            set;
        }

        public string MaximumRoughness
        {
            get;
            set;
        }

        public string MinimumRoughness
        {
            get;
            set;
        }

        public string RoughnessSpacing
        {
            get;
            set;
        }

        public string LayDirection
        {
            get;
            set;
        }

        public string Location
        {
            get;
            set;
        }

        public override DiffObject Compare(DrawingObject DrawingObjectReference, string Name, bool IsVerbose)
        {
            // Throws InvalidCastException if the reference is not a SurfaceFinish.
            SurfaceFinish Previous = (SurfaceFinish)DrawingObjectReference;

            DiffObject Result = new DiffObject("surface finish");

            // The label is chosen once and shared by the base comparison and every entry below, so
            // all of them name the same object.
            Name = Diff.SelectName(Name, "surface finish");
            // Base entries are merged before the symbol-specific ones.
            Result.Add(base.Compare(Previous, Name, IsVerbose));

            if (this.Symbol != Previous.Symbol)
            {
                Result.Add("Symbol", "Symbol", Name, this.Symbol, Previous.Symbol);
            }

            if (this.SurfaceTexture != Previous.SurfaceTexture)
            {
                Result.Add("SurfaceTexture", "surface texture", Name, this.SurfaceTexture, Previous.SurfaceTexture);
            }

            if (this.MaterialRemovalAllowance != Previous.MaterialRemovalAllowance)
            {
                Result.Add("MaterialRemovalAllowance", "material removal allowance", Name, this.MaterialRemovalAllowance, Previous.MaterialRemovalAllowance);
            }

            if (this.ProductionMethod != Previous.ProductionMethod)
            {
                Result.Add("ProductionMethod", "production method", Name, this.ProductionMethod, Previous.ProductionMethod);
            }

            if (this.SamplingLength != Previous.SamplingLength)
            {
                Result.Add("SamplingLength", "sampling length", Name, this.SamplingLength, Previous.SamplingLength);
            }

            if (this.OtherRoughnessValue != Previous.OtherRoughnessValue)
            {
                Result.Add("OtherRoughnessValue", "other roughness value", Name, this.OtherRoughnessValue, Previous.OtherRoughnessValue);
            }

            if (this.MaximumRoughness != Previous.MaximumRoughness)
            {
                Result.Add("MaximumRoughness", "maximum roughness", Name, this.MaximumRoughness, Previous.MaximumRoughness);
            }

            if (this.MinimumRoughness != Previous.MinimumRoughness)
            {
                Result.Add("MinimumRoughness", "minimum roughness", Name, this.MinimumRoughness, Previous.MinimumRoughness);
            }

            if (this.RoughnessSpacing != Previous.RoughnessSpacing)
            {
                Result.Add("RoughnessSpacing", "roughness spacing", Name, this.RoughnessSpacing, Previous.RoughnessSpacing);
            }

            if (this.LayDirection != Previous.LayDirection)
            {
                Result.Add("LayDirection", "lay direction", Name, this.LayDirection, Previous.LayDirection);
            }

            // When both sides use JIS texture codes 3 to 6, both Location values are null and
            // compare equal.
            if (this.Location != Previous.Location)
            {
                Result.Add("Location", "location", Name, this.Location, Previous.Location);
            }

            return Result;
        }

        /// <summary>
        /// Leaves every property null.
        /// </summary>
        public SurfaceFinish()
        {
        }

        public SurfaceFinish(SolidWorks.Interop.sldworks.Annotation AnnotationReference, string SheetName) : base(AnnotationReference, SheetName)
        {
            // Throws InvalidCastException if the annotation's specific object is not an SFSymbol.
            SFSymbol Instance = (SFSymbol)AnnotationReference.GetSpecificAnnotation();

            int SymbolType = Instance.GetSymbol();

            // The range check runs before any text is read, so a bad symbol code stops
            // construction with error 0x1.
            if (SymbolType < 0 || SymbolType >= _SymbolTypes.Length)
            {
                throw new ApplicationDefinedException("DiffTool.SurfaceFinish.SurfaceFinish error code 0x1: Failed to get type.");
            }

            this.Symbol = _SymbolTypes[SymbolType];

            // The JIS surface texture codes 3 to 6 record the symbol name as the surface texture
            // and leave Location null. Every other code sets Location and leaves SurfaceTexture null.
            if (SymbolType >= 3 && SymbolType <= 6)
            {
                this.SurfaceTexture = _SymbolTypes[SymbolType];
            }
            else if (!Instance.GetSymbolAllAround())
            {
                this.Location = "local";
            }
            else
            {
                this.Location = "all around";
            }

            // Text slots 1 to 7 are copied, in order, into the seven text properties; slot 0 is
            // not read.
            this.MaterialRemovalAllowance = Instance.GetText(1);
            this.ProductionMethod = Instance.GetText(2);
            this.SamplingLength = Instance.GetText(3);
            this.OtherRoughnessValue = Instance.GetText(4);
            this.MaximumRoughness = Instance.GetText(5);
            this.MinimumRoughness = Instance.GetText(6);
            this.RoughnessSpacing = Instance.GetText(7);

            // The lay code is checked only after the text has been read, and an out-of-range code
            // throws error 0x2.
            int Direction = Instance.GetDirectionOfLay();

            if (Direction < 0 || Direction >= _LayDirections.Length)
            {
                throw new ApplicationDefinedException("DiffTool.SurfaceFinish.SurfaceFinish error code 0x2: Failed to get lay direction.");
            }

            this.LayDirection = _LayDirections[Direction];
        }
    }
}
