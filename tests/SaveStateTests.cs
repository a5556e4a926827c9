/*
 * Runs SaveState on the sample drawing and checks the saved entries by key and type, along with
 * the text the add-in builds for dimensions, notes, symbols and tables. It also checks the
 * fixed-point form of saved doubles and the messages for out-of-table codes and duplicate names.
 * Each test builds a fresh drawing, changes only what it needs and saves once. That call reads the
 * state file back and deletes it.
 */
using DiffTool;
using SolidWorks.Interop.swconst;
using Xunit;
using Host = SolidWorks.Interop.sldworks;

namespace DiffToolTests
{
    public class SaveStateTests
    {
        [Fact]
        public void SaveStateWritesEverySheetViewBlockInstanceAndAnnotationWithItsValues()
        {
            Drawing Drawing = new("Bracket.SLDDRW");
            Dictionary<string, DrawingObject> State = Drawing.SaveState();

            Assert.Equal(["Successfully saved state!"], Drawing.App.Messages);
            // Dimensions still named RD + digits get a DimID name.
            string[] Renamed = State.Keys.Where(Key => Key.StartsWith("DimID")).ToArray();
            Assert.Equal(2, Renamed.Length);
            Assert.All(Renamed, Key => Assert.Matches("^DimID[0-9]{8}$", Key));
            // Each sheet gets its own entry and a "<sheet> view" entry for its sheet view. Views
            // are keyed by sheet and view name.
            Assert.Equal(new Dictionary<string, string>
            {
                ["Sheet1"] = "Sheet", ["Sheet2"] = "Sheet", ["Sheet1 view"] = "View", ["Sheet2 view"] = "View",
                ["Sheet1 Drawing View1"] = "View", ["Sheet2 Drawing View2"] = "View", ["Block1"] = "BlockInstance",
                ["Block2"] = "BlockInstance", ["TitleNote"] = "Note", ["Note1"] = "Note", ["Note2"] = "Note",
                ["DatumTag1"] = "DatumTag", ["DatumTag2"] = "DatumTag", ["DatumTarget1"] = "DatumTarget",
                ["HoleCallout1"] = "Dimension", ["GTOL1"] = "GTOL", ["SurfaceFinish1"] = "SurfaceFinish",
                ["Weld1"] = "WeldSymbol", ["Dowel1"] = "Dowel", ["Table1"] = "TableAnnotation",
                ["Centerline1"] = "Centerline", ["WeldBead1"] = "WeldBead", ["RevisionCloud1"] = "RevisionCloud"
            }, State.Where(Entry => !Entry.Key.StartsWith("DimID")).ToDictionary(Entry => Entry.Key, Entry => Entry.Value.GetType().Name));

            Sheet Sheet2 = (Sheet)State["Sheet2"];
            // Paper size 7 is saved as "A4 size vertical" and 2 as "B size", while the format and
            // template names are copied as given.
            Assert.Equal(("A4 size vertical", "a4 - portrait", "a4.slddrt"), (Sheet2.Size, Sheet2.FormatName, Sheet2.Template));
            Assert.Equal("B size", ((Sheet)State["Sheet1"]).Size);
            View View2 = (View)State["Sheet2 Drawing View2"];
            Assert.Equal(("Sheet2", "section", "90.00°"), (View2.SheetName, View2.Type, View2.Angle));
            Assert.Equal("sheet", ((View)State["Sheet1 view"]).Type);
            BlockInstance Block1 = (BlockInstance)State["Block1"], Block2 = (BlockInstance)State["Block2"];
            // The layer "Blocks" is saved lowercased.
            Assert.Equal(("Sheet1", "blocks", "Sheet2", 2.0), (Block1.SheetName, Block1.Layer, Block2.SheetName, Block2.ScaleDecimal));

            Note Note1 = (Note)State["Note1"];
            // A paragraph at its level's indent keeps the parent's prefix; letters count from A.
            Assert.Equal(["", "1.", "1.-xlix", "1.-AA", "2.", "•"], Note1.ParagraphList.Select(Paragraph => Paragraph.Symbol));
            // The diameter token in the last paragraph's text is replaced by ⌀.
            Assert.Equal(["NOTES:", "BREAK SHARP EDGES", "0.5 MAX", "NO BURRS", "DEBURR", "⌀ IN MM"], Note1.ParagraphList.Select(Paragraph => Paragraph.Text));
            // A note placed in a view is owned by that view's name and belongs to no block.
            Assert.Equal(("Drawing View1", "none"), (Note1.Owner, Note1.BlockOwnership));
            Assert.Equal("title block", ((Note)State["TitleNote"]).BlockOwnership);
            Assert.Equal(("drawing sheet", "Sheet2"), (((Note)State["Note2"]).Owner, ((Note)State["Note2"]).SheetName));
            // DatumTag2's unknown owner type is saved as an empty string.
            Assert.Equal(("drawing template", ""), (((Note)State["TitleNote"]).Owner, ((DatumTag)State["DatumTag2"]).Owner));

            // The chamfer's DimID key is not known in advance, so it is found by its " X " text.
            Assert.Equal("1.00mm X 45.00°", Renamed.Select(Key => ((Dimension)State[Key]).Text).Single(Text => Text.Contains(" X ")));
            Dimension Callout = (Dimension)State["HoleCallout1"];
            Assert.Equal(("hole callout", "⌀0.50 ⌵ X 82.50, THRU ALL"), (Callout.Type, Callout.Text));
            Assert.Equal("THRU ALL", Callout.HoleCalloutVariables["Hole End"].DefaultValue);
            // The length variable carries "in" from the document's hole callout units rather than
            // the millimetres of other dimensions.
            Assert.Equal("in", ((DimensionValue)Callout.HoleCalloutVariables["Hole Dia."]).Units);

            // Assert.Single shows that the empty second frame was not saved.
            GTOLFrame Frame = Assert.Single(((GTOL)State["GTOL1"]).Frames);
            Assert.Equal(("POSITION", "⌀", "0.05", "Ⓜ", "A", "B"), (Frame.GeometricToleranceSymbol, Frame.Tolerance1DiameterSymbol,
                Frame.Tolerance1, Frame.Tolerance1MaterialCondition, Frame.Datum1, Frame.Datum2));
            Assert.Equal("2X", ((GTOL)State["GTOL1"]).UpperCallout);
            Assert.Equal([["ITEM", "QTY"], ["1", "2"], ["2", "4"]], ((DiffTool.TableAnnotation)State["Table1"]).Table);
            Assert.Equal(("A", "rgb(255, 0, 0)", 1), (((DatumTag)State["DatumTag1"]).Label, ((DatumTag)State["DatumTag1"]).Color,
                ((DatumTag)State["DatumTag1"]).LeaderCount));
            Assert.Equal(("rectangle", "10x5"), (((DatumTarget)State["DatumTarget1"]).AreaShape, ((DatumTarget)State["DatumTarget1"]).AreaSize));
            SurfaceFinish Finish = (SurfaceFinish)State["SurfaceFinish1"];
            Assert.Equal(("machining required", "3.2", "parallel", "local"), (Finish.Symbol, Finish.MaximumRoughness, Finish.LayDirection, Finish.Location));
            Assert.Equal(("field weld", "6", 1), (((WeldSymbol)State["Weld1"]).FieldWeldProcess, ((WeldSymbol)State["Weld1"]).ArrowSideLeftText,
                ((WeldSymbol)State["Weld1"]).TriangleCount));
            Assert.Equal("flipped", ((Dowel)State["Dowel1"]).Orientation);
            Assert.Equal(("center", "center", "thin"), (((Centerline)State["Centerline1"]).Type, ((Centerline)State["Centerline1"]).Style,
                ((Centerline)State["Centerline1"]).Lineweight));
            Assert.Equal("filled", ((WeldBead)State["WeldBead1"]).IsSolidFilled);
            Assert.Equal(("ellipse", 0.005, 4), (((RevisionCloud)State["RevisionCloud1"]).Shape, ((RevisionCloud)State["RevisionCloud1"]).MaxArcRadius,
                ((RevisionCloud)State["RevisionCloud1"]).PathPointCount));
        }

        [Fact]
        public void DimensionTextFollowsItsUnitsToleranceTypeAndRounding()
        {
            Drawing Drawing = new("Bracket.SLDDRW");
            // Rounding preference 1 leaves the rounding to the printed digits.
            Drawing.Doc.Extension.Integers[522] = 1;
            // A limit tolerance prints both limits: 25.40 + 0.10 = 25.50 and 25.40 − 0.05 = 25.35.
            Drawing.Linear.Dimensions[0].Tolerance.Type = (int)swTolType_e.swTolLIMIT;
            // Angular units 2 print degrees, minutes and seconds: 0.51° × 60 = 30.6', and 0.6' ×
            // 60 = 36.00".
            Drawing.View1.Add(new Host.Annotation(swAnnotationType_e.swDisplayDimension, "RD3", new Host.DisplayDimension
            {
                Type2 = (int)swDimensionType_e.swAngularDimension, Units = 2, PrimaryPrecision = 2, Dimensions = [new Host.Dimension { Value = 30.51 }]
            }));
            // A block tolerance adds nothing, so 12 prints as "12.00" with the document's two
            // decimals.
            Drawing.View1.Add(new Host.Annotation(swAnnotationType_e.swDisplayDimension, "RD4", new Host.DisplayDimension
            {
                Type2 = (int)swDimensionType_e.swLinearDimension, Units = 0,
                Dimensions = [new Host.Dimension { Value = 12, Tolerance = new Host.DimensionTolerance { Type = (int)swTolType_e.swTolBLOCK } }]
            }));

            // The hole callout is filtered out by type, and the remaining texts are expected in
            // the order RD1 to RD4.
            Assert.Equal(["⌀25.50/25.35", "1.00mm X 45.00°", "30°30'36.00\"", "12.00"],
                Drawing.SaveState().Values.OfType<Dimension>().Where(Dimension => Dimension.Type != "hole callout").Select(Dimension => Dimension.Text));
        }

        [Fact]
        public void StateFilesHoldEveryDoubleInItsFixedPointForm()
        {
            // Only DoubleConverter is used, to test it apart from the type converter.
            System.Text.Json.JsonSerializerOptions Options = new() { Converters = { new DoubleConverter() } };

            // The number is written with fifteen fractional digits and no exponent, even with a
            // fourteen-digit integer part.
            Assert.Equal("-12345678901234.500000000000000", System.Text.Json.JsonSerializer.Serialize(-12345678901234.5, Options));
        }

        [Fact]
        public void SaveStateStopsOnACodeOutOfItsTableAndWarnsOfADuplicateName()
        {
            Drawing BadView = new("Bracket.SLDDRW");
            // Type 0 is outside the view type table, so the View constructor fails with 0x1 and no
            // state file is written.
            BadView.View1.Type = 0;
            Assert.Null(BadView.SaveState());
            // The View error is nested inside the SaveState error.
            Assert.Equal(["DiffTool.Application.SaveState error code 0x1: DiffTool.View.View error code 0x1: Failed to get type."],
                BadView.App.Messages);

            Drawing BadVisibility = new("Bracket.SLDDRW");
            // Visibility 4 is outside the annotation visibility codes.
            BadVisibility.View1.Annotations[0].Visible = 4;
            Assert.Null(BadVisibility.SaveState());
            Assert.Equal(["DiffTool.Application.SaveState error code 0x1: DiffTool.Annotation.Annotation error code 0x1: Failed to get visibility."],
                BadVisibility.App.Messages);

            // The first annotation of a name is kept; another one on the sheet is reported.
            Drawing Duplicate = new("Bracket.SLDDRW");
            // Adds a second "Note2" to Sheet2's sheet view, after the original one.
            Duplicate.Doc.Sheets[1].SheetView.Add(new SolidWorks.Interop.sldworks.Annotation(SolidWorks.Interop.swconst.swAnnotationType_e.swNote,
                "Note2", new SolidWorks.Interop.sldworks.Note()) { OwnerType = (int)swAnnotationOwner_e.swAnnotationOwner_DrawingSheet, Paragraphs = Drawing.Plain("DUPLICATE") });
            Dictionary<string, DrawingObject> State = Duplicate.SaveState();
            // The duplicate is reported before the success message, so saving goes on after the
            // warning.
            Assert.Equal(["Found annotation with duplicate name \"Note2\" on Sheet2.", "Successfully saved state!"], Duplicate.App.Messages);
            Assert.Equal("SEE SHEET 1", ((Note)State["Note2"]).ParagraphList[0].Text);
        }
    }
}
