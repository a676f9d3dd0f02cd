/*
 * Static helpers for the component mappers. One sorts components tallest first. Others score a
 * width and height by how close their aspect ratio is to a desired one, optionally scaled by how
 * much of the box the components fill. The aspect-ratio scores fold ratios above and below the
 * target into the same range, so a box twice too wide scores the same as one twice too tall.
 */
namespace i2.Notebook.NuGraphJ.Layout.Algorithms.Component.Mapper
{
    using System;
    using System.Collections.Generic;

    using i2.Notebook.NuGraphJ.Collections;

    public sealed class MapperUtilities
    {
        private class ComponentInfoHeightComparer : IComparer<IComponentInfo>
        {
            public ComponentInfoHeightComparer()
            {
            }

            /// <summary>
            /// Sorts in descending height by comparing y to x. If either argument is null, the
            /// property access throws, and the exception is swallowed so the pair counts as equal.
            /// </summary>
            public int Compare(IComponentInfo x, IComponentInfo y)
            {
                int result = 0;
                try
                {
                    result = y.Height.CompareTo(x.Height);
                }
                catch (Exception)
                {
                    result = 0;
                }
                return result;
            }
        }

        private MapperUtilities()
        {
        }

        /// <summary>
        /// The components will be listed in order of their height, from largest to smallest.
        /// </summary>
        public static IEnumerable<IComponentInfo> OrderComponentsHighestFirst(IEnumerable<IComponentInfo> compInfos)
        {
            // The public static entry point creates a private instance just to call the instance
            // method.
            MapperUtilities mu = new MapperUtilities();
            IEnumerable<IComponentInfo> coll = mu.OrderComponentsHighestFirst_Main(compInfos);
            return coll;
        }

        private IEnumerable<IComponentInfo> OrderComponentsHighestFirst_Main(IEnumerable<IComponentInfo> compInfos)
        {
            // Sorting a copy leaves the caller's sequence in its original order.
            List<IComponentInfo> compList = new List<IComponentInfo>(compInfos);
            NgList.Sort<IComponentInfo>(compList, new ComponentInfoHeightComparer());
            return compList;
        }

        public static double AdjustedEfficiency<TMapping>(TMapping mapping, double desiredAspectRatio) where TMapping : class, IComponentMapping
        {
            // Passing -1 as the total area means "no area given": the score then depends on aspect
            // ratio alone.
            return AdjustedEfficiency(mapping.Width, mapping.Height, -1, desiredAspectRatio);
        }

        public static double AdjustedEfficiency<TMapping>(TMapping mapping, double totalAreaAllComponents, double desiredAspectRatio) where TMapping : class, IComponentMapping
        {
            return AdjustedEfficiency(mapping.Width, mapping.Height, totalAreaAllComponents, desiredAspectRatio);
        }

        public static double AdjustedEfficiency(double width, double height, double desiredAspectRatio)
        {
            return AdjustedEfficiency(width, height, -1, desiredAspectRatio);
        }

        /// <summary>
        /// The score is rawEfficiency times a fold factor. rawEfficiency is 1.0 when the area is
        /// negative, or else the area divided by width times height. The fold factor is the
        /// actual-to-desired aspect ratio, or its inverse if that ratio is above 1. For example,
        /// 20x10 with desired ratio 1 gives 2, so the score is 0.5. With an area of 150,
        /// rawEfficiency is 150/200 = 0.75 and the score is 0.375.
        /// </summary>
        public static double AdjustedEfficiency(double width, double height, double totalAreaAllComponents, double desiredAspectRatio)
        {
            double rawEfficiency = totalAreaAllComponents < 0
                ? 1.0
                : totalAreaAllComponents / (width * height);
            double actualAspectRatio = width / height;

            double aspectRatioRatio = actualAspectRatio / desiredAspectRatio;

            double adjEfficiency;
            // Folding keeps the factor at or below 1, so a perfect aspect ratio scores
            // rawEfficiency exactly.
            adjEfficiency = aspectRatioRatio < 1.0
                ? rawEfficiency * aspectRatioRatio
                : rawEfficiency / aspectRatioRatio;

            return adjEfficiency;
        }

        /// <summary>
        /// Compute the relative error of  the actual aspect ratio compared
        /// to the desired aspect ratio.
        /// 0 means that the proper aspect ratio has been achieved.
        /// Positive results indicate that the actual aspect ratio is greater than the desired one.
        /// </summary>
        public static double GetAspectRatioError(double actualAspectRatio, double desiredAspectRatio)
        {
            // For example, with desired ratio 1, actual 2 gives 1 - 0.5 = 0.5 and actual 0.5 gives
            // -0.5. Equal ratios take the else branch and give 0.
            double error = 0.0;

            // If the actual is greater than the desired,
            // compute the error as being greater than 0
            if (actualAspectRatio > desiredAspectRatio)
            {
                error = 1 - desiredAspectRatio / actualAspectRatio;
            }
            else
            {
                error = actualAspectRatio / desiredAspectRatio - 1;
            }

            return error;
        }

        public static double GetAspectRatioEfficiency(double actualAspectRatio, double desiredAspectRatio)
        {
            double eff = 0.0;

            // This takes the same fold as AdjustedEfficiency without an area: actual 2 against
            // desired 1 gives 0.5, and equal ratios give 1.
            if (actualAspectRatio > desiredAspectRatio)
            {
                eff = desiredAspectRatio / actualAspectRatio;
            }
            else
            {
                eff = actualAspectRatio / desiredAspectRatio;
            }

            return eff;
        }
    }
}
