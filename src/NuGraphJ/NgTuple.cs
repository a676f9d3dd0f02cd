/*
 * Holds a pair that cannot be changed from outside: the private setters are only set by the
 * constructor, and the static Create infers both type arguments from its arguments.
 */
namespace i2.Notebook.NuGraphJ
{
    /// <summary>
    /// A pair of values.
    /// </summary>
    public class NgTuple<T1, T2>
    {
        public NgTuple(T1 item1, T2 item2)
        {
            Item1 = item1;
            Item2 = item2;
        }

        public T1 Item1 { get; private set; }

        public T2 Item2 { get; private set; }
    }

    public static class NgTuple
    {
        public static NgTuple<T1, T2> Create<T1, T2>(T1 item1, T2 item2)
        {
            return new NgTuple<T1, T2>(item1, item2);
        }
    }
}
