/*
 * Keeps attributes in the order they were added. That order matters because SgfDeserializer pairs
 * the nth attribute with the nth data field. Add accepts duplicate names. Name lookups scan the
 * list and return the first match, so a later attribute with the same name is never found by name.
 * Find and FindAll pass the predicate straight to the underlying list.
 */
using System;
using System.Collections.Generic;

namespace i2.Notebook.NuGraph.Serialization.Sgf
{
    public sealed class SgfAttributeList : IEnumerable<SgfAttribute>
    {
        private readonly List<SgfAttribute> mAttributeList;



        public int Count { get { return mAttributeList.Count; } }



        public SgfAttributeList()
        {
            mAttributeList = new List<SgfAttribute>();
        }


        public SgfAttributeList(int capacity)
        {
            mAttributeList = new List<SgfAttribute>(capacity);
        }






        /// <summary>
        /// The enumerator yields from the live list, so adding an attribute while enumerating
        /// throws InvalidOperationException.
        /// </summary>
        public IEnumerator<SgfAttribute> GetEnumerator()
        {
            foreach (SgfAttribute property in mAttributeList)
            {
                yield return property;
            }
        }


        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }


        public void Add(SgfAttribute attribute)
        {
            mAttributeList.Add(attribute);
        }


        public bool Contains(string name)
        {
            return TryGetAttribute(name, out var _);
        }


        /// <summary>
        /// Names are compared with ordinal string equality. The method returns false with a null
        /// attribute when no name matches.
        /// </summary>
        public bool TryGetAttribute(string name, out SgfAttribute attribute)
        {
            int pos = mAttributeList.FindIndex(p => p.Name == name);
            bool success = (pos >= 0);

            attribute = (success ? mAttributeList[pos] : null);
            return success;
        }


        /// <summary>
        /// Find returns null when nothing matches.
        /// </summary>
        public SgfAttribute Find(Predicate<SgfAttribute> predicate)
        {
            return mAttributeList.Find(predicate);
        }


        public List<SgfAttribute> FindAll(Predicate<SgfAttribute> predicate)
        {
            return mAttributeList.FindAll(predicate);
        }
    }
}
