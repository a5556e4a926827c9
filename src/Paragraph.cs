using System.Text.Json.Serialization;

namespace DiffTool
{
    /// <summary>
    /// The parameterless primary constructor is used by the JSON serializer, and the four-argument
    /// constructor chains to it.
    /// </summary>
    public class Paragraph()
    {
        /// <summary>
        /// Labels for the members in the order first line indent, symbol, indent, text, which does
        /// not match the order of the properties below.
        /// </summary>
        public static string[] Members = [
            "first line indent",
            "symbol",
            "indent",
            "text"];

        /// <summary>
        /// paragraph is a secondary constructor which is used to create new paragraph objects from existing drawing objects.
        /// </summary>
        /// <param name="FirstLineIndent">Indent for first line of paragraph.</param>
        /// <param name="Indent">Indent for rest of the paragraph.</param>
        /// <param name="Symbol">Numbering symbol.</param>
        /// <param name="Text">Text of the paragraph.</param>
        public Paragraph(double FirstLineIndent, double Indent, string Symbol, string Text) : this()
        {
            this.FirstLineIndent = FirstLineIndent;
            this.Symbol = Symbol;
            this.Indent = Indent;
            this.Text = Text;
        }
        /// <summary>
        /// FirstLineIndent is retrieved from sldworks.Paragraphs.GetIndentation().
        /// </summary>
        public double FirstLineIndent { get; set; }
        /// <summary>
        /// Indent is retrieved from sldworks.Paragraphs.GetIndentation().
        /// </summary>
        public double Indent { get; set; }
        /// <summary>
        /// Symbol is the bullet or numbering symbol which is derived from sldworks.Paragraphs.GetBulletsAndNumbering().
        /// </summary>
        public string Symbol { get; set; }
        /// <summary>
        /// Text is the paragraph text
        /// </summary>
        public string Text { get; set; }
    }
}
