/*
 * Pairs a numbered paragraph's first-line indent with its full numbering symbol.
 */
namespace DiffTool
{
    public class Hierarchy(double FirstLineIndent, string Symbol)
    {
        public double FirstLineIndent = FirstLineIndent;
        public string Symbol = Symbol;
    }
}
