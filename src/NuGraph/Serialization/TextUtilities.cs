using System;
using System.Collections.Generic;

namespace i2.Notebook.NuGraph.Serialization 
{
	public static class TextUtilities 
	{
		/// <summary>
		/// Splits on the delimiter outside qualifier pairs; qualifiers stay in the pieces. A
		/// trailing delimiter yields an empty final piece, and an empty string gives no pieces.
		/// </summary>
		public static string[] Split(string expression, string delimiter, string qualifier, bool ignoreCase)
		{
			StringComparison stringComparison = (ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal);
			bool inQualifier = false;
			int startIndex = 0;

			List<string> strings = new List<string>();

			// Substring assumes single-character delimiter and qualifier; longer ones can read past
			// the end.
			for (int index = 0; index < expression.Length; index++)
			{
				if ((qualifier != null) && (string.Compare(expression.Substring(index, qualifier.Length), qualifier, stringComparison) == 0))
				{
				    inQualifier = !inQualifier;
				}
				else if ((!inQualifier) && (delimiter != null) && (string.Compare(expression.Substring(index, delimiter.Length), delimiter, stringComparison) == 0))
				{
				    strings.Add(expression.Substring(startIndex, index - startIndex));
				    // Assumes a one-character delimiter.
				    startIndex = index + 1;
				}
			}

			if (expression.Length > 0)
			{
				strings.Add(expression.Substring(startIndex, expression.Length - startIndex));
			}

			string[] strs = new string[strings.Count];
			strings.CopyTo(strs);

			return strs;
		}

		/// <summary>
		/// Removes one leading and one trailing double quote if present. Example: "abc" gives abc,
		/// and abc stays abc. A lone quote gives the empty string.
		/// </summary>
		public static string UnquoteString(string label)
		{
			int leftIndex = label.StartsWith("\"") ? 1 : 0;
			int rightIndex = (label.Length > leftIndex && label.EndsWith("\"")) ? label.Length - 2 : label.Length - 1;
			string retLabel = label.Substring(leftIndex, rightIndex - leftIndex + 1);

			return retLabel;
		}

		/// <summary>
		/// Inner double quotes are not escaped, so a label containing one cannot be unquoted back
		/// to itself.
		/// </summary>
		public static string QuoteString(string label)
		{
			string retLabel = "\"" + label + "\"";

			return retLabel;
		}
	}
}
