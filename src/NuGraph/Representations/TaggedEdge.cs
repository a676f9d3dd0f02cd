/*
 * Extends Edge with a tag value that can be replaced later, and raises TagChanged whenever a set
 * changes the stored value.
 */
using System;

using i2.Notebook.NuGraph.Concepts;

namespace i2.Notebook.NuGraph.Representations
{
    /// <summary>
    /// 标记边类
    /// </summary>
    /// <typeparam name="TVertex">顶点的数据类型</typeparam>
    /// <typeparam name="TTag">标记的数据类型</typeparam>
    public class TaggedEdge<TVertex, TTag> : Edge<TVertex>, ITagged<TTag>
    {
        /* 存储边的标记 */
        private TTag mTag;

        //公开的接口

        /* 边的构造函数 */
        public TaggedEdge(TVertex v1, TVertex v2, TTag tag)
            : base(v1, v2)
        {
            // Assigned to the field directly, so construction never raises TagChanged; the
            // two-argument constructor stores default(TTag).
            mTag = tag;
        }

        /* 边的构造函数 */
        public TaggedEdge(TVertex v1, TVertex v2)
            : this(v1, v2, default(TTag))
        {
        }

        /* 标记被改变事件 */
        public event EventHandler TagChanged;

        /* 激发标记被改变事件 */
        protected virtual void OnTagChanged(EventArgs e)
        {
            EventHandler temp = TagChanged;
            if (temp != null) temp(this, e);
        }

        /* 标记属性，提供读写功能 */
        public TTag Tag
        {
            get
            {
                return mTag;
            }
            set
            {
                // Object.Equals tolerates null on either side, and setting an equal value, such as
                // 5 over 5, changes nothing and raises no event.
                if (!Object.Equals(mTag, value))
                {
                    mTag = value;
                    OnTagChanged(EventArgs.Empty);
                }
            }
        }
    }
}
