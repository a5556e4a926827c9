/*
 * Holds a format string, its replacement and an occurrence count, set together by the constructor
 * and exposed as public fields.
 */
namespace DiffTool
{
    public class SummaryInstance
    {
        public string FormatString;
        public string Replacement;
        public int Occurrences;

        public SummaryInstance(string FormatString, string Replacement, int Occurrences)
        {
            this.FormatString = FormatString;
            this.Replacement = Replacement;
            this.Occurrences = Occurrences;
        }
    }
}
