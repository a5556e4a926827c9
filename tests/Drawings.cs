/*
 * Builds a single drawing out of host objects and offers helpers that load the add-in against it
 * and run SaveState or GetState. The constructor adds sheets, views, block instances and
 * annotations in a fixed order. The public fields hold the parts that tests change after
 * construction and before they save. WithAddIn installs the symbols file, connects, runs the job
 * and deletes the symbols file again. SaveState also reads the per-drawing state file back and
 * deletes it.
 */
using SolidWorks.Interop.sldworks;
using SolidWorks.Interop.swconst;

namespace DiffToolTests
{
    /// <summary>
    /// A drawing in the stand-in host with two sheets, block instances on both and one annotation of
    /// each kind that the add-in resolves.
    /// </summary>
    public class Drawing
    {
        /// <summary>
        /// Doc and App are created together, and App's active document is Doc, which is the
        /// document the add-in reads.
        /// </summary>
        public DrawingDoc Doc;
        public SldWorks App;
        /// <summary>
        /// Kept so that tests can add annotations to the first sheet's view or change its type.
        /// </summary>
        public View View1;
        public Paragraphs NoteParagraphs = new();
        /// <summary>
        /// Tests reach into its first Dimension to switch the tolerance type.
        /// </summary>
        public DisplayDimension Linear = new() { Type2 = (int)swDimensionType_e.swLinearDimension, Units = 0 };
        public Gtol Frame = new();
        public DisplayDimension Callout = new() { HoleCallout = true };
        /// <summary>
        /// The first row is the header, and the saved table is expected to keep all three rows
        /// unchanged.
        /// </summary>
        public SolidWorks.Interop.sldworks.TableAnnotation Table = new()
        {
            Title = "PARTS", Cells = new[,] { { "ITEM", "QTY" }, { "1", "2" }, { "2", "4" } }
        };

        /// <summary>
        /// PathName sets the state file name, because SaveState below takes the name without its
        /// extension.
        /// </summary>
        public Drawing(string PathName)
        {
            Doc = new DrawingDoc { PathName = PathName };
            App = new SldWorks { IActiveDoc2 = Doc };
            // Millimetres and two decimals, with inches for hole callouts.
            Doc.Extension.Integers[24] = 2;
            Doc.Extension.Integers[25] = -2;
            Doc.Extension.Integers[29] = 2;
            Doc.Extension.Integers[47] = 3;
            // Sheets are added in order, so Doc.Sheets[1] is Sheet2, which the duplicate-name test
            // relies on.
            Sheet Sheet1 = Doc.AddSheet("Sheet1");
            (Sheet1.PaperSize, Sheet1.FormatName, Sheet1.TemplateName) = (2, "b - landscape", "b.slddrt");
            Sheet Sheet2 = Doc.AddSheet("Sheet2");
            (Sheet2.PaperSize, Sheet2.FormatName, Sheet2.TemplateName) = (7, "a4 - portrait", "a4.slddrt");
            // The second argument is the view type code. View2's 2 is saved as "section", and
            // setting View1's code to 0 makes SaveState fail.
            View1 = Sheet1.AddView("Drawing View1", 7);
            View View2 = Sheet2.AddView("Drawing View2", 2);
            // π/2 radians is saved as "90.00°".
            View2.Angle = Math.PI / 2;

            SketchBlockDefinition Block = new();
            // The saved layer is lowercased to "blocks", and Block2's scale of 2 is saved as
            // ScaleDecimal 2.0.
            Block.Instances.Add(new SketchBlockInstance { Name = "Block1", Sheet = Sheet1, Layer = "Blocks" });
            Block.Instances.Add(new SketchBlockInstance { Name = "Block2", Sheet = Sheet2, Scale2 = 2 });
            Doc.SketchManager.Definitions.Add(Block);

            Note TitleNote = new();
            // TitleNote is both an annotation on the sheet view and the title block's note, which
            // is why its saved BlockOwnership is "title block".
            Sheet1.SheetView.Add(new Annotation(swAnnotationType_e.swNote, "TitleNote", TitleNote) { OwnerType = (int)swAnnotationOwner_e.swAnnotationOwner_DrawingTemplate, Paragraphs = Plain("ACME") });
            Sheet1.TitleBlock = new TitleBlock { Notes = [TitleNote] };
            Sheet2.SheetView.Add(new Annotation(swAnnotationType_e.swNote, "Note2", new Note()) { OwnerType = (int)swAnnotationOwner_e.swAnnotationOwner_DrawingSheet, Paragraphs = Plain("SEE SHEET 1") });
            // An unknown owner type is saved as an empty Owner.
            View2.Add(new Annotation(swAnnotationType_e.swDatumTag, "DatumTag2", new DatumTag { Label = "B" }) { OwnerType = (int)swAnnotationOwner_e.swAnnotationOwner_Unknown });

            // 0x0000FF is saved as "rgb(255, 0, 0)", so red is read from the low byte.
            View1.Add(new Annotation(swAnnotationType_e.swDatumTag, "DatumTag1", new DatumTag { Label = "A" }) { Color = 0x0000FF, LeaderCount = 1 });
            // Shape 3 with sizes 10 and 5 is saved as "rectangle" with area "10x5".
            View1.Add(new Annotation(swAnnotationType_e.swDatumTargetSym, "DatumTarget1", new DatumTargetSym
            {
                Shape = 3, AreaSizes = ["10", "5"], Texts = ["A1"], DatumReferenceLabels = ["A", "", ""]
            }));
            // 25.40 +0.10/-0.05 mm, with the diameter symbol before it.
            Linear.Dimensions = [new SolidWorks.Interop.sldworks.Dimension
            {
                // Tolerances are in metres: 0.0001 × 1000 = 0.10 mm. Under a limit tolerance this
                // gives 25.40 + 0.10 = 25.50 and 25.40 − 0.05 = 25.35.
                Value = 25.4, Tolerance = new DimensionTolerance { Type = (int)swTolType_e.swTolBILAT, MaxValue = 0.0001, MinValue = -0.00005 }
            }];
            // The prefix token in text slot 1 comes out as ⌀ in the saved text.
            Linear.Text[1] = "<MOD-DIAM>";
            View1.Add(new Annotation(swAnnotationType_e.swDisplayDimension, "RD1", Linear));
            // The chamfer values 45 and 1 produce "1.00mm X 45.00°", with the length before the
            // angle.
            View1.Add(new Annotation(swAnnotationType_e.swDisplayDimension, "RD2", new DisplayDimension
            {
                Type2 = (int)swDimensionType_e.swChamferDimension, ChamferLengthUnits = 0, ChamferAngleUnits = 0,
                Dimensions = [new SolidWorks.Interop.sldworks.Dimension { Value = 45 }, new SolidWorks.Interop.sldworks.Dimension { Value = 1 }]
            }));
            // 0.0127 m / 0.0254 = 0.5 in, printed "0.50" at precision 2. The angle is given in
            // radians and saved as "82.50".
            Callout.CalloutVariables =
            [
                new CalloutLengthVariable { UserReadableVariableName = "Hole Dia.", VariableName = "hw-diam", Length = 0.0127, Precision = 2 },
                new CalloutAngleVariable { UserReadableVariableName = "CSK Angle", VariableName = "hw-cskang", Angle = 82.5 * Math.PI / 180 },
                new CalloutStringVariable { UserReadableVariableName = "Hole End", VariableName = "hw-end", String = "THRU ALL" }
            ];
            // Each placeholder is replaced by the value of the variable with that VariableName,
            // giving "⌀0.50 ⌵ X 82.50, THRU ALL".
            Callout.Text[5] = "<MOD-DIAM><hw-diam> <HOLE-CSINK> X <hw-cskang>, <hw-end>";
            View1.Add(new Annotation(swAnnotationType_e.swDisplayDimension, "HoleCallout1", Callout));
            Frame.Frames.Add(new GtolFrame
            {
                Symbols = ["<IGTOL-POSI>", "<MOD-MMC>", "", "", "", ""], Values = ["0.05", "", "A", "B", ""], DiameterSymbols = [true, false]
            });
            // This frame is left empty, and the saved GTOL is expected to hold only the first
            // frame.
            Frame.Frames.Add(new GtolFrame());
            // Text slot 3 becomes the saved UpperCallout.
            Frame.Text[3] = "2X";
            View1.Add(new Annotation(swAnnotationType_e.swGTol, "GTOL1", Frame));
            // The host's indents carry the rounding of its own arithmetic.
            NoteParagraphs.Items =
            [
                new ParagraphFormat { Text = "NOTES:" },
                new ParagraphFormat { Text = "BREAK SHARP EDGES", Listed = true, Bullet = 1, Type = 1, Format = 1, Start = 1, FirstLineIndent = 0.005, Indent = 0.005 },
                new ParagraphFormat { Text = "0.5 MAX", Listed = true, Bullet = 1, Type = 5, Start = 49, FirstLineIndent = 0.005 + 0.0015, Indent = 0.0065 },
                new ParagraphFormat { Text = "NO BURRS", Listed = true, Bullet = 1, Type = 2, Start = 27, FirstLineIndent = 0.005 + 0.0015, Indent = 0.0065 },
                new ParagraphFormat { Text = "DEBURR", Listed = true, Bullet = 1, Type = 1, Format = 1, Start = 1, FirstLineIndent = 0.005, Indent = 0.005 },
                new ParagraphFormat { Text = "<MOD-DIAM> IN MM", Listed = true, Bullet = 0 }
            ];
            // The paragraphs at indent 0.005 count 1., 2. even though DEBURR has Start 1. The
            // deeper ones take Start 49 as xlix and Start 27 as AA.
            View1.Add(new Annotation(swAnnotationType_e.swNote, "Note1", new Note()) { Paragraphs = NoteParagraphs });
            // Symbol 1 and lay 4 are saved as "machining required" and "parallel", and text slot 5
            // becomes the maximum roughness.
            SFSymbol Finish = new() { Symbol = 1, DirectionOfLay = 4 };
            Finish.Text[5] = "3.2";
            View1.Add(new Annotation(swAnnotationType_e.swSFSymbol, "SurfaceFinish1", Finish));
            // FieldWeld 2 is saved as "field weld", and text slot 5 becomes ArrowSideLeftText.
            WeldSymbol Weld = new() { FieldWeld = 2, TriangleCount = 1 };
            Weld.Text[5] = "6";
            View1.Add(new Annotation(swAnnotationType_e.swWeldSymbol, "Weld1", Weld));
            View1.Add(new Annotation(swAnnotationType_e.swDowelSym, "Dowel1", new DowelSymbol { Flipped = true }));
            View1.Add(new Annotation(swAnnotationType_e.swTableAnnotation, "Table1", Table));
            View1.Add(new Annotation(swAnnotationType_e.swCenterLine, "Centerline1", new CenterLine())
            {
                DisplayData = new DisplayData { Lines = [[0, 6, 4, 0, 0, 0, 0, 0, 0, 0]] }
            });
            View1.Add(new Annotation(swAnnotationType_e.swWeldBeadSymbol, "WeldBead1", new WeldBead { SolidFill = true }));
            // Shape 1 is saved as "ellipse", while the radius and point count are kept as given.
            View1.Add(new Annotation(swAnnotationType_e.swRevisionCloud, "RevisionCloud1", new RevisionCloud { ArcRadius = 0.005, Shape = 1, PathPointCount = 4 }));
        }

        /// <summary>
        /// Wraps the text as one unformatted paragraph, for notes that hold only text.
        /// </summary>
        public static Paragraphs Plain(string Text) => new() { Items = [new ParagraphFormat { Text = Text }] };

        /// <summary>
        /// Loads the add-in as the host does, behind the refusing licence, and runs a job with it.
        /// </summary>
        private T WithAddIn<T>(Func<DiffTool.Application, T> Job)
        {
            Files.InstallSymbols();
            try
            {
                DiffTool.Application AddIn = new();
                // The connect result is not checked here, so a failure shows up only in
                // App.Messages.
                AddIn.ConnectToSW(App, 1);
                return Job(AddIn);
            }
            finally
            {
                // Only the symbols file is removed here, and the state file is left to the caller.
                File.Delete(Files.Symbols);
            }
        }

        /// <summary>
        /// Runs Save State and reads the state file back with the options that SaveState writes it
        /// with, or null when there is none; the file is deleted.
        /// </summary>
        public Dictionary<string, DiffTool.DrawingObject> SaveState() => WithAddIn(AddIn =>
        {
            // The file name comes from the drawing name without its extension, so drawings with
            // the same name share one state file.
            string StateFile = Files.State(Path.GetFileNameWithoutExtension(Doc.PathName));
            try
            {
                // SaveState reports through host messages rather than a return value, so no state
                // file afterwards means it stopped on an error.
                AddIn.SaveState();
                return File.Exists(StateFile) ? System.Text.Json.JsonSerializer.Deserialize<Dictionary<string, DiffTool.DrawingObject>>(
                    File.ReadAllText(StateFile), Files.Options()) : null;
            }
            finally
            {
                // Deleting in finally keeps a failed read from leaving a state file for the next
                // test.
                File.Delete(StateFile);
            }
        });

        /// <summary>
        /// The current state as CompareStates takes it, from the add-in's GetState.
        /// </summary>
        public Dictionary<string, DiffTool.DrawingObject> GetState() => WithAddIn(AddIn =>
            (Dictionary<string, DiffTool.DrawingObject>)typeof(DiffTool.Application).GetMethod("GetState",
                System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(AddIn, null));
    }
}
