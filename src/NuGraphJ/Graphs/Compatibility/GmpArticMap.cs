/*
 * A dictionary-based property map keyed by GmpArtic. Its constructors forward to NgPropertyMap,
 * which seeds every given key with defaultValue and can presize to capacity.
 */
using System.Collections.Generic;
using i2.Notebook.NuGraphJ.Collections;

namespace i2.Notebook.NuGraphJ.Graphs.Compatibility
{
   public class GmpArticMap<TValue> : NgPropertyMap<GmpArtic, TValue>
   {
      public GmpArticMap() : base() { }
      public GmpArticMap(IEnumerable<GmpArtic> keys, TValue defaultValue) : base(keys, defaultValue) { }
      public GmpArticMap(IEnumerable<GmpArtic> keys, TValue defaultValue, int capacity) 
         : base(keys, defaultValue, capacity) { }
   }
}
