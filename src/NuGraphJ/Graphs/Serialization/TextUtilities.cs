/*
 * Provides the quote-aware splitting and the quoting that the SGF reader and writer use.
 * QuoteString and UnquoteString work as a pair on a single surrounding double quote. Split scans
 * character by character and keeps the qualifiers in its output, leaving their removal to
 * UnquoteString.
 */
using System.Collections.Generic;

namespace i2.Notebook.NuGraphJ.Graphs.Serialization
{
    /// <summary>
    /// Provides string tokenization and quoting functions.
    /// </summary>
    public static class TextUtilities
    {
        /// <summary>
        /// Splits on the delimiter except inside text between qualifier occurrences, which toggle
        /// the quoted state. Both strings are matched at each index as a string of their own
        /// length. A trailing delimiter yields an empty last token, and an empty string none.
        /// </summary>
        public static string[] Split(string expression, string delimiter,
            string qualifier, bool ignoreCase)
        {
            bool inQualifier = false;
            int beginIndex = 0;
            List<string> strings = new List<string>();

            for (int index = 0; index < expression.Length; index++)
            {

                // Trace for "a,b",c: the quote at index 0 enters quoted mode, the comma at 2 is
                // skipped, and the quote at 4 leaves quoted mode. The comma at 5 cuts "a,b" and
                // sets beginIndex to 6, and the tail c is added after the loop.
                if ((qualifier != null) && CompareStrings(
                    expression.Substring(index,
                    qualifier.Length), qualifier, ignoreCase) == 0)
                {
                    inQualifier = !inQualifier;
                }
                else if (!inQualifier && (delimiter != null))
                {
                    if (CompareStrings(expression.Substring(index,
                        delimiter.Length), delimiter, ignoreCase) == 0)
                    {
                        strings.Add(expression.Substring(beginIndex,
                            index - beginIndex));
                        // Moving one past the index skips the delimiter character itself.
                        beginIndex = index + 1;
                    }
                }
            }

            if (expression.Length > 0)
            {
                strings.Add(expression.Substring(beginIndex,
                    expression.Length - beginIndex));
            }

            string[] results = new string[strings.Count];
            strings.CopyTo(results, 0);
            return results;
        }

        public static string[] Split(string expression, char[] delimiterChars)
        {
            // Unlike the other overload, this one has no quote awareness, so a delimiter inside
            // quotes still splits the text.
            string[] tokens = expression.Split(delimiterChars);
            for (int i = 0; i < tokens.Length; i++)
            {
                tokens[i] = TextUtilities.UnquoteString(tokens[i].Trim());
            }

            return tokens;
        }

        public static string UnquoteString(string label)
        {
            int startPos = (label.StartsWith("\"")) ? 1 : 0;
            // Each end is stripped only if it is a quote: "abc" and abc both give abc, "abc also
            // gives abc, and an empty string stays empty.
            int endPos = (label.Length > startPos && label.EndsWith("\"")) ? label.Length - 2 : label.Length - 1;
            string strFix = label.Substring(startPos, endPos - startPos + 1);

            return strFix;
        }

        public static string QuoteString(string label)
        {
            string strFix = "\"" + label + "\"";

            return strFix;
        }

        public static int CompareStrings(string s1, string s2, bool ignoreCase)
        {
            return (string.Compare(s1, s2, ignoreCase));
        }
    }
}
