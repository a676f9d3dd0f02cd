/*
 * Static helpers that sort components tallest first and score a layout's width and height against
 * a target aspect ratio. Each AdjustedEfficiency overload ends in the four-argument form. The
 * shorter overloads pass -1 as the total area, so area is left out of the score.
 */
using System;
using System.Collections.Generic;

namespace i2.Notebook.NuGraph.Layout.Algorithms.Component.Mapper
{
	#region Utilities
	public static class MapperUtilities
	{
		public static IEnumerable<IComponentInfo> OrderComponentsHighestFirst(IEnumerable<IComponentInfo> compInfos)
		{
			List<IComponentInfo> output = new List<IComponentInfo>(compInfos);
			// Comparing y to x puts the tallest first. List.Sort is not stable, so components of
			// equal height may come out in any order.
			output.Sort(new Comparison<IComponentInfo>((x, y) => y.Height.CompareTo(x.Height)));
			return output;
		}

		#region Adjusted Efficiency

		public static double AdjustedEfficiency<TMapping>(TMapping mapping, double desiredAspectRatio) where TMapping : class, IComponentMapping
		{
			return AdjustedEfficiency(mapping.Width, mapping.Height, -1.0, desiredAspectRatio);
		}

		public static double AdjustedEfficiency<TMapping>(TMapping mapping, double totalAreaAllComponents, double desiredAspectRatio) where TMapping : class, IComponentMapping
		{
			return AdjustedEfficiency(mapping.Width, mapping.Height, totalAreaAllComponents, desiredAspectRatio);
		}

		public static double AdjustedEfficiency(double width, double height, double desiredAspectRatio)
		{
			return AdjustedEfficiency(width, height, -1.0, desiredAspectRatio);
		}

		public static double AdjustedEfficiency(double width, double height, double totalAreaAllComponents, double desiredAspectRatio)
		{
			double areaEfficiency;

			// When a total is given, area efficiency is the filled share of the box: 60 in 10x10
			// gives 0.6.
			if (totalAreaAllComponents >= 0)
			{
				areaEfficiency = totalAreaAllComponents / (width * height);
			}
			else
			{
				areaEfficiency = 1.0;
			}

			var actualAspectRatio = width / height;
			var aspectRatioEfficiency = actualAspectRatio / desiredAspectRatio;
			// Any deviation lowers the score. With width 20, height 10 and desired 1, the ratio is
			// 2, giving 1.0/2 = 0.5.
			var adjEfficiency = aspectRatioEfficiency < 1
				? areaEfficiency * aspectRatioEfficiency
				: areaEfficiency / aspectRatioEfficiency;

			return adjEfficiency;
		}

		public static double GetAspectRatioError(double actualAspectRatio, double desiredAspectRatio)
		{
			var aspectRatioEfficiency = 0.0;
			if (actualAspectRatio > desiredAspectRatio)
			{
				// The error is positive when too wide: 2 against 1 gives 0.5. Otherwise it is zero
				// or negative: 0.5 against 1 gives -0.5.
				aspectRatioEfficiency = 1 - desiredAspectRatio / actualAspectRatio;
			}
			else
			{
				aspectRatioEfficiency = actualAspectRatio / desiredAspectRatio - 1.0;
			}
			return aspectRatioEfficiency;
		}

		public static double GetAspectRatioEfficiency(double actualAspectRatio, double desiredAspectRatio)
		{
			var aspectRatioEfficiency = 0.0;
			if (actualAspectRatio > desiredAspectRatio)
			{
				aspectRatioEfficiency = desiredAspectRatio / actualAspectRatio;
			}
			else
			{
				aspectRatioEfficiency = actualAspectRatio / desiredAspectRatio;
			}
			return aspectRatioEfficiency;
		}
		#endregion
	}
	#endregion
}
