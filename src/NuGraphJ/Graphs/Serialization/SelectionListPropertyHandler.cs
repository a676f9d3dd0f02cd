/*
 * Exposes membership in a caller-supplied list as a boolean property, so serializers can read and
 * write selection state through the common PropertyHandler interface.
 */
using System;
using System.Collections.Generic;

using i2.Notebook.NuGraphJ.Collections;

namespace i2.Notebook.NuGraphJ.Graphs.Serialization
{
    public sealed class SelectionListPropertyHandler<TItem> : PropertyHandler<TItem>
    {
        #region Private fields

        private readonly List<TItem> mSelectionList;

        #endregion

        public SelectionListPropertyHandler(string name, List<TItem> selectionList)
            : base(name, (NgTryFunc<TItem, bool>)null, null, false)
        {
            this.mSelectionList = selectionList;

            // Reading always succeeds and reports whether the item is in the list, found by a
            // linear search.
            NgTryFunc<TItem, bool> getTryFunc = (TItem v, out bool selected) =>
                {
                    selected = mSelectionList.Contains(v);
                    return true;
                };

            // Setting true appends the item, so setting it twice adds it twice. Setting false
            // leaves the list unchanged.
            Action<TItem, bool> setAction = (TItem v, bool vertexSelected) =>
                {
                    if (vertexSelected)
                    {
                        mSelectionList.Add(v);
                    }
                };

            this.InstallBooleanHandlers(getTryFunc, setAction);
        }
    }
}
