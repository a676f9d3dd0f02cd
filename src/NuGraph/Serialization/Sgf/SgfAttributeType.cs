#region Using Directives

using System;

#endregion

namespace i2.Notebook.NuGraph.Serialization.Sgf
{
  /// <summary>
  /// Describes a SGF attribute type.
  /// </summary>
  public enum SgfAttributeType
  {
    /// <summary>
    /// Double attribute.
    /// </summary>
    Double,

    /// <summary>
    /// Integer attribute.
    /// </summary>
    Integer,

    /// <summary>
    /// Boolean attribute.
    /// </summary>
    Boolean,

    /// <summary>
    /// String attribute.
    /// </summary>
    String
  }
}
