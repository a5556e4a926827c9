using DraftingExtensions;
using SolidWorks.Interop.sldworks;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Serialization;

namespace DiffTool
{
    public class Note : Annotation
    {
        /// <summary>
        /// SequenceIndex accepts a list of sequences, a paragraph direction, type, format, and indents. 
        /// If a Sequence is found which has a matching ParagraphDescriptor, then the index of that 
        /// sequence is returned. If a matching sequence is not found then -1 is returned.
        /// </summary>
        /// <param name="Sequences">A list of sequences.</param>
        /// <param name="Direction">The paragraph direction.</param>
        /// <param name="Type">the paragraph type.</param>
        /// <param name="Format">The paragraph format.</param>
        /// <param name="FirstLineIndent">The first line indent.</param>
        /// <param name="Indent">The indent.</param>
        private int SequenceIndex(List<Sequence> Sequences, int Direction, int Type, int Format,
            double FirstLineIndent, double Indent)
        {
            // Returns the first sequence whose descriptor matches on direction, type, format and
            // both indents. Start is not part of the match.
            for (int i = 0; i < Sequences.Count; i++)
            {
                var Descriptor = Sequences[i].Descriptor;
                // Indents are compared exactly as the API returns them, so a small difference
                // starts a new sequence.
                if (Descriptor.Type == Type && Descriptor.Direction == Direction && Descriptor.Format == Format
                    && Descriptor.Indent == Indent && Descriptor.FirstLineIndent == FirstLineIndent)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// ParagraphsEqual checks if two notes have the same number of paragraphs, and that each of those
        /// paragraphs have the same symbol, text, and indent. If each of these are true then true is returned,
        /// otherwise false is returned.
        /// </summary>
        /// <param name="NoteReference">The reference note.</param>
        private bool ParagraphsEqual(Note NoteReference)
        {
            // Paragraphs are compared by position, so inserting one paragraph shows every later
            // one as changed.
            if (ParagraphList.Count != NoteReference.ParagraphList.Count)
            {
                return false;
            }
            for (int i = 0; i < ParagraphList.Count; i++)
            {
                if (ParagraphList[i].FirstLineIndent != NoteReference.ParagraphList[i].FirstLineIndent)
                {
                    return false;
                }
                if (ParagraphList[i].Indent != NoteReference.ParagraphList[i].Indent)
                {
                    return false;
                }
                if (ParagraphList[i].Symbol != NoteReference.ParagraphList[i].Symbol)
                {
                    return false;
                }
                if (ParagraphList[i].Text != NoteReference.ParagraphList[i].Text)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// GetNoteParagraphs reads the paragraphs of a drawing note and adds them to the ParagraphList member.
        /// The first pass adds paragraphs without bullets or numbering, and groups bulleted or numbered paragraphs
        /// into sequences by their direction, type, format, and indents. The second pass adds the bulleted and
        /// numbered paragraphs with their symbols, where a numbered paragraph gets the symbol of its position in
        /// its sequence. The last pass prefixes each nested number with the number of its parent level.
        /// </summary>
        /// <param name="AnnotationReference">The drawings Annotation object.</param>
        private void GetNoteParagraphs(SolidWorks.Interop.sldworks.Annotation AnnotationReference)
        {
            var Sequences = new List<Sequence>();
            // Passes use CurrentParagraph as a cursor, so each pass must set it again before
            // reading.
            var Paragraphs = (SolidWorks.Interop.sldworks.Paragraphs)AnnotationReference.GetParagraphs();
            for (int i = 0, j = Paragraphs.Count; i < j; i++)
            {
                Paragraphs.CurrentParagraph = i;
                if (!Paragraphs.GetBulletsAndNumbering(out int Bullet, out int Direction, out int Format, out int Type,
                    out int Start))
                {
                    // A paragraph without bullets or numbering gets zero indents and an empty
                    // symbol, and it is added in the first pass. As a result, plain paragraphs
                    // come before all bulleted and numbered ones in ParagraphList, whatever order
                    // they have in the note.
                    ParagraphList.Add(new Paragraph(0, 0, string.Empty, Application.FormatString(Paragraphs.GetText(true))));
                    continue;
                }
                if (!Paragraphs.GetIndentation(out double FirstLineIndent, out double Indent, out double TabIndent))
                {
                    throw new ApplicationDefinedException("DiffTool.Note.GetNoteParagraphs error code 0x1: Failed to get indentation.");
                }
                int SequenceIndex = this.SequenceIndex(Sequences, Direction, Type, Format, FirstLineIndent, Indent);
                if (SequenceIndex == -1)
                {
                    // A new sequence starts with this paragraph. Later paragraphs with the same
                    // descriptor join it even if other paragraphs come in between.
                    Sequences.Add(new Sequence(new ParagraphDescriptor(Start, Type, Format, Direction, FirstLineIndent, Indent), [i]));
                    continue;
                }
                Sequences[SequenceIndex].Paragraphs.Add(i);
            }
            for (int i = 0, j = Paragraphs.Count; i < j; i++)
            {
                Paragraphs.CurrentParagraph = i;
                if (!Paragraphs.GetBulletsAndNumbering(out int Bullet, out int Direction, out int Format, out int Type,
                    out int Start))
                {
                    continue;
                }
                if (!Paragraphs.GetIndentation(out double FirstLineIndent, out double Indent, out double TabIndent))
                {
                    throw new ApplicationDefinedException("DiffTool.Note.GetNoteParagraphs error code 0x2: Failed to get indentation.");
                }
                string Symbol;
                // A Bullet of -1 gives an empty symbol, 0 gives a bullet, and any other value is
                // treated as numbering.
                if (Bullet == -1)
                {
                    Symbol = string.Empty;
                }
                else if (Bullet == 0)
                {
                    Symbol = "•";
                }
                else
                {
                    var SequenceIndex = this.SequenceIndex(Sequences, Direction, Type, Format, FirstLineIndent, Indent);
                    if (SequenceIndex == -1)
                    {
                        throw new ApplicationDefinedException("DiffTool.Note.GetNoteParagraphs error code 0x3: Failed to get sequence index.");
                    }
                    // The symbol comes from the paragraph's position in its sequence, so a note
                    // whose numbered items are split by other text keeps counting, for example 1,
                    // 2, 3.
                    Symbol = Sequences[SequenceIndex].Format(Sequences[SequenceIndex].Index(i));
                }
                // The indents are rounded like the other doubles taken from the drawing, so that
                // they equal their read-back values.
                ParagraphList.Add(new Paragraph(Math.Round(FirstLineIndent, DoubleConverter.Digits), Math.Round(Indent, DoubleConverter.Digits),
                    Symbol, Application.FormatString(Paragraphs.GetText(true))));
            }
            // The third pass works on the symbols already built. Bullets and empty symbols are
            // skipped and do not reset the current level.
            var NumberingHierarchy = new Stack<Hierarchy>();
            Hierarchy LastLevel = null;
            for (int i = 0; i < ParagraphList.Count; i++)
            {
                if (ParagraphList[i].Symbol != string.Empty && ParagraphList[i].Symbol != "•")
                {
                    if (LastLevel == null)
                    {
                        LastLevel = new Hierarchy(ParagraphList[i].FirstLineIndent, ParagraphList[i].Symbol);
                        continue;
                    }
                    // A deeper first-line indent makes the previous numbered paragraph the parent.
                    if (ParagraphList[i].FirstLineIndent > LastLevel.FirstLineIndent)
                    {
                        NumberingHierarchy.Push(LastLevel);
                    }
                    else
                    {
                        // At the same or a shallower indent, the levels whose indent is not smaller
                        // are popped. When the stack empties the paragraph becomes top level again.
                        while (NumberingHierarchy.Count > 0 && ParagraphList[i].FirstLineIndent <= NumberingHierarchy.Peek().FirstLineIndent)
                        {
                            NumberingHierarchy.Pop();
                        }
                    }
                    if (NumberingHierarchy.Count > 0)
                    {
                        // The parent's symbol already holds its own prefixes, so a third level
                        // reads like "1-a-i".
                        ParagraphList[i].Symbol = NumberingHierarchy.Peek().Symbol + "-" + ParagraphList[i].Symbol;
                    }
                    // The prefixed symbol is stored as the last level, so a child pushed later
                    // inherits the whole chain.
                    LastLevel = new Hierarchy(ParagraphList[i].FirstLineIndent, ParagraphList[i].Symbol);
                }
            }
        }

        /// <summary>
        /// Compare calls the virtual Compare function in the base object, which returns a DiffObject. Any members
        /// which need to be compared are then appended to the DiffObject and it is returned.
        /// </summary>
        /// <param name="DrawingObjectReference">The object to compare to.</param>
        /// <param name="Name">The name of the current drawing, sheet, view, etc. This name is used as a basic identifier
        /// to specify which objects have differences. Ex. Sheet1 Top Note1, etc.</param>
        /// <param name="IsVerbose">Indicates if the verbose output Flag (-v) was set.</param>
        public override DiffObject Compare(DrawingObject DrawingObjectReference, string Name, bool IsVerbose)
        {
            var Object = (Note)DrawingObjectReference;
            var DiffObject = new DiffObject("note");
            Name = Diff.SelectName(Name, "note");
            DiffObject.Add(base.Compare(Object, Name, IsVerbose));
            if (BlockOwnership != Object.BlockOwnership)
            {
                DiffObject.Add("BlockOwnership", "block ownership", Name, BlockOwnership, Object.BlockOwnership);
            }
            if (BalloonTextType != Object.BalloonTextType)
            {
                DiffObject.Add("BalloonTextType", "balloon text Type", Name, BalloonTextType, Object.BalloonTextType);
            }
            if (!ParagraphsEqual(Object))
            {
                DiffObject.Add("Paragraphs", "paragraphs", Name, ParagraphList, Object.ParagraphList);
            }
            return DiffObject;
        }

        /// <summary>
        /// BOMBalloonTypes is used to parse the enum swBomBalloonTextStyle_e. The enum in SolidWorks starts
        /// from 1 so in order to parse it, the enum result must be decremented by 1 to get the correct index for this string array.
        /// </summary>
        private static string[] _BOMBalloonTypes = [
            "custom text",
            "item number",
            "quantity",
            "custom text property"];

        public string BlockOwnership { get; set; }
        public string BalloonTextType { get; set; }
        public List<Paragraph> ParagraphList { get; set; }
        /// <summary>
        /// Note is a parameterless constructor. This constructor is needed for the json serializer.
        /// </summary>
        public Note() : base() { }

        /// <summary>
        /// Note is a secondary constructor which takes as input a Annotation Note object and a bool for Is in a Title Block.
        /// </summary>
        /// <param name="AnnotationReference">A drawing sldworks.Annotation object.</param>
        /// <param name="IsTitleBlockNote">Whether this note is in a title block.</param>
        /// <param name="SheetName">The name of the sheet which contains the note.</param>
        public Note(SolidWorks.Interop.sldworks.Annotation AnnotationReference, bool IsTitleBlockNote, string SheetName) : base(AnnotationReference, SheetName)
        {
            var NoteReference = (SolidWorks.Interop.sldworks.Note)AnnotationReference.GetSpecificAnnotation();
            if (NoteReference.IsBomBalloon())
            {
                // The style value starts at 1, so subtracting 1 gives the array index. Values out
                // of range throw rather than being mislabeled.
                int i = NoteReference.GetBomBalloonTextStyle(true) - 1;
                if (i < 0 || i >= _BOMBalloonTypes.Length)
                {
                    throw new ApplicationDefinedException("DiffTool.Note error code 0x1: Failed to get BOM balloon type.");
                }
                BalloonTextType = _BOMBalloonTypes[i];
            }
            // BalloonTextType stays null for notes that are not BOM balloons, so comparing it
            // shows a change only when the balloon state or style differs.
            BlockOwnership = IsTitleBlockNote ? "title block" : "none";
            // The list must exist before GetNoteParagraphs, which only adds to it.
            ParagraphList = [];
            GetNoteParagraphs(AnnotationReference);
        }
    }
}
