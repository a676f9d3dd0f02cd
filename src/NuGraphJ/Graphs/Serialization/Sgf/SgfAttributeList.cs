/*
 * Keeps SGF attributes in insertion order and answers lookups by exact, case-sensitive name or by
 * predicate, delegating the searches to NgList helpers. Adding never checks names, so several
 * attributes can share one.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using i2.Notebook.NuGraphJ.Collections;

namespace i2.Notebook.NuGraphJ.Graphs.Serialization.Sgf
{
    public sealed class SgfAttributeList : IEnumerable<SgfAttribute>
    {
        private readonly List<SgfAttribute> mAttributeList;

        public int Count
        {
            get { return mAttributeList.Count; }
        }

        public SgfAttributeList()
        {
            mAttributeList = new List<SgfAttribute>();
        }

        public SgfAttributeList(int capacity)
        {
            mAttributeList = new List<SgfAttribute>(capacity);
        }

        /// <summary>
        /// Enumeration follows insertion order, the order of AddAttribute calls.
        /// </summary>
        public IEnumerator<SgfAttribute> GetEnumerator()
        {
            return mAttributeList.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public void AddAttribute(SgfAttribute attribute)
        {
            mAttributeList.Add(attribute);
        }

        /// <summary>
        /// A negative index from NgList.FindIndex means no match; then attribute is null and the
        /// result is false.
        /// </summary>
        public bool TryGetAttribute(string name, out SgfAttribute attribute)
        {
            string nameFinal = name;
            int index =
                NgList.FindIndex(
                    mAttributeList,
                    p => p.Name == nameFinal);

            bool isFound = (index >= 0);
            attribute = isFound ? mAttributeList[index] : null;
            return isFound;
        }

        /// <summary>
        /// Built on TryGetAttribute, so it uses the same name comparison.
        /// </summary>
        public bool ContainsAttribute(string name)
        {
            SgfAttribute attribute;
            return TryGetAttribute(name, out attribute);
        }

        public SgfAttribute FindAttribute(Predicate<SgfAttribute> predicate)
        {
            return NgList.Find(mAttributeList, predicate);
        }


        public List<SgfAttribute> FindAllAttributes(Predicate<SgfAttribute> predicate)
        {
            return NgList.FindAll(mAttributeList, predicate);
        }
    }
}
