/*
 * Enum listing five property value kinds: Double, Int, Bool, String, DateTime.
 */
#region Using Directives

using System;

#endregion

namespace i2.Notebook.NuGraph.Serialization
{
  public enum PropertyType
  {
    Double, Int, Bool, String, DateTime
  }
}
