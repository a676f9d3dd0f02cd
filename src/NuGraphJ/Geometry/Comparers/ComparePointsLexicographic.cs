using System;
using System.Collections.Generic;

namespace i2.Notebook.NuGraphJ.Geometry.Comparers
{
    /// <summary>
    /// Compares two NgPoints against each other.
    /// </summary>
    public class ComparePointsLexicographic : IComparer<NgPoint>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ComparePointsLexicographic"/> class.
        /// </summary>
        public ComparePointsLexicographic()
        {
        }

        /// <summary>
        /// Compares a pair of NgPoints for an in-place sorting algorthm
        /// </summary>
        /// <param name="p1">The first point.</param>
        /// <param name="p2">The second point.</param>
        /// <returns></returns>
        public int Compare(NgPoint p1, NgPoint p2)
        {
            // Points equal in both X and Y compare as 0, so sorting keeps no defined order between
            // duplicates.
            int result = 0;

            try
            {
                // X is compared first and Y only breaks ties, which gives the left-to-right,
                // bottom-to-top order the hull algorithm expects.
                if (p1.X < p2.X)
                {
                    result = -1;
                }
                else if (p1.X > p2.X)
                {
                    result = 1;
                }
                else
                {
                    if (p1.Y < p2.Y)
                    {
                        result = -1;
                    }
                    else if (p1.Y > p2.Y)
                    {
                        result = 1;
                    }
                }
            }
            catch (Exception ex)
            {
                string msg = ex.Message;
                result = 0;
            }

            return result;
        }
    }
}
