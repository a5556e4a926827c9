/*
 * Holds the numbering settings and indents that identify a paragraph sequence. Note matches
 * sequences on all of these fields except Start.
 */
namespace DiffTool
{
    public class ParagraphDescriptor(int Start, int Type, int Format, int Direction, double FirstLineIndent, double Indent)
    {
        public int Start = Start;
        public int Type = Type;
        public int Format = Format;
        public int Direction = Direction;
        public double FirstLineIndent = FirstLineIndent;
        public double Indent = Indent;
    }
}
