/*
 * Hands out consecutive int vertices from a per-instance counter that starts at 0.
 */
using System;

using i2.Notebook.NuGraph.Concepts;

namespace i2.Notebook.NuGraph.Representations
{
    /// <summary>
    /// 顶点工厂类，创建顶点的实例
    /// </summary>
    public sealed class IntVertexFactory : IVertexFactory<Int32>
    {
        /* 当前顶点序号 */
        private int current;

        /* 顶点工厂类构造函数 */
        public IntVertexFactory()
        {
            current = 0;
        }

        /* 创建顶点 */
        /// <summary>
        /// IVertexFactory接口成员
        /// </summary>
        public int CreateVertex()
        {
            // Post-increment returns the old value, so calls yield 0, 1, 2; past int.MaxValue,
            // unchecked arithmetic wraps negative.
            return current++;
        }
    }

}
