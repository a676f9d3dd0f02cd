using System.Collections.Generic;

namespace i2.Notebook.NuGraph.Layout.Algorithms.Component.Mapper
{
	#region Vertical Only
	/// <summary>
	/// Vertical Only mapper
	/// </summary>
	/// <typeparam name="TMapping"></typeparam>
	public class MapperVerticalOnly<TMapping> : IComponentMapper<TMapping> where TMapping : class, IComponentMapping, new()
	{
		/// <summary>
		/// Vertical Only Mapper constructor
		/// </summary>
		public MapperVerticalOnly()
		{
		}

		/// <summary>
		/// Create a new mapping for the data contained in the <paramref name="compInfos"/> component info objects
		/// </summary>
		/// <param name="compInfos">Component info objects</param>
		/// <returns>A mapping for the <paramref name="compInfos"/> </returns>
		public TMapping Mapping(IEnumerable<IComponentInfo> compInfos)
		{
			var mapping = new TMapping();
			var runningY = 0.0;
			MappedComponentInfo mappedComponent;

			// Pieces are stacked in the order given, each one starting where the previous one
			// ends, all at x = 0. Example: heights 3 and 5 are placed at y = 0 and y = 3. An empty
			// input returns an empty mapping.
			foreach (var compInfo in compInfos)
			{
				mappedComponent = new MappedComponentInfo(0, runningY, compInfo);
				mapping.AddMappedComponent(mappedComponent);
				runningY += compInfo.Height;
			}
			return mapping;
		}
	}
	#endregion
}
