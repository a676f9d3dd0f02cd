/*
 * Creates an empty ComponentMapping, so a mapper can build mappings without knowing the concrete
 * type.
 */
namespace i2.Notebook.NuGraphJ.Layout.Algorithms.Component.Mapper {
	public class ComponentMappingFactory : IComponentMappingFactory<ComponentMapping> {
		#region IComponentMappingFactory Members

		public ComponentMapping CreateMapping() {
			return new ComponentMapping();
		}

		#endregion
	}
}
