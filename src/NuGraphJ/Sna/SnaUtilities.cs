/*
 * Rescales centrality scores in place, over the given items, so that they sum to 1 or so that the
 * largest equals 1.
 */
using System;
using System.Collections.Generic;

namespace i2.Notebook.NuGraphJ.Sna
{
    public static class SnaUtilities
    {
        /// <summary>
        /// For example, scores 1 and 3 sum to 4 and become 0.25 and 0.75.
        /// </summary>
        public static void NormalizeToSum<TItem>(IDictionary<TItem, double> centralities, IEnumerable<TItem> items)
        {
            double total = 0;
            foreach (TItem item in items)
            {
                total += centralities[item];
            }
            NormalizeToValue<TItem>(centralities, items, total);
        }
        public static void NormalizeToMaximum<TItem>(IDictionary<TItem, double> centralities, IEnumerable<TItem> items)
        {
            // Starting at 0 means that when every score is 0 or negative, the maximum stays 0 and
            // no scaling happens.
            double maximum = 0;
            foreach (TItem item in items)
            {
                maximum = Math.Max(maximum, centralities[item]);
            }
            NormalizeToValue<TItem>(centralities, items, maximum);
        }
        public static void NormalizeToValue<TItem>(IDictionary<TItem, double> centralities, IEnumerable<TItem> items, double normalValue)
        {
            // A total or maximum of zero or less leaves every score unchanged, which avoids
            // dividing by zero.
            if (normalValue > 0)
            {
                double adjuster = 1.0 / normalValue;
                foreach (TItem item in items)
                {
                    centralities[item] *= adjuster;
                }
            }
        }
    }
}
