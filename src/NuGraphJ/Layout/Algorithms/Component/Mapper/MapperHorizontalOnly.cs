/*
 * Lays components left to right in a single row at y 0, in input order, each starting where the
 * previous one ends. With widths 5 and 3 the x positions are 0 and 5, and the next component would
 * start at 8.
 */
using System.Collections.Generic;

namespace i2.Notebook.NuGraphJ.Layout.Algorithms.Component.Mapper
{
    public class MapperHorizontalOnly<TMapping> : IComponentMapper<TMapping>
        where TMapping : class,IComponentMapping
    {
        private IComponentMappingFactory<TMapping> mMappingFactory;

        public MapperHorizontalOnly(IComponentMappingFactory<TMapping> mappingFactory)
        {
            mMappingFactory = mappingFactory;
        }
        

    #region IComponentMapper Members

        public TMapping Mapping(IEnumerable<IComponentInfo> compInfos)
        {
            TMapping mapping = mMappingFactory.CreateMapping();
            double x = 0;
            foreach (IComponentInfo compInfo in compInfos)
            {
                MappedComponentInfo mappedInfo = new MappedComponentInfo(x, 0, compInfo);
                mapping.AddMappedComponent(mappedInfo);
                x += compInfo.Width;
            }
            return mapping;
        }

        #endregion

    }
}
