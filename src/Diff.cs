/*
 * Compares a current and a previous value of one member and writes sentences describing the
 * change. The five-argument constructor branches on the runtime type. A null side reads as added
 * or removed, and scalars give one from/to sentence. Dimension values and callout dictionaries
 * hand off to their own compare methods. Paragraph lists, tolerance frame lists and string tables
 * become rows of strings, which GetBestMatches pairs by fewest edited characters. CompareList or
 * CompareTable then lays the pairs out as a merged grid of Diff cells in ResultReference, and a
 * matching text method reads that grid back, classing each row with IsRowAddedOrRemoved.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using DiffPlex.Model;
using DraftingExtensions;

namespace DiffTool;

/// <summary>
/// Serves two roles. The two-argument constructor makes a plain grid cell holding one current and
/// one previous value. The five-argument constructor builds a member report and, for compound
/// types, also fills ResultReference.
/// </summary>
public class Diff
{
    /// <summary>
    /// Null means the value is absent on that side. For a DimensionVariable, the reporting
    /// constructor replaces the value with its DefaultValue.
    /// </summary>
    public object CurrentReference { get; set; }
    public object PreviousReference { get; set; }
    /// <summary>
    /// Holds a List&lt;Diff[]&gt; grid for lists and tables, or a DiffObject for dimension values
    /// and callout dictionaries. The text methods cast it to the grid, so they must run only after
    /// CompareList or CompareTable has stored it.
    /// </summary>
    public object ResultReference { get; set; }

    /// <summary>
    /// Builds a grid where every previous row and column keeps its own slot and unmatched current
    /// rows and columns fill the rest. Each cell is a Diff holding both values, one value, or none
    /// where an added row meets a removed column or a removed row an added column. The four outputs
    /// give the header row and first-column cell positions in the merged grid, for titling.
    /// </summary>
    private List<Diff[]> CompareTable(List<string[]> Current, List<string[]> Previous, out int PreviousHeaderRow, out int CurrentHeaderRow, out int PreviousHeaderColumn, out int CurrentHeaderColumn)
    {
        // Each row is flattened into one string, so whole rows are compared. The result is sorted
        // by current index, which makes MatchedRowsIndices[0] the match with the lowest current
        // row.
        List<Tuple> MatchedRowsIndices = GetBestMatches(ConvertTable(Current), ConvertTable(Previous));

        // GetBestMatches always pairs as many rows as the shorter side has, so this only fails
        // when one table has no rows.
        if (MatchedRowsIndices.Count == 0)
            throw new ApplicationDefinedException("DiffTool.Diff.CompareTable error code 0x1: Failed to match rows.");
        
        // Columns are matched only on the cells of that one row pair, and the pairing is then
        // applied to every row. Example: previous cells [a, b, c] against current [a, c] pair a
        // with a and c with c, leaving previous column 1 removed.
        List<Tuple> MatchedColumnsIndices = GetBestMatches(Current[MatchedRowsIndices[0].Current], Previous[MatchedRowsIndices[0].Previous]);
        
        if (MatchedColumnsIndices.Count == 0)
            throw new ApplicationDefinedException("DiffTool.Diff.CompareTable error code 0x2: Failed to match columns.");

        // The grid holds the rows of both sides minus one per matched pair, and likewise for
        // columns, with widths taken from each side's first row. For the example above, 3 + 2 - 2
        // = 3 columns.
        List<Diff[]> Differences = InitList(Current.Count + Previous.Count - MatchedRowsIndices.Count, Current[0].Length + Previous[0].Length - MatchedColumnsIndices.Count);

        // The first pass writes each removed row into the slot of its previous position, across
        // the added columns too, so that it takes no current row. Every other cell stays null for
        // the second pass to fill.
        for (int i = 0; i < Previous.Count; i++)
        {
            // Removed row

            int RemovedMatchedRowIndex = IsRemoved(MatchedRowsIndices, i);

            // Columns past the end of the previous row are added columns, so they get a Diff with
            // both sides null.
            for (int k = 0; k < Differences[i].Length; k++)
            {
                if (RemovedMatchedRowIndex == -1)
                    Differences[i][k] = new Diff(null, k < Previous[i].Length ? Previous[i][k] : null);
            }
        }

        // Header rows start as positions in their own tables: row 0 when the header position is
        // "top" or "none", otherwise the last row. The second pass remaps them to merged rows.
        CurrentHeaderRow = IsUpper(TableAnnotation.CurrentHeaderPosition) ? 0 : Current.Count - 1;
        PreviousHeaderRow = IsUpper(TableAnnotation.PreviousHeaderPosition) ? 0 : Previous.Count - 1;
        // Both header columns start at the first column of their own side.
        CurrentHeaderColumn = 0;
        PreviousHeaderColumn = 0;

        int j = 0;
        // The Found flags let each current header be remapped only once, to the first merged
        // position that reaches it.
        bool FoundCurrentHeaderRow = false;
        bool FoundCurrentHeaderColumn = false;

        // The second pass walks merged rows while j tracks the current row and l the current
        // column. They advance only over null cells outside the removed columns, so current cells
        // flow into the gaps the first pass left.
        for (int i = 0; i < Differences.Count; i++)
        {
            // A result of -1 means current row j has no previous match, so its cells pair with
            // nothing.
            int AddedMatchedRowIndex = IsAdded(MatchedRowsIndices, j);
            int l = 0;
            bool Incremented = false;

            if (!FoundCurrentHeaderRow)
            {
                if (j == CurrentHeaderRow)
                {
                    CurrentHeaderRow = i;
                    FoundCurrentHeaderRow = true;
                }
            }

            // A removed previous header row needs no remapping, because the first pass left it in
            // the slot equal to its previous index.
            if (AddedMatchedRowIndex >= 0)
            {
                if (MatchedRowsIndices[AddedMatchedRowIndex].Previous == PreviousHeaderRow)
                    PreviousHeaderRow = i;
            }

            for (int k = 0; k < Differences[i].Length; k++)
            {
                // Cells filled in the first pass are skipped. A removed row is already full, so
                // Incremented stays false and j does not advance past it.
                if (Differences[i][k] == null)
                {
                    Incremented = true;

                    // Removed column, keeping the slot of its previous position, with the cell of
                    // the previous row that this current row matches, if any.
                    if (k < Previous[0].Length && IsRemoved(MatchedColumnsIndices, k) == -1)
                    {
                        Differences[i][k] = new Diff(null, AddedMatchedRowIndex == -1 ? null : Previous[MatchedRowsIndices[AddedMatchedRowIndex].Previous][k]);
                        continue;
                    }

                    // Added or changed column

                    int AddedMatchedColumnIndex = IsAdded(MatchedColumnsIndices, l);

                    if (!FoundCurrentHeaderColumn)
                    {
                        // When l is 0, this is the first current column, so the current header
                        // column moves to the first merged slot that holds a current column.
                        if (l == CurrentHeaderColumn)
                        {
                            CurrentHeaderColumn = k;
                            FoundCurrentHeaderColumn = true;
                        }
                    }

                    // A matched column whose previous index equals the previous header column
                    // moves that header to merged column k.
                    if (AddedMatchedColumnIndex >= 0)
                    {
                        if (MatchedColumnsIndices[AddedMatchedColumnIndex].Previous == PreviousHeaderColumn)
                            PreviousHeaderColumn = k;
                    }

                    // When both the row and the column are matched, the match tuples give back j
                    // and l. The current cell therefore equals Current[j][l], and only the
                    // previous cell needs the lookup.
                    if (AddedMatchedRowIndex == -1 || AddedMatchedColumnIndex == -1)
                        // Added row or column
                        Differences[i][k] = new Diff(Current[j][l], null);
                    else
                        // Changed column
                        Differences[i][k] = new Diff(Current[MatchedRowsIndices[AddedMatchedRowIndex].Current][MatchedColumnsIndices[AddedMatchedColumnIndex].Current],
                                                    Previous[MatchedRowsIndices[AddedMatchedRowIndex].Previous][MatchedColumnsIndices[AddedMatchedColumnIndex].Previous]);
                    l++;
                }
            }

            // j advances once for each merged row that took any new cell, so current rows are used
            // strictly in order.
            if (Incremented)
                j++;
        }

        return Differences;
    }

    /// <summary>
    /// Matches list rows by similarity only, and column counts are assumed equal on both sides.
    /// Both inputs come from one Convert overload, so row widths agree, and the width is read from
    /// whichever side has a row.
    /// </summary>
    private List<Diff[]> CompareList(List<string[]> Current, List<string[]> Previous)
    {
        // Rows are paired up to the length of the shorter list. Two lists of equal length
        // therefore produce only paired rows, never added or removed ones.
        List<Tuple> MatchedRowsIndices = GetBestMatches(ConvertTable(Current), ConvertTable(Previous));

        if (MatchedRowsIndices.Count > Current.Count && MatchedRowsIndices.Count > Previous.Count)
            throw new ApplicationDefinedException("DiffTool.Diff.CompareList error code 0x1: Invalid number of matched rows.");

        // At least one side must have a row, since the grid width is read from a first row.
        List<Diff[]> Differences = InitList(Current.Count + Previous.Count - MatchedRowsIndices.Count, (Current.Count > 0 ? Current : Previous)[0].Length);

        // First pass: each unmatched previous row keeps the slot at its own index, while slots of
        // matched rows stay null.
        for (int i = 0; i < Previous.Count; i++)
        {
            // Removed row

            if (IsRemoved(MatchedRowsIndices, i) == -1)
            {
                for (int k = 0; k < Previous[i].Length; k++)
                    Differences[i][k] = new Diff(null, Previous[i][k]);
            }
        }

        int j = 0;

        for (int i = 0; i < Differences.Count; i++)
        {
            // A null first cell marks a slot that the first pass left open, and it takes the next
            // current row. Example: previous rows A, B, C against current rows A, C make 3 slots.
            // Slot 1 holds removed B, slot 0 takes A paired with A, and slot 2 takes C paired with
            // C.
            if (Differences[i][0] == null)
            {
                int AddedRowIndex = IsAdded(MatchedRowsIndices, j);

                if (AddedRowIndex == -1)
                {
                    for (int k = 0; k < Differences[i].Length; k++)
                        Differences[i][k] = new Diff(Current[j][k], null);
                }
                else
                {
                    for (int k = 0; k < Differences[i].Length; k++)
                        Differences[i][k] = new Diff(Current[MatchedRowsIndices[AddedRowIndex].Current][k],
                                                    Previous[MatchedRowsIndices[AddedRowIndex].Previous][k]);
                }

                j++;
            }
        }

        return Differences;
    }

    /// <summary>
    /// Every cell starts null, and both compare passes use null to mark a slot that is still
    /// unfilled.
    /// </summary>
    private List<Diff[]> InitList(int Rows, int Columns)
    {
        List<Diff[]> Table = new List<Diff[]>();

        for (int i = 0; i < Rows; i++)
            Table.Add(new Diff[Columns]);

        return Table;
    }

    /// <summary>
    /// Cells are, in order, first-line indent, symbol, indent and text. GetNoteDiffText reads
    /// column 1 as the symbol and column 3 as the text, so this order must stay the same. Indents
    /// are multiplied by 1000 and printed with the invariant culture; an indent of 0.25 becomes
    /// "250".
    /// </summary>
    private static List<string[]> Convert(List<Paragraph> Paragraphs)
    {
        List<string[]> Table = new List<string[]>();

        for (int i = 0; i < Paragraphs.Count; i++)
        {
            Table.Add(new string[Paragraph.Members.Length]);
            Table[i][0] = (1000d * Paragraphs[i].FirstLineIndent).ToString("G", CultureInfo.InvariantCulture);
            Table[i][1] = Paragraphs[i].Symbol;
            Table[i][2] = (1000d * Paragraphs[i].Indent).ToString("G", CultureInfo.InvariantCulture);
            Table[i][3] = Paragraphs[i].Text;
        }

        return Table;
    }

    /// <summary>
    /// Writes fourteen cells per frame. GetRowAsText leaves out the final cell, the composite flag,
    /// so that flag must stay last.
    /// </summary>
    private static List<string[]> Convert(List<GTOLFrame> Frames)
    {
        List<string[]> Table = new List<string[]>();

        for (int i = 0; i < Frames.Count; i++)
        {
            Table.Add(new string[GTOLFrame.Members.Length]);
            Table[i][0] = Frames[i].GeometricToleranceSymbol;
            Table[i][1] = Frames[i].Tolerance1DiameterSymbol;
            Table[i][2] = Frames[i].Tolerance1;
            Table[i][3] = Frames[i].Tolerance1MaterialCondition;
            Table[i][4] = Frames[i].Tolerance2DiameterSymbol;
            Table[i][5] = Frames[i].Tolerance2;
            Table[i][6] = Frames[i].Tolerance2MaterialCondition;
            Table[i][7] = Frames[i].Datum1;
            Table[i][8] = Frames[i].Datum1MaterialCondition;
            Table[i][9] = Frames[i].Datum2;
            Table[i][10] = Frames[i].Datum2MaterialCondition;
            Table[i][11] = Frames[i].Datum3;
            Table[i][12] = Frames[i].Datum3MaterialCondition;
            Table[i][13] = Frames[i].IsCompositeFrame;
        }

        return Table;
    }

    /// <summary>
    /// Joins each row's cells into one string and ends every cell with "\0", so cell boundaries
    /// stay distinct in the character compare. Example: ["a", "bc"] becomes "a\0bc\0", and a null
    /// cell adds only the separator.
    /// </summary>
    private static string[] ConvertTable(List<string[]> Table)
    {
        string[] Copy = new string[Table.Count];

        for (int i = 0; i < Table.Count; i++)
        {
            Copy[i] = string.Empty;

            for (int k = 0; k < Table[i].Length; k++)
                Copy[i] += Table[i][k] + "\0";
        }

        return Copy;
    }

    /// <summary>
    /// Modification 1 reads current values, and any other value reads previous ones. A frame's
    /// last column, its composite flag, is left out. For frames, empty cells are skipped, and if
    /// every cell is skipped, the text is "[]".
    /// </summary>
    private static string GetRowAsText(List<Diff[]> Table, int RowIndex, int Modification, bool IsGTOL)
    {
        string Text = "[";

        for (int i = 0; i < Table[0].Length - (IsGTOL ? 1 : 0); i++)
        {
            string Cell = Modification == 1 ? (string)Table[RowIndex][i].CurrentReference : (string)Table[RowIndex][i].PreviousReference;

            if (IsGTOL)
            {
                if (!string.IsNullOrEmpty(Cell))
                    Text += Cell + ", ";
            }
            else
                Text += Cell + ", ";
        }

        // Cuts the trailing ", " without ever cutting the opening bracket. Example: "[a, b, "
        // becomes "[a, b]", and a lone "[" becomes "[]".
        Text = Text.Remove(Math.Max(1, Text.Length - 2)) + "]";

        return Text;
    }

    /// <summary>
    /// Reads the grid that CompareList stored. Whole-paragraph messages drop the last 11 characters
    /// of Identifier, while member messages drop only the last one.
    /// </summary>
    private string GetNoteDiffText(string Identifier)
    {
        List<Diff[]> Differences = (List<Diff[]>)ResultReference;
        string Text = string.Empty;

        for (int i = 0; i < Differences.Count; i++)
        {
            // Added row
            // Removed row
            // Changed row

            int AddedOrRemovedRowIndex = IsRowAddedOrRemoved(Differences, i);

            if (AddedOrRemovedRowIndex == -1)
            {
                // Removed row

                string Symbol = (string)Differences[i][1].PreviousReference;

                // A removed paragraph whose symbol now appears as the current symbol of another
                // row is reported as "former".
                if (IsNotIndexed(Symbol))
                    Text += $" Removed \"{(string)Differences[i][3].PreviousReference}\" from {Identifier.Remove(Identifier.Length - 11)}.";
                else if (IsNoteReplaced(Differences, i))
                    Text += $" Removed former paragraph {Symbol} from {Identifier.Remove(Identifier.Length - 11)}.";
                else
                    Text += $" Removed paragraph {Symbol} from {Identifier.Remove(Identifier.Length - 11)}.";
            }
            else if (AddedOrRemovedRowIndex == 1)
            {
                // Added row

                string Symbol = (string)Differences[i][1].CurrentReference;

                if (IsNotIndexed(Symbol))
                    Text += $" Added \"{(string)Differences[i][3].CurrentReference}\" to {Identifier.Remove(Identifier.Length - 11)}.";
                else
                    Text += $" Added paragraph {Symbol} to {Identifier.Remove(Identifier.Length - 11)}.";
            }
            else
            {
                // Changed row

                string Symbol = (string)Differences[i][1].CurrentReference;

                // A matched row with identical cells adds no text, since only differing members
                // are reported; the symbol shown is the current one.
                for (int k = 0; k < Paragraph.Members.Length; k++)
                {
                    string CurrentString = (string)Differences[i][k].CurrentReference;
                    string PreviousString = (string)Differences[i][k].PreviousReference;

                    if (CurrentString != PreviousString)
                    {
                        string SymbolText = IsNotIndexed(Symbol) ? string.Empty : " " + Symbol;

                        if (CurrentString == null)
                            Text += $" Removed {Paragraph.Members[k]} from {Identifier.Remove(Identifier.Length - 1)}{SymbolText}.";
                        else if (PreviousString == null)
                            Text += $" Added {Paragraph.Members[k]} to {Identifier.Remove(Identifier.Length - 1)}{SymbolText}.";
                        else
                            Text += $" Changed {Identifier.Remove(Identifier.Length - 1)}{SymbolText} {Paragraph.Members[k]} from \"{PreviousString}\" to \"{CurrentString}\".";
                    }
                }
            }
        }

        // Every message is built with a leading space, so trimming the front leaves the messages
        // separated by single spaces.
        return Text.TrimStart();
    }

    /// <summary>
    /// Added and changed rows share a running frame number, but removed rows do not advance it, so
    /// the numbers follow current frame order. Both increment before their messages, which makes
    /// the numbers 1-based.
    /// </summary>
    private string GetGTOLDiffText(string Identifier)
    {
        List<Diff[]> Differences = (List<Diff[]>)ResultReference;
        string Text = string.Empty;
        int ReferenceNumber = 0;

        for (int i = 0; i < Differences.Count; i++)
        {
            // Added row
            // Removed row
            // Changed row

            int Modification = IsRowAddedOrRemoved(Differences, i);

            if (Modification == -1)
            {
                // Removed row

                Text += $" Removed {GetRowAsText(Differences, i, Modification, true)} frame from {Identifier.Remove(Identifier.Length - 7)}.";
            }
            else if (Modification == 1)
            {
                // Added row

                ReferenceNumber++;
                Text += $" Added frame {ReferenceNumber} to {Identifier.Remove(Identifier.Length - 7)}.";
            }
            else
            {
                // Changed row

                ReferenceNumber++;

                // Every member column, the composite flag included, is compared here, although the
                // removed-frame text leaves that flag out.
                for (int k = 0; k < GTOLFrame.Members.Length; k++)
                {
                    string CurrentString = (string)Differences[i][k].CurrentReference;
                    string PreviousString = (string)Differences[i][k].PreviousReference;

                    if (CurrentString != PreviousString)
                    {
                        if (CurrentString == null)
                            Text += $" Removed {GTOLFrame.Members[k]} from {Identifier.Remove(Identifier.Length - 1)} {ReferenceNumber}.";
                        else if (PreviousString == null)
                            Text += $" Added {GTOLFrame.Members[k]} to {Identifier.Remove(Identifier.Length - 1)} {ReferenceNumber}.";
                        else
                            Text += $" Changed {Identifier.Remove(Identifier.Length - 1)} {ReferenceNumber} {GTOLFrame.Members[k]} from {PreviousString} to {CurrentString}.";
                    }
                }
            }
        }

        return Text.TrimStart();
    }

    /// <summary>
    /// The four indices are merged-grid positions from CompareTable. Column titles come from the
    /// header-column cell of each side's header row, and each other row is named by its own cell in
    /// that column. Example: header [Part, Qty] with row Bolt changing Qty from 4 to 6 gives
    /// Changed X Part Bolt Qty from "4" to "6", where X is Identifier without its last character.
    /// </summary>
    private string GetTableDiffText(string Identifier, int PreviousRowIndex, int CurrentRowIndex, int PreviousColumnIndex, int CurrentColumnIndex)
    {
        List<Diff[]> Differences = (List<Diff[]>)ResultReference;
        string CurrentColumnTitle = (string)Differences[CurrentRowIndex][CurrentColumnIndex].CurrentReference;
        string PreviousColumnTitle = (string)Differences[PreviousRowIndex][PreviousColumnIndex].PreviousReference;
        string Text = string.Empty;

        for (int i = 0; i < Differences.Count; i++)
        {
            // Added row
            // Removed row
            // Changed column

            int Modification = IsRowAddedOrRemoved(Differences, i);

            // A removed row whose header-column value appears as a current value in another row is
            // reported as "former", via IsRowReplaced.
            if (Modification == -1)
            {
                // Removed row

                if (i == PreviousRowIndex)
                    Text += $" Removed {GetRowAsText(Differences, i, Modification, false)} header row from {Identifier.Remove(Identifier.Length - 1)}.";
                else if (IsRowReplaced(Differences, i, PreviousColumnIndex, CurrentColumnIndex))
                    Text += $" Removed former {PreviousColumnTitle} {(string)Differences[i][PreviousColumnIndex].PreviousReference} from {Identifier.Remove(Identifier.Length - 1)}.";
                else
                    Text += $" Removed {PreviousColumnTitle} {(string)Differences[i][PreviousColumnIndex].PreviousReference} from {Identifier.Remove(Identifier.Length - 1)}.";
            }
            else if (Modification == 1)
            {
                // Added row

                if (i == CurrentRowIndex)
                    Text += $" Added {GetRowAsText(Differences, i, Modification, false)} header row to {Identifier.Remove(Identifier.Length - 1)}.";
                else
                    Text += $" Added {CurrentColumnTitle} {(string)Differences[i][CurrentColumnIndex].CurrentReference} to {Identifier.Remove(Identifier.Length - 1)}.";
            }
            else
            {
                // Changed column

                for (int k = 0; k < Differences[i].Length; k++)
                {
                    // On the header row, the cell text is reported as is. Other rows name the
                    // column by the header row's cell in column k, read from whichever side still
                    // has the value.
                    string CurrentString = (string)Differences[i][k].CurrentReference;
                    string PreviousString = (string)Differences[i][k].PreviousReference;

                    if (CurrentString != PreviousString)
                    {
                        if (CurrentString == null)
                        {
                            if (i == CurrentRowIndex)
                                Text += $" Removed \"{PreviousString}\" header from {Identifier.Remove(Identifier.Length - 1)}.";
                            else
                                Text += $" Removed {PreviousColumnTitle} {(string)Differences[i][PreviousColumnIndex].PreviousReference} {(string)Differences[CurrentRowIndex][k].PreviousReference} from {Identifier.Remove(Identifier.Length - 1)}.";
                        }
                        else if (PreviousString == null)
                        {
                            if (i == CurrentRowIndex)
                                Text += $" Added \"{CurrentString}\" header to {Identifier.Remove(Identifier.Length - 1)}.";
                            else
                                Text += $" Added {CurrentColumnTitle} {(string)Differences[i][CurrentColumnIndex].CurrentReference} {(string)Differences[CurrentRowIndex][k].CurrentReference} to {Identifier.Remove(Identifier.Length - 1)}.";
                        }
                        else
                        {
                            if (i == CurrentRowIndex)
                                Text += $" Changed {Identifier.Remove(Identifier.Length - 1)} header from \"{PreviousString}\" to \"{CurrentString}\".";
                            else
                                Text += $" Changed {Identifier.Remove(Identifier.Length - 1)} {CurrentColumnTitle} {(string)Differences[i][CurrentColumnIndex].CurrentReference} {(string)Differences[CurrentRowIndex][k].CurrentReference} from \"{PreviousString}\" to \"{CurrentString}\".";
                        }
                    }
                }
            }
        }

        return Text.TrimStart();
    }

    /// <summary>
    /// The value type is read from the current side only, and the previous value is cast to that
    /// type. A change to SheetName is worded "Moved". Any type other than string, double or int
    /// throws.
    /// </summary>
    private string GetPrimitiveDiffText(string Member, string Identifier)
    {
        string Text = Member == "SheetName" ? "Moved" : "Changed";

        if (CurrentReference.GetType() == typeof(string))
            Text += $" {Identifier} from \"{(string)PreviousReference}\" to \"{(string)CurrentReference}\".";
        else if (CurrentReference.GetType() == typeof(double))
            Text += $" {Identifier} from {(double)PreviousReference} to {(double)CurrentReference}.";
        else if (CurrentReference.GetType() == typeof(int))
            Text += $" {Identifier} from {(int)PreviousReference} to {(int)CurrentReference}.";
        else
            throw new ApplicationDefinedException("DiffTool.Diff.GetPrimitiveDiffText error code 0x1: Unexpected object type.");

        return Text;
    }

    /// <summary>
    /// Quotes the comma-joined items: ["a", "b"] gives "a, b" in quotes, and an empty array gives
    /// an empty pair of quotes.
    /// </summary>
    private static string GetAsText(string[] Items)
    {
        string Text = string.Empty;

        if (Items.Length == 0)
            return "\"\"";
        
        for (int i = 0; i < Items.Length; i++)
            Text += Items[i] + ", ";
        
        return "\"" + Text.Remove(Text.Length - 2) + "\"";
    }

    /// <summary>
    /// Pairs each current string with at most one previous string, scoring each pair as inserted
    /// plus deleted characters from DiffPlex's character diff. Returns min(Current.Length,
    /// Previous.Length) tuples, sorted by current index.
    /// </summary>
    private List<Tuple> GetBestMatches(string[] Current, string[] Previous)
    {
        List<Tuple>[] Comparisons = new List<Tuple>[Current.Length];

        for (int i = 0; i < Comparisons.Length; i++)
        {
            Comparisons[i] = new List<Tuple>();

            for (int k = 0; k < Previous.Length; k++)
            {
                int Modifications = 0;
                DiffResult DiffResult = new DiffPlex.Differ().CreateCharacterDiffs(Previous[k], Current[i], false);

                for (int l = 0; l < DiffResult.DiffBlocks.Count; l++)
                    Modifications += DiffResult.DiffBlocks[l].InsertCountB + DiffResult.DiffBlocks[l].DeleteCountA;

                int Position = 0;

                // Insertion sort: the list holds k entries at this point, and the new entry goes
                // before the first entry with a strictly larger count, so ties stay in previous
                // order.
                for (; Position < k; Position++)
                {
                    if (Modifications < Comparisons[i][Position].Modifications)
                        break;
                }

                Comparisons[i].Insert(Position, new Tuple(i, k, Modifications));
            }
        }

        // Find the best possible solution

        List<Tuple> Results = new List<Tuple>();
        // Example: current ["ab", "xy"] against previous ["xy"] gives row 0 a cost of 4 and row 1
        // a cost of 0. One match is made: row 0 fails TryMatch because row 1 is cheaper for the
        // same previous row, so row 1 takes it.
        int Matches = Current.Length > Previous.Length ? Previous.Length : Current.Length;
        int Count = 0;

        // Each sweep makes at least one match, because the row holding the smallest remaining
        // count always passes TryMatch. A matched row is nulled, and its previous index is removed
        // from every other list.
        while (Count < Matches)
        {
            for (int i = 0; i < Comparisons.Length; i++)
            {
                if (Comparisons[i] != null)
                {
                    if (TryMatch(Comparisons, i))
                    {
                        int Position = 0;

                        // Keeping Results sorted by current index is what lets CompareTable use
                        // the first entry for column matching.
                        for (; Position < Results.Count; Position++)
                        {
                            if (i < Results[Position].Current)
                                break;
                        }

                        Results.Insert(Position, Comparisons[i][0]);
                        RemoveReferences(Comparisons, Comparisons[i][0].Previous);
                        Comparisons[i] = null;
                        Count++;
                    }
                }
            }
        }

        return Results;
    }

    /// <summary>
    /// Each list holds one entry per previous index, so at most one entry is removed per list. A
    /// list left empty becomes null, so later sweeps skip it.
    /// </summary>
    private static void RemoveReferences(List<Tuple>[] Comparisons, int Previous)
    {
        for (int i = 0; i < Comparisons.Length; i++)
        {
            if (Comparisons[i] != null)
            {
                for (int k = 0; k < Comparisons[i].Count; k++)
                {
                    if (Comparisons[i][k].Previous == Previous)
                    {
                        Comparisons[i].RemoveAt(k);

                        if (Comparisons[i].Count == 0)
                            Comparisons[i] = null;
                        
                        break;
                    }
                }
            }
        }
    }

    private static bool IsUpper(string HeaderPosition) => HeaderPosition == "top" || HeaderPosition == "none";

    /// <summary>
    /// A row's cheapest candidate is accepted unless another unmatched row reaches the same
    /// previous row with strictly fewer edits. On a tie, the first row in sweep order wins.
    /// </summary>
    private static bool TryMatch(List<Tuple>[] Comparisons, int Current)
    {
        for (int i = 0; i < Comparisons.Length; i++)
        {
            if (i != Current && Comparisons[i] != null)
            {
                for (int k = 0; k < Comparisons[i].Count; k++)
                {
                    if (Comparisons[i][k].Previous == Comparisons[Current][0].Previous)
                    {
                        if (Comparisons[i][k].Modifications < Comparisons[Current][0].Modifications)
                            return false;
                    }
                }
            }
        }

        return true;
    }

    /// <summary>
    /// True when the removed row's previous value in the header column equals the current value in
    /// that column of any other row.
    /// </summary>
    private static bool IsRowReplaced(List<Diff[]> Table, int RowIndex, int PreviousColumnIndex, int CurrentColumnIndex)
    {
        string PreviousCell = (string)Table[RowIndex][PreviousColumnIndex].PreviousReference;

        for (int i = 0; i < Table.Count; i++)
        {
            if (i != RowIndex && PreviousCell == (string)Table[i][CurrentColumnIndex].CurrentReference)
                return true;
        }

        return false;
    }

    /// <summary>
    /// Same test as IsRowReplaced, applied to the symbol in column 1.
    /// </summary>
    private static bool IsNoteReplaced(List<Diff[]> Table, int RowIndex)
    {
        string Symbol = (string)Table[RowIndex][1].PreviousReference;

        for (int i = 0; i < Table.Count; i++)
        {
            if (i != RowIndex && Symbol == (string)Table[i][1].CurrentReference)
                return true;
        }

        return false;
    }

    /// <summary>
    /// Empty and bullet symbols mark unnumbered paragraphs, so messages quote their text instead of
    /// a symbol.
    /// </summary>
    private static bool IsNotIndexed(string Symbol) => Symbol == string.Empty || Symbol == "•";

    /// <summary>
    /// Returns -1 when no cell has a current value, which includes a row with no values at all, and
    /// 1 when current values exist but no previous ones. Returns 0 when both sides have values.
    /// Every cell must hold a string or null.
    /// </summary>
    private static int IsRowAddedOrRemoved(List<Diff[]> Table, int Index)
    {
        int Result = -1;

        for (int i = 0; i < Table[Index].Length; i++)
        {
            if ((string)Table[Index][i].CurrentReference != null)
            {
                Result = 0;
                break;
            }
        }

        if (Result == -1)
            return Result;

        for (int i = 0; i < Table[Index].Length; i++)
        {
            if ((string)Table[Index][i].PreviousReference != null)
                return Result;
        }

        return 1;
    }

    /// <summary>
    /// Returns the position of the pair whose current index equals Index, or -1 when that current
    /// row is unmatched.
    /// </summary>
    private static int IsAdded(List<Tuple> List, int Index)
    {
        for (int i = 0; i < List.Count; i++)
        {
            if (List[i].Current == Index)
                return i;
        }

        return -1;
    }

    /// <summary>
    /// Returns the position of the pair whose previous index equals Index, or -1 when that previous
    /// row is unmatched.
    /// </summary>
    private static int IsRemoved(List<Tuple> List, int Index)
    {
        for (int i = 0; i < List.Count; i++)
        {
            if (List[i].Previous == Index)
                return i;
        }
        
        return -1;
    }

    public Diff(object Current, object Previous)
    {
        CurrentReference = Current;
        PreviousReference = Previous;
    }

    /// <summary>
    /// The checks run in order, so a null current side wins: when both sides are null, the text
    /// reads "Removed".
    /// </summary>
    public Diff(string Member, string Identifier, object Current, object Previous, out string Changes)
    {
        CurrentReference = Current;
        PreviousReference = Previous;

        // Removed object
        if (CurrentReference == null)
        {
            Changes = "Removed " + Identifier + ".";

            // An added or removed DimensionVariable is stored as its DefaultValue, so later
            // readers see a plain value.
            if (PreviousReference != null && PreviousReference.GetType() == typeof(DimensionVariable))
                PreviousReference = ((DimensionVariable)PreviousReference).DefaultValue;
            
            return;
        }
        
        // Added object
        if (PreviousReference == null)
        {
            Changes = "Added " + Identifier + ".";

            if (CurrentReference.GetType() == typeof(DimensionVariable))
                CurrentReference = ((DimensionVariable)CurrentReference).DefaultValue;

            return;
        }

        Type CurrentType = CurrentReference.GetType();
        Type PreviousType = PreviousReference.GetType();

        // Types are compared only when both sides exist.
        if (CurrentType != PreviousType)
            throw new ApplicationDefinedException($"DiffTool.Diff error code 0x1: Identifier \"{Identifier}\" current and previous objects aren't of the same type.\r\n\r\n" +
                                    $"Current: {CurrentType}\r\n" +
                                    $"Previous: {PreviousType}");

        // Changed object

        // Primitive objects, structs
        if (CurrentType == typeof(int) || CurrentType == typeof(double) || CurrentType == typeof(string))
        {
            Changes = GetPrimitiveDiffText(Member, Identifier);
            return;
        }

        // This branch and the callout dictionary branch store a DiffObject in ResultReference and
        // reuse its Changes text.
        if (CurrentType == typeof(DimensionValue))
        {
            ResultReference = ((DimensionValue)CurrentReference).Compare((DimensionValue)PreviousReference, Identifier);
            Changes = ((DiffObject)ResultReference).Changes;
            return;
        }

        // Arrays
        if (CurrentType == typeof(List<GTOLFrame>))
        {
            // Both lists go through the same Convert overload, which gives the equal row widths
            // CompareList needs.
            List<string[]> GTOLFrames = Convert((List<GTOLFrame>)CurrentReference);
            List<string[]> GTOLFramesReference = Convert((List<GTOLFrame>)PreviousReference);
            ResultReference = CompareList(GTOLFrames, GTOLFramesReference);
            Changes = GetGTOLDiffText(Identifier);
            return;
        }

        if (CurrentType == typeof(List<Paragraph>))
        {
            List<string[]> Notes = Convert((List<Paragraph>)CurrentReference);
            List<string[]> NotesReference = Convert((List<Paragraph>)PreviousReference);
            ResultReference = CompareList(Notes, NotesReference);
            Changes = GetNoteDiffText(Identifier);
            return;
        }

        if (CurrentType == typeof(DimensionVariable))
        {
            CurrentReference = ((DimensionVariable)CurrentReference).DefaultValue;
            PreviousReference = ((DimensionVariable)PreviousReference).DefaultValue;
            Changes = GetPrimitiveDiffText(Member, Identifier);
            return;
        }

        if (CurrentType == typeof(Dictionary<string, DimensionVariable>))
        {
            ResultReference = Dimension.CompareCallouts((Dictionary<string, DimensionVariable>)CurrentReference, (Dictionary<string, DimensionVariable>)PreviousReference, Identifier);
            Changes = ((DiffObject)ResultReference).Changes;
            return;
        }

        if (CurrentType == typeof(List<string[]>))
        {
            // The header indices that come out of CompareTable are merged-grid positions, used for
            // column titles and row names.
            ResultReference = CompareTable((List<string[]>)CurrentReference, (List<string[]>)PreviousReference, out int PreviousHeaderRow, out int CurrentHeaderRow, out int PreviousHeaderColumn, out int CurrentHeaderColumn);
            Changes = GetTableDiffText(Identifier, PreviousHeaderRow, CurrentHeaderRow, PreviousHeaderColumn, CurrentHeaderColumn);
            return;
        }

        if (CurrentType == typeof(string[]))
        {
            // String arrays are not compared element by element; the whole old and new contents
            // are quoted.
            Changes = $" Changed {Identifier} from {GetAsText((string[])Previous)} to {GetAsText((string[])Current)}.";
            return;
        }

        throw new ApplicationDefinedException($"DiffTool.Diff error code 0x2: Unexpected object type \"{CurrentType}\".");
    }

    /// <summary>
    /// Falls back to ObjectType when the name is missing, or when it starts with "DimID" or
    /// "DetailItem" and is longer than that prefix; for example, "DimID7" gives ObjectType.
    /// </summary>
    public static string SelectName(string Name, string ObjectType)
    {
        if (string.IsNullOrEmpty(Name))
            return ObjectType;

        if (Name.Length > 5 && Name[..5] == "DimID")
            return ObjectType;

        if (Name.Length > 10 && Name[..10] == "DetailItem")
            return ObjectType;

        return Name;
    }
}
