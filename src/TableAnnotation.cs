/*
 * Captures a table annotation's type, header position, title, title visibility and every cell as
 * strings, and compares two captures. The constructor checks the table type and header style codes
 * against lookup tables, then reads the grid row by row through Application.FormatString. Compare
 * labels the pair by the type name, merges the base comparison and adds an entry for each
 * differing property. For a changed grid, it first records both header positions in shared static
 * fields and then adds the table entry.
 */
using DraftingExtensions;

using System.Collections.Generic;
using System.Windows;
using SolidWorks.Interop.sldworks;

namespace DiffTool
{
    public class TableAnnotation : Annotation
    {
        /// <summary>
        /// Indexed directly by the header style code; codes 0 to 2 are accepted.
        /// </summary>
        private static string[] _HeaderPositions =
        {
            "none",
            "top",
            "bottom"
        };

        private static string[] _Types =
        {
            "general table",
            "hole table",
            "BOM table",
            "revision table",
            "weldment cut list table",
            "title block",
            "weld table",
            "bend table",
            "punch table",
            "general tolerance table"
        };

        /// <summary>
        /// Shared by every instance. These hold the header positions of the last compared pair
        /// whose cells differed; they are written only inside Compare and are never cleared here.
        /// </summary>
        public static string CurrentHeaderPosition = null;
        public static string PreviousHeaderPosition = null;

        public string Title
        {
            get;
            set;
        }

        public string TitleVisibility
        {
            get;
            set;
        }

        public string Type
        {
            get;
            set;
        }

        public string HeaderPosition
        {
            get;
            set;
        }

        public List<string[]> Table
        {
            get;
            set;
        }

        /// <summary>
        /// Checks the row count, then the first row's width, then each cell. Checking only row 0's
        /// width relies on every row having the same length, as the constructor builds them. A 3 by
        /// 2 table against one whose cell [2][1] differs returns false at that cell.
        /// </summary>
        private bool TableEqual(List<string[]> Table)
        {
            if (this.Table.Count != Table.Count)
            {
                return false;
            }

            if (this.Table[0].Length != Table[0].Length)
            {
                return false;
            }

            for (int i = 0; i < this.Table.Count; i++)
            {
                for (int j = 0; j < this.Table[i].Length; j++)
                {
                    if (this.Table[i][j] != Table[i][j])
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        public override DiffObject Compare(DrawingObject DrawingObjectReference, string Name, bool IsVerbose)
        {
            TableAnnotation Previous = (TableAnnotation)DrawingObjectReference;

            DiffObject Result = new DiffObject("table");

            // The table's type name is the fallback label passed to Diff.SelectName.
            Name = Diff.SelectName(Name, this.Type);
            Result.Add(base.Compare(Previous, Name, IsVerbose));

            if (this.Title != Previous.Title)
            {
                Result.Add("Title", "title", Name, this.Title, Previous.Title);
            }

            if (this.TitleVisibility != Previous.TitleVisibility)
            {
                Result.Add("TitleVisibility", "title visibility", Name, this.TitleVisibility, Previous.TitleVisibility);
            }

            if (this.Type != Previous.Type)
            {
                Result.Add("Type", "type", Name, this.Type, Previous.Type);
            }

            if (this.HeaderPosition != Previous.HeaderPosition)
            {
                Result.Add("HeaderPosition", "header position", Name, this.HeaderPosition, Previous.HeaderPosition);
            }

            if (!this.TableEqual(Previous.Table))
            {
                // Written just before the table entry is added, and only when the cells differ, so
                // code reading these fields sees this pair's positions.
                TableAnnotation.CurrentHeaderPosition = this.HeaderPosition;
                TableAnnotation.PreviousHeaderPosition = Previous.HeaderPosition;
                Result.Add("Table", string.Empty, Name, this.Table, Previous.Table);
            }

            return Result;
        }

        public TableAnnotation()
        {
        }

        public TableAnnotation(SolidWorks.Interop.sldworks.Annotation AnnotationReference, string SheetName) : base(AnnotationReference, SheetName)
        {
            SolidWorks.Interop.sldworks.TableAnnotation Instance = (SolidWorks.Interop.sldworks.TableAnnotation)AnnotationReference.GetSpecificAnnotation();

            if (Instance.Type < 0 || Instance.Type >= TableAnnotation._Types.Length)
            {
                throw new ApplicationDefinedException("DiffTool.TableAnnotation.TableAnnotation error code 0x1: Failed to get type.");
            }

            this.Type = _Types[Instance.Type];

            int HeaderStyle = Instance.GetHeaderStyle();

            if (HeaderStyle < 0 || HeaderStyle >= TableAnnotation._HeaderPositions.Length)
            {
                throw new ApplicationDefinedException("DiffTool.TableAnnotation.TableAnnotation error code 0x2: Failed to get header style.");
            }

            this.HeaderPosition = _HeaderPositions[HeaderStyle];
            this.Title = Instance.Title;
            this.TitleVisibility = Instance.TitleVisible ? "visible" : "hidden";
            // Every row is a new array of ColumnCount cells, so all rows share one width.
            this.Table = new List<string[]>();

            for (int i = 0; i < Instance.RowCount; i++)
            {
                Table.Add(new string[Instance.ColumnCount]);

                for (int j = 0; j < Instance.ColumnCount; j++)
                {
                    // Each cell is passed through Application.FormatString before it is stored and
                    // compared.
                    Table[i][j] = Application.FormatString(Instance[i, j]);
                }
            }
        }
    }
}
