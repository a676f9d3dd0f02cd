/*
 * Two items joined by a spring. GetForce takes no item argument; it runs once per accumulation and
 * must add into both items' Force vectors itself.
 */
namespace i2.Notebook.NuGraphJ.Layout.Algorithms.ForceDirected.Forces {

    public abstract class Spring {
        private ForceItem item1;
        public ForceItem Item1 {
            get { return this.item1; }
        }

        private ForceItem item2;
        public ForceItem Item2 {
            get { return this.item2; }
        }

        public abstract void GetForce();

        protected Spring(ForceItem item1, ForceItem item2) {
            this.item1 = item1;
            this.item2 = item2;
        }
    }
}
