using System.Collections.Generic;

namespace i2.Notebook.NuGraph.Layout.Algorithms.Component.Mapper
{
  /// <summary>
  /// Provides geometry information about a drawn connected components.
  /// </summary>
  public interface IComponentInfo
  {
    /// <summary>
    /// Width of the drawn component.
    /// </summary>
    double Width { get; }
    double Height { get; }
  }

  /// <summary>
  /// Maps component geometry information into another spatial (algorithmic) context.
  /// </summary>
  /// <typeparam name="TMapping"></typeparam>
  public interface IComponentMapper<TMapping> where TMapping : class, IComponentMapping, new()
  {
    /// <summary>
    /// Places the given components into a single mapping. Each input becomes one entry in
    /// MappedComponents.
    /// </summary>
    TMapping Mapping(IEnumerable<IComponentInfo> compInfos);
  }

  /// <summary>
  /// An algorithmic mapping of drawn connected components.
  /// </summary>
  public interface IComponentMapping
  {
    /// <summary>
    /// Overall extent of the mapping after all components have been placed.
    /// </summary>
    double Width { get; }
    double Height { get; }
    double Area { get; }
    /// <summary>
    /// Relation of Width to Height. For example, a width of 200 and a height of 100 gives 2.0.
    /// </summary>
    double AspectRatio { get; }

    /// <summary>
    /// List of placed components. AddMappedComponent is the intended way to add entries.
    /// </summary>
    List<IMappedComponentInfo> MappedComponents { get; }
    void AddMappedComponent(IMappedComponentInfo mappedComponent);
  }
  
  /// <summary>
  /// A part of a component mapping, specifies geometry information and
  /// location information.
  /// </summary> 
  public interface IMappedComponentInfo
  {
    /// <summary>
    /// Position of the component inside the mapping.
    /// </summary>
    double X { get; }
    double Y { get; }
    IComponentInfo ComponentInfo { get; }
  }
}
