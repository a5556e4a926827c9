/*
 * Captures a drawing view's sheet, type, configuration, orientation, display mode, angle, scale
 * and a set of state flags as strings, then compares two captures. The constructor checks the type
 * and display mode codes against lookup tables before writing any property. It formats numbers to
 * two decimals with invariant culture and turns each flag into a pair of words. Compare records
 * one entry for each differing property, current value first, passing Name through unchanged and
 * calling no base comparison.
 */
using SolidWorks.Interop.sldworks;

using DraftingExtensions;

using System.Globalization;

namespace DiffTool
{
    public class View : DrawingObject
    {
        /// <summary>
        /// Indexed by the view's Type minus 1, so Type 1 maps to "sheet" and Types 1 to 10 are
        /// accepted.
        /// </summary>
        private static string[] _Types =
        {
            "sheet",
            "section",
            "detail",
            "projected",
            "auxiliary",
            "standard",
            "Named",
            "relative",
            "detached",
            "alternate position"
        };

        /// <summary>
        /// Indexed by GetDisplayMode2 plus 1, so a result of -1 maps to "unknown" and results from
        /// -1 to 8 are accepted.
        /// </summary>
        private static string[] _DisplayModes =
        {
            "unknown",
            "wireframe",
            "hidden lines visible",
            "hidden lines removed",
            "shaded",
            "faceted wireframe",
            "faceted hidden lines visible",
            "faceted hidden lines removed",
            "shaded edges",
            "default"
        };

        /// <summary>
        /// Supplied by the caller rather than read from the view.
        /// </summary>
        public string SheetName
        {
            get;
            set;
        }

        public string Type
        {
            get;
            set;
        }

        public string ReferencedConfiguration
        {
            get;
            set;
        }

        public string Orientation
        {
            get;
            set;
        }

        public string DisplayMode
        {
            get;
            set;
        }

        public string Scale
        {
            get;
            set;
        }

        public string IsModelBreakState
        {
            get;
            set;
        }

        public string IsBroken
        {
            get;
            set;
        }

        public string IsCropped
        {
            get;
            set;
        }

        public string IsExploded
        {
            get;
            set;
        }

        public string IsModelLoaded
        {
            get;
            set;
        }

        public string IsPerspectiveView
        {
            get;
            set;
        }

        public string IsLocked
        {
            get;
            set;
        }

        public string Visibility
        {
            get;
            set;
        }

        /// <summary>
        /// Kept to two decimals, so scales that round to the same value, such as 0.501 and 0.502,
        /// compare equal.
        /// </summary>
        public string ScaleDecimal
        {
            get;
            set;
        }

        public string Angle
        {
            get;
            set;
        }

        public override DiffObject Compare(DrawingObject DrawingObjectReference, string Name, bool IsVerbose)
        {
            // Throws InvalidCastException if the reference is not a View.
            View Previous = (View)DrawingObjectReference;

            DiffObject Result = new DiffObject("view");

            // Name is used as given; no fallback label is chosen here.
            if (this.SheetName != Previous.SheetName)
            {
                Result.Add("SheetName", "sheet Name", Name, this.SheetName, Previous.SheetName);
            }

            if (this.Type != Previous.Type)
            {
                Result.Add("Type", "type", Name, this.Type, Previous.Type);
            }

            if (this.ReferencedConfiguration != Previous.ReferencedConfiguration)
            {
                Result.Add("ReferencedConfiguration", "referenced configuration", Name, this.ReferencedConfiguration, Previous.ReferencedConfiguration);
            }

            if (this.Orientation != Previous.Orientation)
            {
                Result.Add("Orientation", "orientation", Name, this.Orientation, Previous.Orientation);
            }

            if (this.DisplayMode != Previous.DisplayMode)
            {
                Result.Add("DisplayMode", "display mode", Name, this.DisplayMode, Previous.DisplayMode);
            }

            if (this.Angle != Previous.Angle)
            {
                Result.Add("Angle", "angle", Name, this.Angle, Previous.Angle);
            }

            if (this.ScaleDecimal != Previous.ScaleDecimal)
            {
                Result.Add("ScaleDecimal", "scale decimal", Name, this.ScaleDecimal, Previous.ScaleDecimal);
            }

            if (this.IsModelBreakState != Previous.IsModelBreakState)
            {
                Result.Add("IsModelBreakState", "model break state", Name, this.IsModelBreakState, Previous.IsModelBreakState);
            }

            if (this.IsBroken != Previous.IsBroken)
            {
                Result.Add("IsBroken", "broken state", Name, this.IsBroken, Previous.IsBroken);
            }

            if (this.IsCropped != Previous.IsCropped)
            {
                Result.Add("IsCropped", "cropped state", Name, this.IsCropped, Previous.IsCropped);
            }

            if (this.IsExploded != Previous.IsExploded)
            {
                Result.Add("IsExploded", "exploded state", Name, this.IsExploded, Previous.IsExploded);
            }

            if (this.IsModelLoaded != Previous.IsModelLoaded)
            {
                Result.Add("IsModelLoaded", "model loaded state", Name, this.IsModelLoaded, Previous.IsModelLoaded);
            }

            if (this.IsPerspectiveView != Previous.IsPerspectiveView)
            {
                Result.Add("IsPerspectiveView", "perspective state", Name, this.IsPerspectiveView, Previous.IsPerspectiveView);
            }

            if (this.IsLocked != Previous.IsLocked)
            {
                Result.Add("IsLocked", "locked state", Name, this.IsLocked, Previous.IsLocked);
            }

            if (this.Visibility != Previous.Visibility)
            {
                Result.Add("Visibility", "visibility", Name, this.Visibility, Previous.Visibility);
            }

            // Compares the word for the scale source, not the numeric scale, which ScaleDecimal
            // covers.
            if (this.Scale != Previous.Scale)
            {
                Result.Add("Scale", "scale", Name, this.Scale, Previous.Scale);
            }

            return Result;
        }

        /// <summary>
        /// Leaves every property null.
        /// </summary>
        public View()
        {
        }

        public View(SolidWorks.Interop.sldworks.View ViewReference, string SheetName) : base("view")
        {
            int TypeIndex = ViewReference.Type - 1;

            if (TypeIndex < 0 || TypeIndex >= _Types.Length)
            {
                throw new ApplicationDefinedException("DiffTool.View.View error code 0x1: Failed to get type.");
            }

            int DisplayModeIndex = ViewReference.GetDisplayMode2() + 1;

            if (DisplayModeIndex < 0 || DisplayModeIndex >= _DisplayModes.Length)
            {
                throw new ApplicationDefinedException("DiffTool.View.View error code 0x2: Failed to get display mode.");
            }

            // Both lookups have already passed, so a bad code throws before any property is
            // written.
            this.SheetName = SheetName;
            this.Type = _Types[TypeIndex];
            this.ReferencedConfiguration = ViewReference.ReferencedConfiguration;
            this.Orientation = ViewReference.GetOrientationName();
            this.DisplayMode = _DisplayModes[DisplayModeIndex];
            // The suffix depends on what Application.UsesUTF16Symbols returns for "Modifying", so
            // captures taken under different settings can differ in Angle alone.
            string Degrees = Application.UsesUTF16Symbols("Modifying") ? "°" : "degrees";
            // The raw angle is divided by 0.0174531 and given two decimals, so a raw angle of
            // 0.0174531 gives "1.00" before the suffix.
            this.Angle = (ViewReference.Angle / 0.0174531).ToString("F2", CultureInfo.InvariantCulture) + Degrees;
            this.ScaleDecimal = ViewReference.ScaleDecimal.ToString("F2", CultureInfo.InvariantCulture);
            // Each flag becomes one of two words, so the diff shows readable values rather than
            // true or false.
            this.IsModelBreakState = ViewReference.IsModelBreakState() ? "broken" : "unbroken";
            this.IsBroken = ViewReference.IsBroken() ? "broken" : "unbroken";
            this.IsCropped = ViewReference.IsCropped() ? "cropped" : "not cropped";
            this.IsExploded = ViewReference.IsExploded() ? "exploded" : "not exploded";
            this.IsModelLoaded = ViewReference.IsModelLoaded() ? "loaded" : "unloaded";
            this.IsPerspectiveView = ViewReference.IsPerspectiveView() ? "perspective" : "not perspective";
            this.IsLocked = ViewReference.PositionLocked ? "locked" : "unlocked";
            this.Visibility = ViewReference.GetVisible() ? "visible" : "hidden";

            // The sheet check comes first, so a view that reports both sheet and parent scale gets
            // "sheet"; only when neither holds is it "custom".
            if (ViewReference.UseSheetScale == 1)
            {
                this.Scale = "sheet";
            }
            else if (ViewReference.UseParentScale)
            {
                this.Scale = "parent";
            }
            else
            {
                this.Scale = "custom";
            }
        }
    }
}
