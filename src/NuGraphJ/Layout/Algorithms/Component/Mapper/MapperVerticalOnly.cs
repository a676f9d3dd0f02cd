/*
 * Stacks components in a single column at x = 0, in input order, each directly below the one
 * before it. There is no spacing between components, and their widths do not affect placement.
 */
namespace i2.Notebook.NuGraphJ.Layout.Algorithms.Component.Mapper
{
    using System.Collections.Generic;

    public class MapperVerticalOnly<TMapping> : IComponentMapper<TMapping> where TMapping : class, IComponentMapping
    {
        private IComponentMappingFactory<TMapping> mMappingFactory;

        public MapperVerticalOnly(IComponentMappingFactory<TMapping> mappingFactory)
        {
            mMappingFactory = mappingFactory;
        }

        public TMapping Mapping(IEnumerable<IComponentInfo> compInfos)
        {
            TMapping mapping = mMappingFactory.CreateMapping();
            double y = 0.0;

            foreach (IComponentInfo ci in compInfos)
            {
                MappedComponentInfo mci = new MappedComponentInfo(0, y, ci);
                mapping.AddMappedComponent(mci);
                // The y offset builds up component heights, so heights 5 then 3 put the components
                // at y = 0 and y = 5.
                y += ci.Height;
            }
            return mapping;
        }
    }
}
