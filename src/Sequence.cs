/*
 * Turns a paragraph's place in a list into a formatted label. Index finds the paragraph's
 * position, counts it forward or backward, adds the descriptor's start number, and renders the
 * result as a decimal, a repeated letter, or an upper- or lower-case Roman numeral built by
 * Convert. Format then adds a trailing period or parentheses. The descriptor and list are read on
 * every call, so changing them changes later labels.
 */
using DraftingExtensions;

using System.Collections.Generic;

namespace DiffTool
{
    public class Sequence
    {
        /// <summary>
        /// Numerics, Deltas and Numerals are parallel arrays read at the same index. Deltas[i] is
        /// the value of the numeral that may be written before Numerals[i] to subtract from it, and
        /// the final 0 means nothing is subtracted from the smallest numeral.
        /// </summary>
        private static int[] Numerics = { 1000, 500, 100, 50, 10, 5, 1 };
        private static int[] Deltas = { 100, 100, 10, 10, 1, 1, 0 };
        private static char[] Numerals = { 'M', 'D', 'C', 'L', 'X', 'V', 'I' };

        public ParagraphDescriptor Descriptor;
        public List<int> Paragraphs;

        /// <summary>
        /// Builds the numeral greedily from the largest value down. For 1994, M leaves 994, the CM
        /// pair leaves 94, the XC pair leaves 4, and the check at V returns MCMXCIV. Zero or a
        /// negative number skips the loop and gives an empty string.
        /// </summary>
        private string Convert(int Number)
        {
            string Result = string.Empty;

            for (int i = 0; i < Numerals.Length && Number > 0; i++)
            {
                int Count = Number / Numerics[i];
                Result += new string(Numerals[i], Count);
                Number -= Numerics[i] * Count;

                // The remainder is close enough to this numeral that a subtractive pair may apply.
                // For 4: V gives a count of 0, and 4 >= 5 - 1. The pair's first numeral is the
                // one worth the delta: I, X or C.
                if (Number >= Numerics[i] - Deltas[i])
                {
                    int Subtrahend = 0;

                    for (int j = i + 1; j < Numerals.Length; j++)
                    {
                        if (Numerics[j] == Deltas[i])
                        {
                            Subtrahend = j;
                            break;
                        }
                    }

                    // An exact match ends the numeral with the pair, as 9 returns IX when checked
                    // at X.
                    if (Numerics[i] - Numerics[Subtrahend] == Number)
                    {
                        return Result + Numerals[Subtrahend] + Numerals[i];
                    }

                    // Otherwise the pair is written and the rest carries on: 49 becomes "XL",
                    // then "IX".
                    if (Numerics[i] - Numerics[Subtrahend] < Number)
                    {
                        Result += Numerals[Subtrahend].ToString() + Numerals[i];
                        Number -= Numerics[i] - Numerics[Subtrahend];
                    }
                }
            }

            return Result;
        }

        public string Index(int paragraph)
        {
            // With duplicate values the first position is used; for list 7, 9, 12 and paragraph 12
            // the position is 2.
            int Position = this.Paragraphs.IndexOf(paragraph);

            if (Position == -1)
            {
                throw new ApplicationDefinedException("DiffTool.Sequence.Index error code 0x1: Failed to get paragraph location.");
            }

            string Result = string.Empty;
            // Direction 0 counts from the front and any other value counts from the back, so
            // position 2 of 3 gives offset 0 and, with Start 1, number 1.
            int Offset = this.Descriptor.Direction == 0 ? Position : this.Paragraphs.Count - Position - 1;
            int Number = this.Descriptor.Start + Offset;

            // A Type outside 1 to 5 leaves the result empty.
            switch (this.Descriptor.Type)
            {
                case 1:
                    Result = Number.ToString();
                    break;

                case 2:
                    // The character code is 65 plus (Number - 1) modulo 26, repeated (Number - 1) /
                    // 26 + 1 times. Number 27 gives code 65, twice.
                    Result = new string(System.Convert.ToChar(65 + (Number - 1) % 26), (Number - 1) / 26 + 1);
                    break;

                case 3:
                    // Same scheme as case 2, counting from character code 97.
                    Result = new string(System.Convert.ToChar(97 + (Number - 1) % 26), (Number - 1) / 26 + 1);
                    break;

                case 4:
                    Result = this.Convert(Number);
                    break;

                case 5:
                    Result = this.Convert(Number).ToLower();
                    break;
            }

            return Result;
        }

        public string Format(string Index)
        {
            // Any Format other than 1 or 2 returns the index unchanged.
            switch (this.Descriptor.Format)
            {
                case 1:
                    Index += ".";
                    break;

                case 2:
                    Index = "(" + Index + ")";
                    break;
            }

            return Index;
        }

        public Sequence(ParagraphDescriptor Descriptor, List<int> Paragraphs)
        {
            this.Descriptor = Descriptor;
            this.Paragraphs = Paragraphs;
        }
    }
}
