/*
 * Per-item force: Init runs once per accumulation pass, then GetForce adds into one item.
 */
namespace i2.Notebook.NuGraphJ.Layout.Algorithms.ForceDirected.Forces {

    public abstract class Force {
        public abstract void GetForce(ForceItem item);
        public virtual void Init() {
        }
    }
}
