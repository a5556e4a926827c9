/*
 * Carries a UTF-16 symbol flag and a dictionary from string keys to string arrays.
 */
using System.Collections.Generic;

namespace DiffTool
{
    public struct SymbolFormatter
    {
        public bool UseUTF16Symbols
        {
            get;
            set;
        }

        public Dictionary<string, string[]> Symbols
        {
            get;
            set;
        }
    }
}
