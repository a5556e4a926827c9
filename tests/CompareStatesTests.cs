/*
 * Checks the change log built by comparing a drawing's saved state with its current one. Some
 * tests read a Drawing's state through SaveState, edit the host objects beneath it, read it again
 * through GetState and compare the two. Others build single DrawingObject values by hand and call
 * Compare on the current value, with the saved one as argument. The Changelog helper joins results
 * as CompareStates does. It relies on the static Application.SummaryInstances, which gathers
 * additions and removals, so that dictionary must be emptied before each comparison.
 */
using DiffTool;
using Xunit;
using Host = SolidWorks.Interop.sldworks;

namespace DiffToolTests
{
    public class CompareStatesTests
    {
        /// <summary>
        /// CompareStates' comparison of the saved state, read back from its file, with the current one
        /// from GetState, joined as CompareStates joins them: CompareStates itself names WPF's
        /// clipboard, which does not run here.
        /// </summary>
        private static string Changelog(Dictionary<string, DrawingObject> Saved, Dictionary<string, DrawingObject> Current, bool IsVerbose)
        {
            // SummaryInstances is static and shared, so it is emptied first; otherwise entries
            // from an earlier comparison would be counted again. The helper leaves it filled, and
            // AddedObjectsOfOneNameAndPlaceAreCountedInOneSummary reads it afterwards.
            DiffTool.Application.SummaryInstances = [];
            string Changelog = string.Empty;
            foreach (KeyValuePair<string, DrawingObject> Object in Current)
            {
                // A key found only in the current state is an addition. Nothing is appended for it
                // here: the log takes only Compare's text and the summaries, so an addition
                // reaches the log through SummaryInstances.
                if (!Saved.ContainsKey(Object.Key))
                {
                    DiffObject.GetNewObjectChanges(Object.Value, Object.Key, "Added");
                }
                else if (Object.Value.Compare(Saved[Object.Key], Object.Key, IsVerbose) is { Changes: not "" } Changes)
                {
                    // Only objects whose comparison produced text contribute, each after a space,
                    // so an unchanged drawing yields an empty string.
                    Changelog += " " + Changes.Changes;
                }
            }
            // Keys found only in the saved state are removals; they are sought after the whole
            // current state has been walked.
            foreach (KeyValuePair<string, DrawingObject> Object in Saved.Where(Object => !Current.ContainsKey(Object.Key)))
            {
                DiffObject.GetNewObjectChanges(Object.Value, Object.Key, "Removed");
            }
            foreach (SummaryInstance Summary in DiffTool.Application.SummaryInstances.Values)
            {
                // The suffix follows the replacement's ending: "box" would take "es", while
                // "dimension" takes "s". With one occurrence no suffix is added, so a single note
                // keeps its name, as in "Added Note9 to Drawing View1 on Sheet1."
                string Plural = new[] { "s", "x", "ch", "sh" }.Any(Summary.Replacement.EndsWith) ? "es" : "s";
                Changelog += " " + Summary.FormatString.Replace("%s", Summary.Replacement + (Summary.Occurrences == 1 ? "" : Plural));
            }
            // Every piece was added with a leading space, so only the start needs trimming.
            return Changelog.TrimStart();
        }

        [Fact]
        public void CompareReportsTheChangesBetweenTwoSavedStates()
        {
            // The saved state is read before any edit; the edits below change the host objects
            // that GetState reads next.
            Drawing Drawing = new("Bracket.SLDDRW");
            Dictionary<string, DrawingObject> Saved = Drawing.SaveState();
            Drawing.NoteParagraphs.Items[4].Text = "DEBURR ALL EDGES";
            // One changed dimension value shows up as its primary text, default value and full
            // text in verbose output, but only as the full text in condensed output.
            Drawing.Linear.Dimensions[0].Value = 25.5;
            ((Host.CalloutLengthVariable)Drawing.Callout.CalloutVariables[0]).Length = 0.0159;
            Drawing.Table.Cells[2, 1] = "5";
            Drawing.Frame.Frames[0].Values[0] = "0.1";
            // Adding DatumTag3 and removing Dowel1 from the view give one key found only in the
            // current state and one found only in the saved state.
            Drawing.View1.Add(new Host.Annotation(SolidWorks.Interop.swconst.swAnnotationType_e.swDatumTag, "DatumTag3", new Host.DatumTag { Label = "C" }));
            Drawing.View1.Annotations.RemoveAll(Annotation => Annotation.Name == "Dowel1");
            Dictionary<string, DrawingObject> Current = Drawing.GetState();

            // The log is split into sentences so that a failure points at one change; additions
            // and removals come last, from the summaries.
            Assert.Equal(["Changed dimension primary text from \"25.40 +0.10/-0.05\" to \"25.50 +0.10/-0.05\".",
                "Changed dimension primary default value from \"25.40\" to \"25.50\".",
                "Changed dimension text from \"⌀25.40 +0.10/-0.05\" to \"⌀25.50 +0.10/-0.05\".",
                "Changed HoleCallout1 hole callout hole dia. text from \"0.50\" to \"0.63\".",
                "Changed HoleCallout1 hole callout hole dia. default value from \"0.50\" to \"0.63\".",
                "Changed HoleCallout1 text from \"⌀0.50 ⌵ X 82.50, THRU ALL\" to \"⌀0.63 ⌵ X 82.50, THRU ALL\".",
                "Changed GTOL1 frame 1 primary tolerance from 0.05 to 0.1.",
                "Changed Note1 paragraph 2. text from \"DEBURR\" to \"DEBURR ALL EDGES\".",
                "Changed Table1 ITEM 2 QTY from \"4\" to \"5\".",
                "Added DatumTag3 to Drawing View1 on Sheet1.", "Removed Dowel1 from Drawing View1 on Sheet1."],
                Sentences(Changelog(Saved, Current, true)));
            // Condensed output leaves out a dimension's value details.
            Assert.Equal(["Changed dimension text from \"⌀25.40 +0.10/-0.05\" to \"⌀25.50 +0.10/-0.05\".",
                "Changed HoleCallout1 text from \"⌀0.50 ⌵ X 82.50, THRU ALL\" to \"⌀0.63 ⌵ X 82.50, THRU ALL\".",
                "Changed GTOL1 frame 1 primary tolerance from 0.05 to 0.1.",
                "Changed Note1 paragraph 2. text from \"DEBURR\" to \"DEBURR ALL EDGES\".",
                "Changed Table1 ITEM 2 QTY from \"4\" to \"5\".",
                "Added DatumTag3 to Drawing View1 on Sheet1.", "Removed Dowel1 from Drawing View1 on Sheet1."],
                Sentences(Changelog(Saved, Current, false)));
        }

        [Fact]
        public void CompareOfAnUnchangedDrawingFindsNoChanges()
        {
            Drawing Drawing = new("Bracket.SLDDRW");

            // A state compared with one read again from the same unchanged drawing must give an
            // empty log.
            Assert.Equal("", Changelog(Drawing.SaveState(), Drawing.GetState(), true));
        }

        [Fact]
        public void ParagraphsAreMatchedByTheirText()
        {
            // An inserted numbered paragraph is added, and the one after it renumbered.
            Note Saved = NoteOf(("1.", "BREAK EDGES"), ("2.", "CLEAN SURFACES"));
            Note Current = NoteOf(("1.", "BREAK EDGES"), ("2.", "PAINT"), ("3.", "CLEAN SURFACES"));
            // Paragraphs are paired by text, not position: "CLEAN SURFACES" moves from 2. to 3.
            // and is reported as a symbol change, while "PAINT" has no match and is added.
            Assert.Equal("Added paragraph 2. to Note1. Changed Note1 paragraph 3. symbol from \"2.\" to \"3.\".",
                Current.Compare(Saved, "Note1", true).Changes);
            // A removed paragraph whose number another paragraph now has is the former one.
            Current = NoteOf(("1.", "CLEAN SURFACES"));
            // "BREAK EDGES" is gone and its number 1. now belongs to "CLEAN SURFACES", so it is
            // reported as the former paragraph 1.
            Assert.Equal("Removed former paragraph 1. from Note1. Changed Note1 paragraph 1. symbol from \"2.\" to \"1.\".",
                Current.Compare(Saved, "Note1", true).Changes);
        }

        [Fact]
        public void TablesAreMergedByRowsAndColumns()
        {
            DiffTool.TableAnnotation Saved = new() { HeaderPosition = "top", Table = [["ITEM", "QTY"], ["1", "2"]] };
            DiffTool.TableAnnotation Current = new() { HeaderPosition = "top", Table = [["ITEM", "COUNT"], ["1", "2"], ["2", "4"]] };

            // With the header on top, "QTY" to "COUNT" is one header change, and the row whose
            // ITEM is 2 has no saved match, so it is added.
            Assert.Equal("Changed Table1 header from \"QTY\" to \"COUNT\". Added ITEM 2 to Table1.", Current.Compare(Saved, "Table1", true).Changes);
            // A removed header row is listed whole.
            Saved = new() { HeaderPosition = "top", Table = [["ITEM", "PART", "QTY"], ["1", "BOLT", "2"]] };
            Current = new() { HeaderPosition = "top", Table = [["1", "BOLT", "2"]] };
            // When the header row disappears, the saved header is reported as one removed row
            // listing all its cells.
            Assert.Equal("Removed [ITEM, PART, QTY] header row from Table1.", Current.Compare(Saved, "Table1", true).Changes);
            // A removed column and an added row, then an added column and a removed row.
            Current = new() { HeaderPosition = "top", Table = [["ITEM", "QTY"], ["1", "2"], ["2", "4"]] };
            Assert.Equal("Removed \"PART\" header from Table1. Removed ITEM 1 PART from Table1. Added ITEM 2 to Table1.", Current.Compare(Saved, "Table1", true).Changes);
            // Swapping receiver and argument turns each removal into an addition and the reverse.
            Assert.Equal("Added \"PART\" header to Table1. Added ITEM 1 PART to Table1. Removed ITEM 2 from Table1.", Saved.Compare(Current, "Table1", true).Changes);
        }

        [Fact]
        public void AddedAndRemovedFramesAreListed()
        {
            GTOL Saved = new() { Frames = [FrameOf("0.05"), FrameOf("0.1")] };
            GTOL Current = new() { Frames = [FrameOf("0.05"), FrameOf("0.1"), FrameOf("0.2")] };

            // An added frame is named by its number, while the removed frames below are listed by
            // symbol, tolerance and datum.
            Assert.Equal("Added frame 3 to GTOL1.", Current.Compare(Saved, "GTOL1", true).Changes);
            Assert.Equal("Removed [POSITION, 0.05, A] frame from GTOL1. Removed [POSITION, 0.1, A] frame from GTOL1.", new GTOL { Frames = [] }.Compare(Saved, "GTOL1", true).Changes);
        }

        [Fact]
        public void ACentrelineColourChangeIsReportedOnce()
        {
            Centerline Saved = new() { Color = "rgb(0, 0, 0)" };
            Centerline Current = new() { Color = "rgb(255, 0, 0)" };

            // The colour change must appear once, as a single sentence.
            Assert.Equal("Changed Centerline1 color from \"rgb(0, 0, 0)\" to \"rgb(255, 0, 0)\".", Current.Compare(Saved, "Centerline1", true).Changes);
        }

        [Fact]
        public void AddedObjectsOfOneNameAndPlaceAreCountedInOneSummary()
        {
            Dictionary<string, DrawingObject> Added = new()
            {
                ["Note9"] = new Note { ObjectType = "note", Owner = "Drawing View1", SheetName = "Sheet1" }
            };
            foreach (string Key in new[] { "DimID1", "DimID2", "DimID3" })
            {
                Added[Key] = new Dimension { ObjectType = "dimension", Owner = "Drawing View1", SheetName = "Sheet1" };
            }

            Assert.Equal("Added Note9 to Drawing View1 on Sheet1. Added dimensions to Drawing View1 on Sheet1.", Changelog([], Added, true));
            // Note9 forms one summary and the three dimensions share another, counted 3.
            Assert.Equal([1, 3], DiffTool.Application.SummaryInstances.Values.Select(Summary => Summary.Occurrences));
        }

        /// <summary>
        /// Splits after a period only when whitespace and a capital letter follow, so "paragraph 2.
        /// text" stays in one sentence.
        /// </summary>
        private static string[] Sentences(string Changelog) => System.Text.RegularExpressions.Regex.Split(Changelog, @"(?<=\.)\s+(?=[A-Z])");

        /// <summary>
        /// Frames built here differ only in their primary tolerance.
        /// </summary>
        private static GTOLFrame FrameOf(string Tolerance) => new() { GeometricToleranceSymbol = "POSITION", Tolerance1 = Tolerance, Datum1 = "A" };

        /// <summary>
        /// Every paragraph gets the same two numbers, so comparisons turn on symbol and text alone.
        /// </summary>
        private static Note NoteOf(params (string Symbol, string Text)[] Paragraphs) =>
            new() { ParagraphList = Paragraphs.Select(Item => new Paragraph(0.005, 0.005, Item.Symbol, Item.Text)).ToList() };
    }
}
