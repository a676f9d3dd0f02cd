/*
 * Pulls and pushes whole groups of vertices as units: vertices sharing a group id are gathered
 * into one group node, and groups are linked in an undirected meta graph wherever an edge of the
 * visited graph crosses between them. Init recomputes every group's bounding box and centre from
 * its members, then builds one force vector per group from spring attraction along meta edges and
 * repulsion between every pair of groups. GetForce then adds that same group vector to each member
 * item, so all members of a group get an identical push. Init must run before GetForce, because
 * GetForce only reads the group forces Init produced.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using i2.Notebook.NuGraphJ.Graphs.Concepts;
using i2.Notebook.NuGraphJ.Graphs.Representations;

namespace i2.Notebook.NuGraphJ.Layout.Algorithms.ForceDirected.Forces
{
    /// <summary>
    /// The group separation acts as both the spring rest length and the extra gap in the collision
    /// distance, on top of the two group radii.
    /// </summary>
    public class GroupMetaForce<TGraph, TVertex, TEdge> : Force
        where TGraph : IVertexListGraph<TVertex, TEdge>, IEdgeListGraph<TVertex, TEdge>
        where TEdge : IEdge<TVertex>
    {
        private TGraph mVisitedGraph;
        private IDictionary<TVertex, ForceItem> mVertexItems;
        /// <summary>
        /// Filled in BuildMetaGraph for every vertex's item; GetForce and GetVertexGroup fail for
        /// an item not in it.
        /// </summary>
        private Dictionary<ForceItem, Group> mItemGroups;
        /// <summary>
        /// Holds the same groups as the meta graph's vertices, in order of first appearance, so
        /// that Init can index pairs of groups.
        /// </summary>
        private List<Group> mAllGroups;
        private double mGroupSeparation;

        private UGraph<Group, Edge<Group>> mMetaGraph;
        private Random mRandom;

        public TGraph VisitedGraph
        {
            get { return mVisitedGraph; }
        }

        public IDictionary<TVertex, ForceItem> VertexItems
        {
            get { return mVertexItems; }
        }

        public double GroupSeparation
        {
            get { return mGroupSeparation; }
        }

        public GroupMetaForce(TGraph visitedGraph, IDictionary<TVertex, ForceItem> vertexItems,
           IDictionary<TVertex, string> vertexGroupIds, double groupSeparation)
        {
            mVisitedGraph = visitedGraph;
            mVertexItems = vertexItems;
            mGroupSeparation = groupSeparation;
            // A fixed seed makes the jitter for coincident groups repeat the same sequence on
            // every run with the same input.
            mRandom = new Random(12345678);

            BuildMetaGraph(vertexGroupIds);
        }

        public override void Init()
        {
            foreach (Group group in mMetaGraph.Vertices)
            {
                group.UpdateState();
            }

            foreach (Edge<Group> edge in mMetaGraph.Edges)
            {
                ComputeSpringAttraction(edge.Vertex1, edge.Vertex2);
            }

            // j < i visits each unordered pair of groups once and never pairs a group with itself.
            for (int i = 0; i < mAllGroups.Count; i++)
            {
                for (int j = 0; j < i; j++)
                {
                    ComputePairwiseRepulsion(mAllGroups[i], mAllGroups[j]);
                }
            }
        }

        public override void GetForce(ForceItem item)
        {
            Group group = mItemGroups[item];
            item.Force[0] += group.Force[0];
            item.Force[1] += group.Force[1];
        }

        private void ComputeSpringAttraction(Group group1, Group group2)
        {
            double size1 = ForceUtilities.HarelKorenRadius(group1.Size);
            double size2 = ForceUtilities.HarelKorenRadius(group2.Size);
            double springLength = mGroupSeparation;
            double dist = ForceUtilities.VecDist(group1.Location, group2.Location);
            // The pull grows with distance relative to the rest length plus radii; for example, if
            // the separation is 50 and both radii are 25, a distance of 200 gives x = 200 / 100 =
            // 2.
            double x = dist / (springLength + size1 + size2);
            // Each side is weighted by the other group's member count, so a group is pulled harder
            // towards a larger neighbour.
            double x1 = x * group2.Mass;
            double x2 = x * group1.Mass;

            for (int i = 0; i < 2; i++)
            {
                double diff = group2.Location[i] - group1.Location[i];
                // diff points from group1 to group2 and is not normalised, so the pull moves
                // group1 towards group2 and group2 back towards group1.
                group1.Force[i] += x1 * diff;
                group2.Force[i] -= x2 * diff;
            }
        }

        private void ComputePairwiseRepulsion(Group group1, Group group2)
        {
            int vecLen = 2;
            double[] diff = new double[vecLen];
            for (int i = 0; i < vecLen; i++)
            {
                diff[i] = group2.Location[i] - group1.Location[i];
            }
            double diffLen = ForceUtilities.VecLen(diff);
            // Two groups with the same centre have no direction to repel along, so a small random
            // offset within ±0.01 per axis stands in for diff.
            if (diffLen == 0d)
            {
                for (int i = 0; i < vecLen; i++)
                {
                    diff[i] = RandomDisplacement(0.01);
                }
                diffLen = ForceUtilities.VecLen(diff);
            }

            double size1 = ForceUtilities.HarelKorenRadius(group1.Size);
            double size2 = ForceUtilities.HarelKorenRadius(group2.Size);
            double collisionDist = GroupSeparation + size1 + size2;
            // Closer than the collision distance the ratio exceeds 1 and the Square branch is
            // used; farther apart the Cube branch is used, so the push falls off faster as the
            // groups separate.
            double x = diffLen < collisionDist ? ForceUtilities.Square(collisionDist / diffLen) : ForceUtilities.Cube(collisionDist / diffLen);

            double x1 = x * group2.Mass;
            double x2 = x * group1.Mass;
            for (int i = 0; i < vecLen; i++)
            {
                // The signs are the reverse of the spring's, pushing the two groups apart along
                // diff.
                group1.Force[i] -= x1 * diff[i];
                group2.Force[i] += x2 * diff[i];
            }
        }

        public double RandomDisplacement(double d)
        {
            // NextDouble lies in [0, 1), so the result lies in [-d, d).
            return d * (2.0 * mRandom.NextDouble() - 1.0);
        }

        private void BuildMetaGraph(IDictionary<TVertex, string> vertexGroupIds)
        {
            mMetaGraph = new UGraph<Group, Edge<Group>>(false);

            mAllGroups = new List<Group>();
            Dictionary<string, Group> groupsByIds = new Dictionary<string, Group>();
            mItemGroups = new Dictionary<ForceItem, Group>();

            // Each vertex must have an entry in both vertexGroupIds and the vertex item map; a
            // null group id is rejected by the Dictionary lookup.
            foreach (TVertex vertex in mVisitedGraph.Vertices)
            {
                // Vertex Group Operations
                string vertexGroupId = vertexGroupIds[vertex];
                Group vertexGroup = null ;
                // A group is created only when its first member is found, so every group has a
                // Mass of at least 1.
                if (!groupsByIds.TryGetValue(vertexGroupId, out vertexGroup))
                {
                    vertexGroup = new Group(vertexGroupId);
                    mMetaGraph.AddVertex(vertexGroup);
                    groupsByIds.Add(vertexGroupId, vertexGroup);
                    mAllGroups.Add(vertexGroup);
                }

                ForceItem vertexItem = mVertexItems[vertex];
                vertexGroup.AddMember(vertexItem);
                mItemGroups[vertexItem] = vertexGroup;
            }

            // Build Meta Graph edges
            foreach (TEdge edge in mVisitedGraph.Edges)
            {
                TVertex v1 = edge.Vertex1;
                Group vertex1Group = GetVertexGroup(v1);

                TVertex v2 = edge.Vertex2;
                Group vertex2Group = GetVertexGroup(v2);

                // Edges inside one group add no meta edge, and repeated crossings between the same
                // two groups add only one, because MetaEdgeExists is checked first.
                if (vertex1Group != vertex2Group && !MetaEdgeExists(vertex1Group, vertex2Group))
                {
                    mMetaGraph.AddEdge(new Edge<Group>(vertex1Group, vertex2Group));
                }
            }
        }

        /// <summary>
        /// Depends on mItemGroups, so it is valid only after the vertex loop in BuildMetaGraph has
        /// run.
        /// </summary>
        private Group GetVertexGroup(TVertex v)
        {
            ForceItem vItem = mVertexItems[v];
            Group vGroup = mItemGroups[vItem];
            return vGroup;
        }

        private bool MetaEdgeExists(Group group1, Group group2)
        {
            // Scans the incident edges of whichever group has the smaller degree; on a tie it
            // scans group2's edges.
            if (mMetaGraph.UDegree(group1) < mMetaGraph.UDegree(group2))
            {
                foreach (Edge<Group> uEdge in mMetaGraph.UEdges(group1))
                {
                    if (mMetaGraph.Opposite(uEdge, group1) == group2)
                    {
                        return true;
                    }
                }
            }
            else
            {
                foreach (Edge<Group> uEdge in mMetaGraph.UEdges(group2))
                {
                    if (mMetaGraph.Opposite(uEdge, group2) == group1)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Group
        /// </summary>
        private class Group
        {
            private String mID;
            private List<ForceItem> mMembers;

            public double[] Size;
            public double[] Location;
            public double[] Force;

            public Group(String id)
            {
                mID = id;
                mMembers = new List<ForceItem>();
                Size = new double[2];
                Location = new double[2];
                Force = new double[2];
            }

            public double Mass
            {
                get { return mMembers.Count; }
            }

            public void AddMember(ForceItem item)
            {
                mMembers.Add(item);
            }

            /// <summary>
            /// Also clears Force, so the attraction and repulsion totals in Init always start from
            /// zero.
            /// </summary>
            public void UpdateState()
            {
                NgRect bbox = NgRect.Empty;
                foreach (ForceItem item in mMembers)
                {
                    bbox.Union(GetBoundingBox(item));
                }
                Size[0] = bbox.Width;
                Size[1] = bbox.Height;
                // The group's location is the centre of the union of its members' boxes, not the
                // mean of their positions.
                Location[0] = (bbox.Left + bbox.Right) / 2.0;
                Location[1] = (bbox.Top + bbox.Bottom) / 2.0;
                Force[0] = Force[1] = 0d;
            }

            /// <summary>
            /// The item's Location is treated as its centre; for example, location (100, 50) with
            /// size (40, 20) gives a box at (80, 40) that is 40 wide and 20 high.
            /// </summary>
            private NgRect GetBoundingBox(ForceItem item)
            {
                double w = item.Size[0];
                double h = item.Size[1];
                double x = item.Location[0] - w / 2.0;
                double y = item.Location[1] - h / 2.0;
                NgRect rect = new NgRect(x, y, w, h);
                return rect;
            }
        }
    }
}
