/*
 * Implements a set-like circular doubly linked list of Attributes. A list is a pointer to its head
 * element, and null means empty. Every operation takes the head and returns the possibly new head,
 * so callers must keep the returned value. Membership uses Equals on the stored values, so boxed
 * ints match by value while arrays match only by reference.
 */
using System;

namespace i2.Notebook.NuGraphJ.Graphs.Algorithms.Utilities.NetworkSimplex
{
    class Dlist
    {
        public Dlist pre;
        public Dlist suc;
        public Attributes attrs;
        public string key;


        /// <summary>
        /// Make a new ListDlist-element with the argument Attributes as its info.
        /// </summary>
        public static Dlist new_dlist(Attributes attrs)
        {
            Dlist r = new Dlist();
            r.attrs = attrs;
            // A new element is a one-element ring linked to itself, so it is a valid list on its
            // own.
            r.suc = r;
            r.pre = r;
            return r;
        }

        /// <summary>
        /// Add immediately the element with the Attributes in the first argument
        /// at the front of the list in the second argument.
        /// </summary>
        public static Dlist add_immediately_to_dlist(Dlist slist, Attributes attrs)
        {
            Dlist p = new_dlist(attrs);
            if (slist != null)
            {
                // The element goes between the head's predecessor and the head, which makes it
                // last in ring order while the head is unchanged. For example, adding C to A,B
                // gives A,B,C.
                p.suc = slist;
                p.pre = slist.pre;
                p.suc.pre = p;
                p.pre.suc = p;
            }
            else
                slist = p;
            return slist;
        }

        /// <summary>
        /// Add the element with the Attributes in the first argument to the front of the
        /// list in the second argument (if the Attributes where not already in the list).
        /// </summary>
        public static Dlist add_to_dlist(Dlist slist, Attributes attrs)
        {
            // The lookup scans the whole list, so each add is linear in the list size. A duplicate
            // value leaves the list as it was.
            if (contains_dlist_element(slist, attrs) == null)
                return add_immediately_to_dlist(slist, attrs);
            else
                return slist;
        }


        /// <summary>
        /// Subtract immediately the elemnt in the first argument from the list in the
        /// second argument.
        /// </summary>
        public static Dlist subtract_immediately_from_dlist(Dlist slist, Dlist g)
        {
            if (g != null)
            {
                // g must be an element of slist. A head that links to itself is the only element,
                // so removing it leaves null.
                if (slist.suc == slist)
                    slist = null;
                else if (g == slist)
                {
                    // Removing the head moves the head to its successor, so removing A from A,B,C
                    // returns B,C headed by B.
                    slist.suc.pre = slist.pre;
                    slist.pre.suc = slist.suc;
                    slist = slist.suc;
                }
                else
                {
                    // Any other element is unlinked from its neighbours and the head stays the
                    // same. The removed element keeps its own pre and suc links.
                    g.pre.suc = g.suc;
                    g.suc.pre = g.pre;
                }
            }
            return slist;
        }

        /// <summary>
        /// Subtract the element with the Attributes in the first argument from the list in the
        /// second argument.
        /// </summary>
        public static Dlist subtract_from_dlist(Dlist slist, Attributes attrs)
        {
            Dlist d = contains_dlist_element(slist, attrs);
            if(d != null)
                return subtract_immediately_from_dlist(slist, d);
            else
                return slist;
        }

        /// <summary>
        /// Returns the element with the Attributes in the first argument if the dlist
        /// in the second argument contains it, otherwise null.
        /// </summary>
        public static Dlist contains_dlist_element(Dlist slist, Attributes attrs)
        {
            Dlist help;

            if ((help = slist) != null)
            {
                do
                {
                    // Returns the first element, counting from the head, whose value Equals the
                    // searched value.
                    if (help.attrs.value.Equals(attrs.value))
                        return help;
                } while ((help = help.suc) != slist);
            }
            return null;
        }


        /// <summary>
        /// Returns true if there is a common element of the two lists, otherwise false.
        /// </summary>
        public static bool dlist_intersects_dlist(Dlist slist1, Dlist slist2)
        {
            Dlist help;

            if (slist1 == null || slist2 == null)
            {
                return false;
            }
            if ((help = slist1) != null)
            {
                do
                {
                    // Each element of the first list is looked up in the second, which in the
                    // worst case costs the product of the two sizes.
                    if (contains_dlist_element(slist2, help.attrs) != null)
                        return true;
                } while ((help = help.suc) != slist1);
            }
            if ((help = slist2) != null)
            {
                do
                {
                    if (contains_dlist_element(slist1, help.attrs) != null)
                        return true;
                } while ((help = help.suc) != slist2);
            }
            return false;
        }


        /// <summary>
        /// Return the number of elements of type ListDlist
        /// in the argument list.
        /// </summary>
        public static int size_of_dlist(Dlist slist)
        {
            Dlist help;
            int size = 0;
            if ((help = slist) != null)
            {
                do
                {
                    // Adds one per element until the walk returns to the head; an empty list gives
                    // 0.
                    size = size + 1;
                } while ((help = help.suc) != slist);
            }
            return size;
        }

    }
}
