/*
 * A keyed list of GmpArtic values whose constructors only forward to NgKeyedList.
 */
using System.Collections.Generic;

namespace i2.Notebook.NuGraphJ.Graphs.Compatibility
{
   public class GmpArticList : i2.Notebook.NuGraphJ.Collections.NgKeyedList<GmpArtic>
   {
      public GmpArticList() : base() { }
      public GmpArticList(IEnumerable<GmpArtic> artics) : base(artics) { }
   }
}
