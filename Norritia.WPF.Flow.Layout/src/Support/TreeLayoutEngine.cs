/*
 * Computes node positions for a rooted tree, drawn either layered or radially, and hands them to
 * LayoutState.Arrange. Create stores the parameters in static fields. BuildTree then turns the
 * nodes and links into TreeVertex records held in _vertices and _root, and one placement routine
 * fills each vertex's Center. Layered placement runs FirstWalk, which uses Apportion, MoveSubtree
 * and ExecuteShifts, and then SecondWalk; radial placement runs CountLeaves and then PlaceWedge.
 * All working state is static, so every call to Create rebuilds it and replaces what the previous
 * call left.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Norritia.WPF.Flow;
using System.Windows;
using Norritia.WPF.Flow.Layout;

namespace Support
{
    /// <summary>
    /// Tree layout method -- rooted trees, layered (tidy tree) or radial
    /// </summary>
    internal static partial class TreeLayoutEngine
    {
        /// <summary>
        /// State of one tree node. Prelim, Modifier, Shift, Change, Thread and Ancestor are the
        /// working values of the tidy tree placement.
        /// </summary>
        private class TreeVertex
        {
            /// <summary>
            /// The diagram node this vertex stands for; its Size is read once in BuildTree to fill
            /// BoxSize.
            /// </summary>
            internal Node Node;
            /// <summary>
            /// The link from the parent to this node, null only for the root; Create passes these
            /// links on with empty routes.
            /// </summary>
            internal Link ParentLink;
            /// <summary>
            /// Parent vertex, null for the root; BuildTree checks it before assigning, which is how
            /// a node with two incoming links is detected.
            /// </summary>
            internal TreeLayoutEngine.TreeVertex Parent;
            /// <summary>
            /// Children in the order their links were enumerated, which fixes the left-to-right
            /// order in the layered drawing and the angular order in the radial one.
            /// </summary>
            internal List<TreeLayoutEngine.TreeVertex> Children = new List<TreeLayoutEngine.TreeVertex>();
            /// <summary>
            /// Index among the children of the parent.
            /// </summary>
            internal Int32 Number;
            /// <summary>
            /// Distance from the root in edges, set during the reachability walk in BuildTree; it
            /// selects the layer row and the circle radius.
            /// </summary>
            internal Int32 Depth;
            /// <summary>
            /// Leaf count of the subtree, 1 for a leaf, filled by CountLeaves and used only by the
            /// radial drawing to size wedges.
            /// </summary>
            internal Int32 Leaves;
            /// <summary>
            /// Box size from LayoutState.LogicalSize for the current orientation; Width is the
            /// spacing along a layer and Height the extent across it.
            /// </summary>
            internal Size BoxSize = new Size(0.0, 0.0);

            /// <summary>
            /// Preliminary coordinate along the layer relative to the parent's frame; the final
            /// value adds the Modifier of every ancestor.
            /// </summary>
            internal double Prelim;
            /// <summary>
            /// Amount added to the coordinates of all descendants in SecondWalk, so a whole subtree
            /// moves by changing one number.
            /// </summary>
            internal double Modifier;
            /// <summary>
            /// Shift and Change hold moves that MoveSubtree records and ExecuteShifts later spreads
            /// over the siblings in between.
            /// </summary>
            internal double Shift;
            internal double Change;
            /// <summary>
            /// For a vertex that ends a contour, the next vertex on that contour one level down;
            /// NextLeft and NextRight follow it when there are no children.
            /// </summary>
            internal TreeLayoutEngine.TreeVertex Thread;
            /// <summary>
            /// Starts as the vertex itself; Apportion sets it on right-contour vertices to the
            /// sibling subtree they currently belong to.
            /// </summary>
            internal TreeLayoutEngine.TreeVertex Ancestor;

            /// <summary>
            /// Final centre, with X along the layer and Y across it; Create turns it into a
            /// rectangle of BoxSize around this point.
            /// </summary>
            internal Point Center = new Point(0.0, 0.0);

            public TreeVertex()
            {
            }
        };

        // Constants
        private const double DefaultMarginSize = 20.0;
        private const double DefaultLayerDistance = 50.0;
        private const double DefaultVertexDistance = 50.0;

        // Layout parameters
        private static Orientation _orientation = Orientation.North;
        /// <summary>
        /// Overwritten by every full Create call; these initial values only stand until the first
        /// call.
        /// </summary>
        private static TreeDrawingStyle _drawingStyle = TreeDrawingStyle.Layered;
        private static double _layerDistance = DefaultLayerDistance;
        private static double _vertexDistance = DefaultVertexDistance;
        private static Size _marginSize = new Size(DefaultMarginSize, DefaultMarginSize);

        // Local variable
        private static List<TreeLayoutEngine.TreeVertex> _vertices = new List<TreeLayoutEngine.TreeVertex>();
        /// <summary>
        /// Vertex without a parent, found by BuildTree; it stays null after BuildTree only when
        /// there are no nodes.
        /// </summary>
        private static TreeLayoutEngine.TreeVertex _root = null;

        /// <summary>
        /// Tree layout with the default distances.
        /// </summary>
        /// <param name="addflow">Add flow instance</param>
        internal static void Create(AddFlow addflow)
        {
            TreeLayoutEngine.Create(addflow, DefaultLayerDistance, DefaultVertexDistance);
        }

        /// <summary>
        /// Layered tree layout, North orientation, default margins.
        /// </summary>
        /// <param name="addflow">Add flow instance</param>
        /// <param name="layerDistance">Distance between layers</param>
        /// <param name="vertexDistance">Distance between vertices in the same layer</param>
        internal static void Create(AddFlow addflow, double layerDistance, double vertexDistance)
        {
            TreeLayoutEngine.Create(addflow, layerDistance, vertexDistance, TreeDrawingStyle.Layered, Orientation.North, new Size(DefaultMarginSize, DefaultMarginSize));
        }

        /// <summary>
        /// Tree layout. The nodes and links must form one rooted tree: one node without incoming
        /// link, every other node with exactly one, all reachable from the root.
        /// </summary>
        /// <param name="addflow">Add flow instance</param>
        /// <param name="layerDistance">Distance between different layers</param>
        /// <param name="vertexDistance">Distance between different tree nodes</param>
        /// <param name="drawingStyle">Layered (tidy tree) or Radial (root in the centre)</param>
        /// <param name="orientation">Side of the root in the layered drawing</param>
        /// <param name="marginSize">Margin size for the drawing</param>
        internal static void Create(AddFlow addflow, double layerDistance, double vertexDistance, TreeDrawingStyle drawingStyle, Orientation orientation, Size marginSize)
        {
            if (addflow == null)
                throw new ArgumentNullException("addflow");
            // The checks run before any static field is written, so if one throws, the previous
            // settings stay in place.
            LayoutState.CheckDistances(layerDistance, vertexDistance);
            LayoutState.CheckMargin(marginSize);

            _layerDistance = layerDistance;
            _vertexDistance = vertexDistance;
            _drawingStyle = drawingStyle;
            _orientation = orientation;
            _marginSize = marginSize;

            // BuildTree needs _orientation already set, because it takes the box sizes for that
            // orientation.
            TreeLayoutEngine.BuildTree(addflow);
            if (_root == null)
                return;

            // Any style other than Radial falls through to the layered placement.
            if (_drawingStyle == TreeDrawingStyle.Radial)
                TreeLayoutEngine.PlaceRadial();
            else
                TreeLayoutEngine.PlaceLayered();

            // The four lists are parallel: nodes and rects match by index, as do links and routes,
            // all in the order of _vertices; the root adds no link.
            List<Node> nodes = new List<Node>();
            List<Rect> rects = new List<Rect>();
            List<Link> links = new List<Link>();
            List<List<Point>> routes = new List<List<Point>>();
            foreach (TreeLayoutEngine.TreeVertex vertex in _vertices)
            {
                nodes.Add(vertex.Node);
                // Center is the box centre, so the corner lies half a box to the left and above
                // it: centre (100, 50) with a 40 by 20 box gives Rect(80, 40, 40, 20).
                rects.Add(new Rect(vertex.Center.X - vertex.BoxSize.Width / 2.0, vertex.Center.Y - vertex.BoxSize.Height / 2.0, vertex.BoxSize.Width, vertex.BoxSize.Height));
                if (vertex.ParentLink != null)
                {
                    links.Add(vertex.ParentLink);
                    // Each tree link gets an empty point list.
                    routes.Add(new List<Point>());
                }
            }
            LayoutState.Arrange(nodes, rects, links, routes, _orientation, _marginSize);
        }

        /// <summary>
        /// Builds the tree from the links (children in the order of the links) and throws the
        /// RootedTree message when the graph is not a rooted tree.
        /// </summary>
        private static void BuildTree(AddFlow addflow)
        {
            // Fresh lists on every call, so vertices from an earlier layout never carry over.
            _vertices = new List<TreeLayoutEngine.TreeVertex>();
            _root = null;
            Dictionary<Node, TreeLayoutEngine.TreeVertex> map = new Dictionary<Node, TreeLayoutEngine.TreeVertex>();
            foreach (Node node in addflow.Items.OfType<Node>())
            {
                TreeLayoutEngine.TreeVertex vertex = new TreeLayoutEngine.TreeVertex();
                vertex.Node = node;
                vertex.BoxSize = LayoutState.LogicalSize(node.Size, _orientation);
                // Each vertex starts as its own ancestor, which Apportion relies on before any
                // contour walk has set it.
                vertex.Ancestor = vertex;
                _vertices.Add(vertex);
                map[node] = vertex;
            }
            // With no nodes, _root stays null and Create returns without error.
            if (_vertices.Count == 0)
                return;
            foreach (Link link in addflow.Items.OfType<Link>())
            {
                // Links with a missing end, or with an end not among the nodes, are skipped rather
                // than rejected.
                if (link.Org == null || link.Dst == null || !map.ContainsKey(link.Org) || !map.ContainsKey(link.Dst))
                    continue;
                TreeLayoutEngine.TreeVertex parent = map[link.Org];
                TreeLayoutEngine.TreeVertex child = map[link.Dst];
                // A self-loop, or a second link into a node that already has a parent, means the
                // graph cannot be a rooted tree.
                if (parent == child || child.Parent != null)
                    throw new ArgumentException(Resources2.RootedTree);
                child.Parent = parent;
                child.ParentLink = link;
                // Number is taken before the add, so the first child is 0 and Apportion can find
                // left siblings by index.
                child.Number = parent.Children.Count;
                parent.Children.Add(child);
            }
            foreach (TreeLayoutEngine.TreeVertex vertex in _vertices)
            {
                // Exactly one vertex may lack a parent; two such vertices form a forest, and none
                // means every node lies on a cycle.
                if (vertex.Parent == null)
                {
                    if (_root != null)
                        throw new ArgumentException(Resources2.RootedTree);
                    _root = vertex;
                }
            }
            if (_root == null)
                throw new ArgumentException(Resources2.RootedTree);

            // Every node must be reached from the root; a cycle apart from the root is not.
            Int32 reached = 0;
            // Each node has at most one parent here, so the walk visits every reachable vertex
            // once. Nodes on a cycle that avoids the root all have parents yet are never reached,
            // so the count falls short.
            Stack<TreeLayoutEngine.TreeVertex> stack = new Stack<TreeLayoutEngine.TreeVertex>();
            stack.Push(_root);
            while (stack.Count > 0)
            {
                TreeLayoutEngine.TreeVertex vertex = stack.Pop();
                reached++;
                // A parent is always popped before its children are pushed, so its Depth is
                // already set when a child reads it.
                vertex.Depth = (vertex.Parent == null) ? 0 : vertex.Parent.Depth + 1;
                foreach (TreeLayoutEngine.TreeVertex child in vertex.Children)
                    stack.Push(child);
            }
            if (reached != _vertices.Count)
                throw new ArgumentException(Resources2.RootedTree);
        }

        /// <summary>
        /// Tidy tree (Walker's algorithm in linear time): each subtree is placed as a rigid unit,
        /// parents are centred over their children, and neighbouring contours keep the vertex
        /// distance. Each layer is as high as its highest node.
        /// </summary>
        private static void PlaceLayered()
        {
            // FirstWalk gives positions relative to each parent; starting SecondWalk at minus the
            // root's Prelim puts the root at X = 0.
            TreeLayoutEngine.FirstWalk(_root);
            TreeLayoutEngine.SecondWalk(_root, -_root.Prelim);

            // Rows are spaced by the tallest box in each layer: heights 30 and 40 with layer
            // distance 50 give centres 15 and 80 + 20 = 100.
            Int32 depthCount = _vertices.Max(v => v.Depth) + 1;
            double[] heights = new double[depthCount];
            foreach (TreeLayoutEngine.TreeVertex vertex in _vertices)
                heights[vertex.Depth] = Math.Max(heights[vertex.Depth], vertex.BoxSize.Height);
            double[] centers = new double[depthCount];
            double offset = 0.0;
            for (Int32 i = 0; i < depthCount; i++)
            {
                centers[i] = offset + heights[i] / 2.0;
                offset += heights[i] + _layerDistance;
            }
            foreach (TreeLayoutEngine.TreeVertex vertex in _vertices)
                vertex.Center.Y = centers[vertex.Depth];
        }

        /// <summary>
        /// Minimum centre-to-centre gap between two neighbours: half of each width plus the vertex
        /// distance, so widths 40 and 60 with distance 50 give 100.
        /// </summary>
        private static double Distance(TreeLayoutEngine.TreeVertex left, TreeLayoutEngine.TreeVertex right)
        {
            return (left.BoxSize.Width + right.BoxSize.Width) / 2.0 + _vertexDistance;
        }

        /// <summary>
        /// Post-order pass: the children are placed first, then each child's subtree is pushed
        /// clear of its left siblings, and finally the parent is centred over its first and last
        /// child.
        /// </summary>
        private static void FirstWalk(TreeLayoutEngine.TreeVertex vertex)
        {
            TreeLayoutEngine.TreeVertex leftSibling = (vertex.Number > 0) ? vertex.Parent.Children[vertex.Number - 1] : null;
            if (vertex.Children.Count == 0)
            {
                // A leaf sits just right of its left sibling, or at 0 when it is the first child.
                vertex.Prelim = (leftSibling != null) ? leftSibling.Prelim + TreeLayoutEngine.Distance(leftSibling, vertex) : 0.0;
                return;
            }
            TreeLayoutEngine.TreeVertex defaultAncestor = vertex.Children[0];
            foreach (TreeLayoutEngine.TreeVertex child in vertex.Children)
            {
                TreeLayoutEngine.FirstWalk(child);
                defaultAncestor = TreeLayoutEngine.Apportion(child, defaultAncestor);
            }
            TreeLayoutEngine.ExecuteShifts(vertex);
            // Midpoint of the outer children: Prelim values 0 and 120 give 60.
            double middle = (vertex.Children[0].Prelim + vertex.Children[vertex.Children.Count - 1].Prelim) / 2.0;
            if (leftSibling != null)
            {
                vertex.Prelim = leftSibling.Prelim + TreeLayoutEngine.Distance(leftSibling, vertex);
                // A vertex with a left sibling keeps its place beside that sibling, and Modifier
                // moves its whole subtree so the children stay centred under it: Prelim 200 over a
                // middle of 60 gives Modifier 140.
                vertex.Modifier = vertex.Prelim - middle;
            }
            else
                vertex.Prelim = middle;
        }

        /// <summary>
        /// Next vertex on the left contour one level down: the first child, or the thread for a
        /// leaf; null ends the contour.
        /// </summary>
        private static TreeLayoutEngine.TreeVertex NextLeft(TreeLayoutEngine.TreeVertex vertex)
        {
            return (vertex.Children.Count > 0) ? vertex.Children[0] : vertex.Thread;
        }

        /// <summary>
        /// Same walk for the right contour, using the last child.
        /// </summary>
        private static TreeLayoutEngine.TreeVertex NextRight(TreeLayoutEngine.TreeVertex vertex)
        {
            return (vertex.Children.Count > 0) ? vertex.Children[vertex.Children.Count - 1] : vertex.Thread;
        }

        /// <summary>
        /// Pushes the subtree of vertex to the right until its left contour keeps the distance to
        /// the right contour of the subtrees on its left.
        /// </summary>
        private static TreeLayoutEngine.TreeVertex Apportion(TreeLayoutEngine.TreeVertex vertex, TreeLayoutEngine.TreeVertex defaultAncestor)
        {
            // The first child has no left sibling to clear.
            if (vertex.Number == 0)
                return defaultAncestor;
            TreeLayoutEngine.TreeVertex insideRight = vertex;
            TreeLayoutEngine.TreeVertex outsideRight = vertex;
            TreeLayoutEngine.TreeVertex insideLeft = vertex.Parent.Children[vertex.Number - 1];
            TreeLayoutEngine.TreeVertex outsideLeft = vertex.Parent.Children[0];
            // The sums collect Modifier along each contour, so Prelim plus the running sum is the
            // position in the parent's frame.
            double sumInsideRight = insideRight.Modifier;
            double sumOutsideRight = outsideRight.Modifier;
            double sumInsideLeft = insideLeft.Modifier;
            double sumOutsideLeft = outsideLeft.Modifier;
            // Walks down level by level while both the right contour of the left siblings and the
            // left contour of the new subtree continue.
            while (TreeLayoutEngine.NextRight(insideLeft) != null && TreeLayoutEngine.NextLeft(insideRight) != null)
            {
                insideLeft = TreeLayoutEngine.NextRight(insideLeft);
                insideRight = TreeLayoutEngine.NextLeft(insideRight);
                outsideLeft = TreeLayoutEngine.NextLeft(outsideLeft);
                outsideRight = TreeLayoutEngine.NextRight(outsideRight);
                outsideRight.Ancestor = vertex;
                // Positive when the two inside contour vertices are closer than Distance allows:
                // left at 100, right at 150 and a required 100 give 50.
                double shift = (insideLeft.Prelim + sumInsideLeft) - (insideRight.Prelim + sumInsideRight) + TreeLayoutEngine.Distance(insideLeft, insideRight);
                if (shift > 0.0)
                {
                    // The shift is shared back to the left sibling subtree that owns the
                    // conflicting contour vertex; if that vertex's Ancestor is not a sibling of
                    // vertex, defaultAncestor is used instead.
                    TreeLayoutEngine.TreeVertex ancestor = (insideLeft.Ancestor.Parent == vertex.Parent) ? insideLeft.Ancestor : defaultAncestor;
                    TreeLayoutEngine.MoveSubtree(ancestor, vertex, shift);
                    sumInsideRight += shift;
                    sumOutsideRight += shift;
                }
                sumInsideLeft += insideLeft.Modifier;
                sumInsideRight += insideRight.Modifier;
                sumOutsideLeft += outsideLeft.Modifier;
                sumOutsideRight += outsideRight.Modifier;
            }
            // When the left siblings reach deeper, the new subtree's right contour is threaded
            // onto theirs, and Modifier is adjusted so positions along the thread stay correct.
            if (TreeLayoutEngine.NextRight(insideLeft) != null && TreeLayoutEngine.NextRight(outsideRight) == null)
            {
                outsideRight.Thread = TreeLayoutEngine.NextRight(insideLeft);
                outsideRight.Modifier += sumInsideLeft - sumOutsideRight;
            }
            // When the new subtree reaches deeper, the leftmost sibling's left contour is threaded
            // into it, and vertex becomes the default ancestor for later siblings.
            if (TreeLayoutEngine.NextLeft(insideRight) != null && TreeLayoutEngine.NextLeft(outsideLeft) == null)
            {
                outsideLeft.Thread = TreeLayoutEngine.NextLeft(insideRight);
                outsideLeft.Modifier += sumInsideRight - sumOutsideLeft;
                defaultAncestor = vertex;
            }
            return defaultAncestor;
        }

        /// <summary>
        /// Moves the right subtree at once and records how the shift is spread over the siblings
        /// between left and right: with left Number 0, right Number 3 and shift 30, right gets
        /// Change -10 and Shift 30, and left gets Change +10.
        /// </summary>
        private static void MoveSubtree(TreeLayoutEngine.TreeVertex left, TreeLayoutEngine.TreeVertex right, double shift)
        {
            Int32 subtrees = right.Number - left.Number;
            right.Change -= shift / subtrees;
            right.Shift += shift;
            left.Change += shift / subtrees;
            right.Prelim += shift;
            right.Modifier += shift;
        }

        private static void ExecuteShifts(TreeLayoutEngine.TreeVertex vertex)
        {
            double shift = 0.0;
            double change = 0.0;
            // Runs right to left, adding the running shift to each child and its subtree. In the
            // example above, children 3, 2, 1 and 0 move by 0, 20, 10 and 0 here, child 3 having
            // already moved 30 in MoveSubtree.
            for (Int32 i = vertex.Children.Count - 1; i >= 0; i--)
            {
                TreeLayoutEngine.TreeVertex child = vertex.Children[i];
                child.Prelim += shift;
                child.Modifier += shift;
                change += child.Change;
                shift += child.Shift + change;
            }
        }

        /// <summary>
        /// Pre-order pass that adds the Modifier of every ancestor to Prelim, giving the final
        /// coordinate along the layer.
        /// </summary>
        private static void SecondWalk(TreeLayoutEngine.TreeVertex vertex, double modifierSum)
        {
            vertex.Center.X = vertex.Prelim + modifierSum;
            foreach (TreeLayoutEngine.TreeVertex child in vertex.Children)
                TreeLayoutEngine.SecondWalk(child, modifierSum + vertex.Modifier);
        }

        /// <summary>
        /// Radial drawing: the root in the centre, depth d on a circle, each subtree in a wedge
        /// that is proportional to its number of leaves. The circles are the layer distance
        /// apart and large enough for the vertex distance between neighbouring wedges.
        /// </summary>
        private static void PlaceRadial()
        {
            TreeLayoutEngine.CountLeaves(_root);
            // A single extent, the largest side of any box, stands for every node whatever its
            // angle on the circle.
            double extent = _vertices.Max(v => Math.Max(v.BoxSize.Width, v.BoxSize.Height));
            double minRadius = 0.0;
            if (_root.Leaves > 1)
                minRadius = (extent + _vertexDistance) / (2.0 * Math.Sin(Math.PI / _root.Leaves));
            Int32 depthCount = _vertices.Max(v => v.Depth) + 1;
            double[] radii = new double[depthCount];
            for (Int32 i = 1; i < depthCount; i++)
                radii[i] = Math.Max(radii[i - 1] + extent + _layerDistance, minRadius);
            _root.Center = new Point(0.0, 0.0);
            // The root gets the full turn, starting at angle 0.
            TreeLayoutEngine.PlaceWedge(_root, 0.0, 2.0 * Math.PI, radii);
        }

        /// <summary>
        /// Post-order count; a vertex with no children counts 1, so the root's Leaves is the number
        /// of leaves in the tree.
        /// </summary>
        private static Int32 CountLeaves(TreeLayoutEngine.TreeVertex vertex)
        {
            vertex.Leaves = 0;
            foreach (TreeLayoutEngine.TreeVertex child in vertex.Children)
                vertex.Leaves += TreeLayoutEngine.CountLeaves(child);
            if (vertex.Leaves == 0)
                vertex.Leaves = 1;
            return vertex.Leaves;
        }

        private static void PlaceWedge(TreeLayoutEngine.TreeVertex vertex, double start, double wedge, double[] radii)
        {
            double angle = start;
            foreach (TreeLayoutEngine.TreeVertex child in vertex.Children)
            {
                // Each child takes a slice of the parent's wedge in proportion to its leaves: a 2π
                // wedge, a parent with 4 leaves and a child with 1 give π/2, and the child sits at
                // the slice's middle angle, π/4.
                double share = wedge * child.Leaves / vertex.Leaves;
                double middle = angle + share / 2.0;
                double radius = radii[child.Depth];
                child.Center = new Point(radius * Math.Cos(middle), radius * Math.Sin(middle));
                // The child's own children share exactly its slice, so sibling subtrees never
                // overlap in angle.
                TreeLayoutEngine.PlaceWedge(child, angle, share, radii);
                angle += share;
            }
        }
    }
}
