namespace i2.Notebook.NuGraph
{
    /// <summary>
    /// Combines hash codes; the order of the arguments matters.
    /// </summary>
    public static class HashCodeCombiner
    {
        public static int Combine(int hash1, int hash2)
        {
            unchecked
            {
                return ((hash1 << 5) + hash1) ^ hash2;
            }
        }
    }
}
