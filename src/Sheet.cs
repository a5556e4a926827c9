/*
 * Captures a drawing sheet's paper size, format name, template and format visibility as strings so
 * that two captures can be compared. The capturing constructor maps the paper size code through a
 * lookup table and throws when the code falls outside it. Compare records one entry for each
 * differing property, current value first. It passes Name through unchanged and runs no base
 * comparison.
 */
using DraftingExtensions;

using SolidWorks.Interop.sldworks;

namespace DiffTool
{
    public class Sheet : DrawingObject
    {
        /// <summary>
        /// Indexed directly by the code GetSize returns, so the order of the entries must follow
        /// those codes; 13 codes, 0 to 12, are accepted.
        /// </summary>
        private static string[] _PaperSizes =
        {
            "A size",
            "A size vertical",
            "B size",
            "C size",
            "D size",
            "E size",
            "A4 size",
            "A4 size vertical",
            "A3 size",
            "A2 size",
            "A1 size",
            "A0 size",
            "custom"
        };

        public string FormatName
        {
            get;
            set;
        }

        public string Size
        {
            get;
            set;
        }

        public string Template
        {
            get;
            set;
        }

        public string SheetFormatVisibility
        {
            get;
            set;
        }

        public override DiffObject Compare(DrawingObject DrawingObjectReference, string Name, bool IsVerbose)
        {
            // Throws InvalidCastException if the reference is not a Sheet.
            Sheet Previous = (Sheet)DrawingObjectReference;

            DiffObject Result = new DiffObject("sheet");

            if (this.FormatName != Previous.FormatName)
            {
                Result.Add("FormatName", "format Name", Name, this.FormatName, Previous.FormatName);
            }

            if (this.Size != Previous.Size)
            {
                Result.Add("Size", "size", Name, this.Size, Previous.Size);
            }

            if (this.Template != Previous.Template)
            {
                Result.Add("Template", "template", Name, this.Template, Previous.Template);
            }

            if (this.SheetFormatVisibility != Previous.SheetFormatVisibility)
            {
                Result.Add("SheetFormatVisibility", "sheet format visibilty", Name, this.SheetFormatVisibility, Previous.SheetFormatVisibility);
            }

            return Result;
        }

        /// <summary>
        /// Leaves every property null, so two such sheets compare equal.
        /// </summary>
        public Sheet()
        {
        }

        public Sheet(SolidWorks.Interop.sldworks.Sheet SheetReference) : base("sheet")
        {
            double Width = 0;
            double Height = 0;
            // Width and Height are filled by reference, but only the returned code is kept.
            int PaperSize = SheetReference.GetSize(ref Width, ref Height);

            if (PaperSize < 0 || PaperSize >= _PaperSizes.Length)
            {
                throw new ApplicationDefinedException("DiffTool.Sheet.Sheet error code 0x1: Failed to get paper size.");
            }

            this.Size = _PaperSizes[PaperSize];
            this.FormatName = SheetReference.GetSheetFormatName();
            this.Template = SheetReference.GetTemplateName();
            // Stored as words so the diff shows readable values.
            this.SheetFormatVisibility = SheetReference.SheetFormatVisible ? "visible" : "hidden";
        }
    }
}
