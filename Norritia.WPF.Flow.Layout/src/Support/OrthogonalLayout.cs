/*
 * Lays out the nodes and links of an AddFlow on an orthogonal grid. DoGraph builds edges from
 * links, reverses edges that close cycles, ranks vertices into rows by longest path and adds dummy
 * vertices where a link crosses rows. It then orders each row by barycenter sweeps and gives every
 * vertex a whole-number column. The cell size follows the largest node and nodeSizeRatio; Route
 * then sets the row heights and the bends, and LayoutState.Arrange turns the result into the
 * orientation, moves it to the margin and applies it. All working data lives in static fields that
 * BuildGraph renews, so two layouts running at once would share them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Norritia.WPF.Flow;
using System.Windows;
using Norritia.WPF.Flow.Layout;

namespace Support
{
    internal static partial class OrthogonalLayout  
    {
        // Internal class
        private partial class GridLayerBuilder  
        {                       
            /// <summary>
            /// Maps a row index to the vertices on that row. SortRow swaps in reordered lists, so
            /// after OrderRows each list runs in Position order, left to right.
            /// </summary>
            internal List<OrthogonalLayout.GridVertex>[] Partitions;

            private List<OrthogonalLayout.GridVertex> _levelNodes;                
            private Int32 _levelCount;         
            private Int32 _maxLevelNodeCount;

            /// <summary>
            /// The rows are fixed when the builder is made, so every Rank must be final first;
            /// DoGraph builds it only after InsertDummies has added the dummy vertices.
            /// </summary>
            internal GridLayerBuilder(List<OrthogonalLayout.GridVertex> vertices) 
            {
                this._levelNodes = vertices;
                this.Initialize();
            }

            internal Int32 LayerCount
            {
                get
                {
                    return this._levelCount;
                }
            }

            /// <summary>
            /// Puts every vertex into the partition of its Rank and counts the rows and the widest
            /// row.
            /// </summary>
            private void Initialize()
            {
                // The row count is the highest Rank plus one, so an empty vertex list gives no
                // rows; ranks 0, 1, 1 give two partitions holding one and two vertices.
                this._levelCount = 0;
                foreach (OrthogonalLayout.GridVertex vertex in this._levelNodes)
                    this._levelCount = Math.Max(this._levelCount, vertex.Rank + 1);
                this.Partitions = new List<OrthogonalLayout.GridVertex>[this._levelCount];
                for (Int32 i = 0; i < this._levelCount; i++)
                    this.Partitions[i] = new List<OrthogonalLayout.GridVertex>();
                foreach (OrthogonalLayout.GridVertex vertex in this._levelNodes)
                    this.Partitions[vertex.Rank].Add(vertex);
                this._maxLevelNodeCount = 0;
                foreach (List<OrthogonalLayout.GridVertex> level in this.Partitions)
                    this._maxLevelNodeCount = Math.Max(this._maxLevelNodeCount, level.Count);
            }
        }

        /// <summary>
        /// A cell of the grid: either a node's vertex, or a dummy that a link spanning several rows
        /// passes through on a row between its ends.
        /// </summary>
        private class GridVertex  
        {                       
            /// <summary>
            /// Visited and Depth serve the cycle search. Depth is 0 before the search, 1 while the
            /// vertex is on the current path, and 2 once all its out-edges are done.
            /// </summary>
            internal Boolean Visited;
            internal Node Node;
            internal object Tag;
            /// <summary>
            /// Parent and ParentEdge record the edge by which Visit first reached the vertex.
            /// </summary>
            internal OrthogonalLayout.GridVertex Parent;
            internal OrthogonalLayout.GridEdge ParentEdge;
            /// <summary>
            /// Rank, Row and Level all hold the row index. Position is the index within the row set
            /// by SortRow; Column is the whole-number grid column set by AssignColumns.
            /// </summary>
            internal Int32 Rank;
            internal Int32 Position;
            /// <summary>
            /// Dummies have no Node; their Tag is the link edge they belong to.
            /// </summary>
            internal Boolean IsDummy;
            internal Int32 Column;
            internal Int32 Row;
            internal Int32 Level;
            internal Int32 Depth;

            /// <summary>
            /// After BreakCycles, InEdges and OutEdges follow the downward direction, and
            /// InsertDummies replaces a long edge in them with its first and last segments.
            /// AllEdges keeps the link edges as built, in link direction.
            /// </summary>
            internal List<OrthogonalLayout.GridEdge> InEdges = new List<OrthogonalLayout.GridEdge>();
            internal List<OrthogonalLayout.GridEdge> OutEdges = new List<OrthogonalLayout.GridEdge>();
            internal List<OrthogonalLayout.GridEdge> AllEdges = new List<OrthogonalLayout.GridEdge>();

            public GridVertex()
            {
            }
        }

        /// <summary>
        /// Either a link edge or a one-row segment of one. A link edge spanning one row is its own
        /// single segment; a longer one has one segment per row step, each with Tag set to the link
        /// edge.
        /// </summary>
        private class GridEdge  
        {                       
            internal OrthogonalLayout.GridVertex Source;
            internal OrthogonalLayout.GridVertex Target;
            internal Link Link;
            internal object Tag;
            internal Boolean IsReversed;
            /// <summary>
            /// On a segment, Rank is the smaller of its two columns, set by Route to sort the runs
            /// within a gap.
            /// </summary>
            internal Int32 Rank;
            /// <summary>
            /// InsertDummies fills Vertices and Segments in row order, top down; Route later holds
            /// the finished bends in the layout frame, in Org to Dst order.
            /// </summary>
            internal List<OrthogonalLayout.GridVertex> Vertices = new List<OrthogonalLayout.GridVertex>();
            internal List<OrthogonalLayout.GridEdge> Segments = new List<OrthogonalLayout.GridEdge>();
            // Drawing points
            internal List<Point> Route = new List<Point>();

            public GridEdge()
            {
            }
        }

        /// <summary>
        /// Compares by Rank only, and List.Sort is not stable, so runs sharing a left column may
        /// come out in either order.
        /// </summary>
        private class GridEdgeRankComparer : IComparer<OrthogonalLayout.GridEdge>  
        {        
            public GridEdgeRankComparer()
            {
            }

            public int Compare(OrthogonalLayout.GridEdge e1, OrthogonalLayout.GridEdge e2) 
            {
                Int32 n1 = e1.Rank;
                Int32 n2 = e2.Rank;
	            if (n1 != n2) 
	            {	
		            return n1 < n2 ? -1 : 1;
	            }
                return 0;
            }
        }

        /// <summary>
        /// At the default ratio, the largest node takes half of a cell side.
        /// </summary>
        private const Int32 DefaultNodeSizeRatio = 50;
        private const double DefaultGridSize = 20.0;
        /// <summary>
        /// Only the starting cell size; DoGraph replaces it from the node sizes before Route reads
        /// it.
        /// </summary>
        private const double DefaultStretchSize = 20.0;
        private const double DefaultMarginSize = 20.0;

        /// <summary>
        /// Parameters of the running layout, stored by DoGraph.
        /// </summary>
        private static IEnumerable<Node> _nodes = null;                         // node collection
        private static Orientation _orientation = Orientation.North;	        // orientation
        private static Size _gridSize = new Size(DefaultGridSize, DefaultGridSize); // grid size
        private static Int32 _nodeSizeRatio = DefaultNodeSizeRatio;             // node size ratio
        private static Size _mainMarginSizeTopLeft = new Size(DefaultMarginSize, DefaultMarginSize); // Margin value

        // Local value
        private static List<OrthogonalLayout.GridVertex> _realNodes = new List<OrthogonalLayout.GridVertex>();
        /// <summary>
        /// The dummies made by InsertDummies.
        /// </summary>
        private static List<OrthogonalLayout.GridVertex> _virtualNodes = new List<OrthogonalLayout.GridVertex>();

        /// <summary>
        /// Cell size in the layout frame; a vertex in column c has its centre at X = c times this
        /// width.
        /// </summary>
        static Size _stretchSize = new Size(DefaultStretchSize, DefaultStretchSize); // Stretch value
        
        static OrthogonalLayout.GridLayerBuilder _levels = null;				// all levels
        /// <summary>
        /// The vertices without incoming edges once cycles are broken, collected by AssignRanks.
        /// </summary>
        static List<OrthogonalLayout.GridVertex> _acyclicRoots = null;          // Initial acyclic root nodes

        static Int32 _linkCount = 0;
	    /// <summary>
	    /// Number of rows; the next field is the number of columns once AssignColumns has moved the
	    /// leftmost to 0.
	    /// </summary>
	    static Int32 _areaHeight = 0;
        static Int32 _areaWidth = 0;

        /// <summary>
        /// Number of down and up sweeps that order the rows.
        /// </summary>
        private const Int32 SweepCount = 3;

        /// <summary>
        /// One edge per accepted link, in the order of the AddFlow items; the lists handed to
        /// Arrange keep that order.
        /// </summary>
        static List<OrthogonalLayout.GridEdge> _edges = new List<OrthogonalLayout.GridEdge>();
        /// <summary>
        /// The horizontal wish of each vertex. It starts as the node centre's logical X, with
        /// interpolated values for dummies, and inside AssignColumns becomes a fractional column.
        /// </summary>
        static Dictionary<OrthogonalLayout.GridVertex, double> _place = new Dictionary<OrthogonalLayout.GridVertex, double>();
        /// <summary>
        /// Y of each row's centres; Route sets it.
        /// </summary>
        static double[] _rowY = null;

        /// <summary>
        /// Orthogonal grid layout with the default grid, node size ratio and margins.
        /// </summary>
        /// <param name="addflow">Add flow instance</param>
        internal static void DoGraph(AddFlow addflow)
        {
            // North orientation, a 20 by 20 grid, ratio 50 and a 20 by 20 margin.
            OrthogonalLayout.DoGraph(addflow, Orientation.North, new Size(DefaultGridSize, DefaultGridSize), DefaultNodeSizeRatio, new Size(DefaultMarginSize, DefaultMarginSize));
        }

        /// <summary>
        /// Orthogonal grid layout. The nodes go into rows by longest path (cycles broken) and
        /// into columns ordered by barycenter sweeps; a link that spans several rows gets dummy
        /// cells on the rows between. The largest node takes nodeSizeRatio percent of a cell, whose
        /// sides are rounded up to whole grid steps (two at least), node centres are on grid points, and the links run vertically
        /// through their cells and horizontally on the free grid lines between the rows.
        /// </summary>
        /// <param name="addflow">Add flow instance</param>
        /// <param name="orientation">Side of the first row</param>
        /// <param name="gridSize">Grid step</param>
        /// <param name="nodeSizeRatio">Percent of a cell taken by the largest node, 2 to 99</param>
        /// <param name="marginSize">Margin size</param>
        internal static void DoGraph(AddFlow addflow, Orientation orientation, Size gridSize, Int32 nodeSizeRatio, Size marginSize)
        {
            // All arguments are checked before any static field changes, so a rejected call leaves
            // the previous state as it was.
            if (addflow == null)
                throw new ArgumentNullException("addflow");
            if (gridSize.Width <= 0.0 || gridSize.Height <= 0.0)
                throw new ArgumentException(Resources2.GridSizeMustBePositive);
            if (nodeSizeRatio < 2 || nodeSizeRatio > 99)
                throw new ArgumentException(Resources2.NodeSizeRatioValidRange);
            LayoutState.CheckMargin(marginSize);

            _orientation = orientation;
            _gridSize = gridSize;
            _nodeSizeRatio = nodeSizeRatio;
            _mainMarginSizeTopLeft = marginSize;
            // A copied list, so the set of nodes laid out stays fixed for this call.
            _nodes = addflow.Items.OfType<Node>().ToList();

            OrthogonalLayout.BuildGraph(addflow);
            // Nothing is moved when there are no nodes.
            if (_realNodes.Count == 0)
                return;
            OrthogonalLayout.BreakCycles();
            OrthogonalLayout.AssignRanks();
            OrthogonalLayout.InsertDummies();
            // Real vertices come first and dummies after them, in the order InsertDummies made
            // them.
            List<OrthogonalLayout.GridVertex> all = new List<OrthogonalLayout.GridVertex>(_realNodes);
            all.AddRange(_virtualNodes);
            _levels = new OrthogonalLayout.GridLayerBuilder(all);
            _areaHeight = _levels.LayerCount;
            OrthogonalLayout.OrderRows();
            OrthogonalLayout.AssignColumns();

            // For West and East the grid's sides swap, so grid.Width always runs along a row and
            // grid.Height across the rows.
            Size grid = LayoutState.LogicalSize(_gridSize, _orientation);
            // The largest logical width and height over the real nodes set the cell size. Each
            // side is the node side divided by the ratio, rounded up to whole grid steps and at
            // least two of them. Example: a 10 wide node at ratio 50 on a 20 grid needs 20, one
            // step, which is raised to two, a 40 cell.
            double maxWidth = 0.0;
            double maxHeight = 0.0;
            foreach (OrthogonalLayout.GridVertex vertex in _realNodes)
            {
                Size size = LayoutState.LogicalSize(vertex.Node.Size, _orientation);
                maxWidth = Math.Max(maxWidth, size.Width);
                maxHeight = Math.Max(maxHeight, size.Height);
            }
            // Example: a 60 wide node at ratio 50 needs a 120 cell, 3 steps of a 40 grid.
            _stretchSize = new Size(grid.Width * Math.Max(2.0, Math.Ceiling(maxWidth * 100.0 / _nodeSizeRatio / grid.Width)),
                                    grid.Height * Math.Max(2.0, Math.Ceiling(maxHeight * 100.0 / _nodeSizeRatio / grid.Height)));

            // Route sets _rowY, which CenterOf reads, so the node rectangles can be built only
            // after it.
            OrthogonalLayout.Route(grid);
            List<Node> nodes = new List<Node>();
            List<Rect> rects = new List<Rect>();
            foreach (OrthogonalLayout.GridVertex vertex in _realNodes)
            {
                // Each node is centred on its grid point in the layout frame; Arrange then turns
                // the drawing into the orientation and moves it to the margin.
                Point center = OrthogonalLayout.CenterOf(vertex);
                Size size = LayoutState.LogicalSize(vertex.Node.Size, _orientation);
                nodes.Add(vertex.Node);
                rects.Add(new Rect(center.X - size.Width / 2.0, center.Y - size.Height / 2.0, size.Width, size.Height));
            }
            List<Link> links = new List<Link>();
            List<List<Point>> routes = new List<List<Point>>();
            // Every edge is passed, even one whose Route is empty because its ends share a column;
            // Apply then gives that link only its two ends.
            foreach (OrthogonalLayout.GridEdge edge in _edges)
            {
                links.Add(edge.Link);
                routes.Add(edge.Route);
            }
            LayoutState.Arrange(nodes, rects, links, routes, _orientation, _mainMarginSizeTopLeft);
        }

        /// <summary>
        /// Valid only after Route: X is the column times the cell width, and Y is the row centre
        /// from _rowY. Column 3 with a 60 wide cell gives X 180.
        /// </summary>
        private static Point CenterOf(OrthogonalLayout.GridVertex vertex)
        {
            return new Point(vertex.Column * _stretchSize.Width, _rowY[vertex.Row]);
        }

        /// <summary>
        /// One vertex per node, one edge per link between two different nodes; a reflexive link
        /// is left as it is.
        /// </summary>
        private static void BuildGraph(AddFlow addflow)
        {
            // Every per-layout collection is made new, so nothing is kept from an earlier call.
            _realNodes = new List<OrthogonalLayout.GridVertex>();
            _virtualNodes = new List<OrthogonalLayout.GridVertex>();
            _edges = new List<OrthogonalLayout.GridEdge>();
            _place = new Dictionary<OrthogonalLayout.GridVertex, double>();
            Dictionary<Node, OrthogonalLayout.GridVertex> map = new Dictionary<Node, OrthogonalLayout.GridVertex>();
            foreach (Node node in _nodes)
            {
                OrthogonalLayout.GridVertex vertex = new OrthogonalLayout.GridVertex();
                vertex.Node = node;
                _realNodes.Add(vertex);
                map[node] = vertex;
                // The starting wish is the logical X of the node's centre; for West and East,
                // ToLogical makes this the physical centre Y.
                _place[vertex] = LayoutState.ToLogical(new Point(node.Bounds.Left + node.Bounds.Width / 2.0, node.Bounds.Top + node.Bounds.Height / 2.0), _orientation).X;
            }
            foreach (Link link in addflow.Items.OfType<Link>())
            {
                // Skips links with a missing end, links from a node to itself, and links to items
                // that are not among the nodes, so their points are left untouched.
                if (link.Org == null || link.Dst == null || link.Org == link.Dst || !map.ContainsKey(link.Org) || !map.ContainsKey(link.Dst))
                    continue;
                OrthogonalLayout.GridEdge edge = new OrthogonalLayout.GridEdge();
                edge.Link = link;
                edge.Source = map[link.Org];
                edge.Target = map[link.Dst];
                edge.Source.OutEdges.Add(edge);
                edge.Target.InEdges.Add(edge);
                edge.Source.AllEdges.Add(edge);
                edge.Target.AllEdges.Add(edge);
                _edges.Add(edge);
            }
            _linkCount = _edges.Count;
        }

        /// <summary>
        /// Depth-first search from the vertices without incoming edges; an edge back to a vertex
        /// on the current path (Depth 1) is reversed.
        /// </summary>
        private static void BreakCycles()
        {
            // Roots go first so the search follows links downward from them; the second loop
            // reaches vertices that lie only on cycles with no root.
            foreach (OrthogonalLayout.GridVertex vertex in _realNodes)
            {
                if (vertex.InEdges.Count == 0 && !vertex.Visited)
                    OrthogonalLayout.Visit(vertex);
            }
            foreach (OrthogonalLayout.GridVertex vertex in _realNodes)
            {
                if (!vertex.Visited)
                    OrthogonalLayout.Visit(vertex);
            }
            // The edge lists are rebuilt so that reversed edges appear at their new ends; AllEdges
            // is not touched.
            foreach (OrthogonalLayout.GridVertex vertex in _realNodes)
            {
                vertex.InEdges.Clear();
                vertex.OutEdges.Clear();
            }
            foreach (OrthogonalLayout.GridEdge edge in _edges)
            {
                if (edge.IsReversed)
                {
                    OrthogonalLayout.GridVertex source = edge.Source;
                    edge.Source = edge.Target;
                    edge.Target = source;
                }
                edge.Source.OutEdges.Add(edge);
                edge.Target.InEdges.Add(edge);
            }
        }

        private static void Visit(OrthogonalLayout.GridVertex vertex)
        {
            // Visited stops a second visit; Depth 1 marks the vertex as on the current path until
            // its loop ends.
            vertex.Visited = true;
            vertex.Depth = 1;
            foreach (OrthogonalLayout.GridEdge edge in vertex.OutEdges)
            {
                // A target on the current path closes a cycle, so that edge is reversed; a target
                // with Depth 2 is finished and its edge stays. Example: with links A to B and B to
                // A and no root, A is searched first and B is reached from it. B to A is then
                // reversed, so both edges run A to B.
                if (edge.Target.Depth == 1)
                    edge.IsReversed = true;
                else if (!edge.Target.Visited)
                {
                    edge.Target.Parent = vertex;
                    edge.Target.ParentEdge = edge;
                    OrthogonalLayout.Visit(edge.Target);
                }
            }
            vertex.Depth = 2;
        }

        /// <summary>
        /// Longest path from the roots, in topological order.
        /// </summary>
        private static void AssignRanks()
        {
            // Topological order by in-degree: a vertex is handled once all its predecessors are.
            Dictionary<OrthogonalLayout.GridVertex, Int32> inDegree = new Dictionary<OrthogonalLayout.GridVertex, Int32>();
            Queue<OrthogonalLayout.GridVertex> queue = new Queue<OrthogonalLayout.GridVertex>();
            _acyclicRoots = new List<OrthogonalLayout.GridVertex>();
            foreach (OrthogonalLayout.GridVertex vertex in _realNodes)
            {
                vertex.Rank = 0;
                inDegree[vertex] = vertex.InEdges.Count;
                if (vertex.InEdges.Count == 0)
                {
                    _acyclicRoots.Add(vertex);
                    queue.Enqueue(vertex);
                }
            }
            while (queue.Count > 0)
            {
                OrthogonalLayout.GridVertex vertex = queue.Dequeue();
                foreach (OrthogonalLayout.GridEdge edge in vertex.OutEdges)
                {
                    // A target's rank becomes its largest predecessor rank plus one, the longest
                    // path from a root. Example: with A to B, A to C and B to C, C first gets 1
                    // from A and then 2 from B.
                    edge.Target.Rank = Math.Max(edge.Target.Rank, vertex.Rank + 1);
                    if (--inDegree[edge.Target] == 0)
                        queue.Enqueue(edge.Target);
                }
            }
            // Only real vertices exist here; dummies get Row and Level when they are made.
            foreach (OrthogonalLayout.GridVertex vertex in _realNodes)
            {
                vertex.Row = vertex.Rank;
                vertex.Level = vertex.Rank;
            }
        }

        /// <summary>
        /// Gives each edge that spans several rows a dummy vertex on each row between (its
        /// Vertices), and splits it into one-row Segments for the ordering.
        /// </summary>
        private static void InsertDummies()
        {
            // After the ranking every edge goes down at least one row, so each gets one segment or
            // more.
            foreach (OrthogonalLayout.GridEdge edge in _edges)
            {
                OrthogonalLayout.GridVertex previous = edge.Source;
                Int32 span = edge.Target.Rank - edge.Source.Rank;
                // Only an edge spanning more than one row is unhooked from its ends; a one-row
                // edge stays there as its own segment.
                if (span > 1)
                {
                    edge.Source.OutEdges.Remove(edge);
                    edge.Target.InEdges.Remove(edge);
                }
                for (Int32 rank = edge.Source.Rank + 1; rank <= edge.Target.Rank; rank++)
                {
                    OrthogonalLayout.GridVertex next = edge.Target;
                    if (rank < edge.Target.Rank)
                    {
                        next = new OrthogonalLayout.GridVertex();
                        next.IsDummy = true;
                        next.Rank = rank;
                        next.Row = rank;
                        next.Level = rank;
                        next.Tag = edge;
                        // Dummy wishes lie on the line between the ends' wishes: going from 0 to
                        // 90 over three rows, the dummies get 30 and 60.
                        _place[next] = _place[edge.Source] + (_place[edge.Target] - _place[edge.Source]) * (rank - edge.Source.Rank) / span;
                        _virtualNodes.Add(next);
                        edge.Vertices.Add(next);
                    }
                    OrthogonalLayout.GridEdge segment = edge;
                    if (span > 1)
                    {
                        segment = new OrthogonalLayout.GridEdge();
                        segment.Link = edge.Link;
                        segment.Tag = edge;
                        segment.Source = previous;
                        segment.Target = next;
                        segment.IsReversed = edge.IsReversed;
                        previous.OutEdges.Add(segment);
                        next.InEdges.Add(segment);
                    }
                    // Segments stay in row order, from the edge's Source down to its Target.
                    edge.Segments.Add(segment);
                    previous = next;
                }
            }
        }

        /// <summary>
        /// Orders each row by the current places, then by the barycenter of the neighbours in
        /// the row above (down sweeps) or below (up sweeps).
        /// </summary>
        private static void OrderRows()
        {
            // The first order follows the starting wishes.
            for (Int32 row = 0; row < _levels.LayerCount; row++)
                OrthogonalLayout.SortRow(row, v => _place[v]);
            for (Int32 sweep = 0; sweep < SweepCount; sweep++)
            {
                // Down sweeps sort a row by the mean Position of its in-neighbours in the row
                // above; a vertex without them uses its own Position. Crossings are not counted,
                // so the order after the last up sweep is kept.
                for (Int32 row = 1; row < _levels.LayerCount; row++)
                    OrthogonalLayout.SortRow(row, v => v.InEdges.Count == 0 ? v.Position : v.InEdges.Average(e => e.Source.Position));
                for (Int32 row = _levels.LayerCount - 2; row >= 0; row--)
                    OrthogonalLayout.SortRow(row, v => v.OutEdges.Count == 0 ? v.Position : v.OutEdges.Average(e => e.Target.Position));
            }
        }

        private static void SortRow(Int32 row, Func<OrthogonalLayout.GridVertex, double> key)
        {
            // Ties keep the current order: keys 1.5, 0 and 1.5 at positions 0, 1 and 2 give the
            // new order 1, 0, 2.
            List<OrthogonalLayout.GridVertex> members = _levels.Partitions[row].OrderBy(key).ThenBy(v => v.Position).ToList();
            for (Int32 i = 0; i < members.Count; i++)
                members[i].Position = i;
            _levels.Partitions[row] = members;
        }

        /// <summary>
        /// Columns: one per cell in order, then moved towards the neighbours' columns without
        /// changing the order, rounded to whole columns.
        /// </summary>
        private static void AssignColumns()
        {
            // Fractional columns start at the row positions.
            foreach (List<OrthogonalLayout.GridVertex> row in _levels.Partitions)
            {
                foreach (OrthogonalLayout.GridVertex vertex in row)
                    _place[vertex] = vertex.Position;
            }
            // Passes alternate down and up, 2 * SweepCount in all.
            for (Int32 pass = 0; pass < 2 * SweepCount; pass++)
            {
                Boolean downward = pass % 2 == 0;
                for (Int32 k = 0; k < _levels.LayerCount; k++)
                {
                    List<OrthogonalLayout.GridVertex> row = _levels.Partitions[downward ? k : _levels.LayerCount - 1 - k];
                    double[] desired = new double[row.Count];
                    double[] separation = new double[row.Count];
                    for (Int32 j = 0; j < row.Count; j++)
                    {
                        List<OrthogonalLayout.GridEdge> edges = downward ? row[j].InEdges : row[j].OutEdges;
                        // The wish is the mean place of the neighbours in the row handled before,
                        // or the vertex's own place when it has none there.
                        desired[j] = (edges.Count == 0) ? _place[row[j]] : edges.Average(e => _place[downward ? e.Source : e.Target]);
                        // Neighbours in a row stay at least one column apart; PackLayer does not
                        // read the first entry.
                        separation[j] = 1.0;
                    }
                    // PackLayer keeps the order and pools wishes that come too close: wishes 2 and
                    // 2 give 1.5 and 2.5.
                    double[] placed = LayoutState.PackLayer(desired, separation);
                    for (Int32 j = 0; j < row.Count; j++)
                        _place[row[j]] = placed[j];
                }
            }
            Int32 least = Int32.MaxValue;
            foreach (List<OrthogonalLayout.GridVertex> row in _levels.Partitions)
            {
                for (Int32 j = 0; j < row.Count; j++)
                {
                    // Math.Round rounds halves to even, so 1.5 and 2.5 both give 2; the check
                    // below then moves the second to 3 to keep the row strictly increasing.
                    row[j].Column = (Int32)Math.Round(_place[row[j]]);
                    if (j > 0 && row[j].Column <= row[j - 1].Column)
                        row[j].Column = row[j - 1].Column + 1;
                    least = Math.Min(least, row[j].Column);
                }
            }
            _areaWidth = 0;
            foreach (List<OrthogonalLayout.GridVertex> row in _levels.Partitions)
            {
                foreach (OrthogonalLayout.GridVertex vertex in row)
                {
                    // Subtracting the least column puts the leftmost cell in column 0.
                    vertex.Column -= least;
                    _areaWidth = Math.Max(_areaWidth, vertex.Column + 1);
                }
            }
        }

        /// <summary>
        /// Places the rows and routes each edge row by row: down from the cell centre to a free
        /// grid line between the rows, along it to the next cell's column, then on down. In each
        /// gap the horizontal runs share the free grid lines so that runs on one line do not
        /// overlap; a gap that has fewer lines than its runs need is widened by whole grid steps.
        /// </summary>
        private static void Route(Size grid)
        {
            Int32 rows = _levels.LayerCount;
            // Half the height of the tallest real node on each row; a row holding only dummies
            // stays at 0.
            double[] halfHeights = new double[rows];
            foreach (OrthogonalLayout.GridVertex vertex in _realNodes)
                halfHeights[vertex.Row] = Math.Max(halfHeights[vertex.Row], LayoutState.LogicalSize(vertex.Node.Size, _orientation).Height / 2.0);

            // Only segments that change column need a horizontal run; each is filed under the gap
            // below its source row.
            List<OrthogonalLayout.GridEdge>[] gaps = new List<OrthogonalLayout.GridEdge>[rows];
            for (Int32 row = 0; row < rows; row++)
                gaps[row] = new List<OrthogonalLayout.GridEdge>();
            foreach (OrthogonalLayout.GridEdge edge in _edges)
            {
                foreach (OrthogonalLayout.GridEdge segment in edge.Segments)
                {
                    if (segment.Source.Column != segment.Target.Column)
                    {
                        segment.Rank = Math.Min(segment.Source.Column, segment.Target.Column);
                        gaps[segment.Source.Row].Add(segment);
                    }
                }
            }

            // lines gives the Y of each run, and jogs the extra bend of each jogged run.
            Dictionary<OrthogonalLayout.GridEdge, double> lines = new Dictionary<OrthogonalLayout.GridEdge, double>();
            Dictionary<OrthogonalLayout.GridEdge, Point> jogs = new Dictionary<OrthogonalLayout.GridEdge, Point>();
            // _rowY[0] stays 0, and each gap sets the centre of the row below it.
            _rowY = new double[rows];
            for (Int32 row = 0; row + 1 < rows; row++)
            {
                List<OrthogonalLayout.GridEdge> segments = gaps[row];
                segments.Sort(new OrthogonalLayout.GridEdgeRankComparer());
                // A slot is the index of a run's free line; -1 means none yet.
                Int32[] slots = Enumerable.Repeat(-1, segments.Count).ToArray();
                Int32 count = 0;
                List<OrthogonalLayout.GridEdge> jogged = new List<OrthogonalLayout.GridEdge>();
                // One line at a time from the top, filled from the left. A run that goes down into
                // a column waits until the runs that leave that column have a line, so that their
                // vertical parts do not overlap. When every run left waits (two runs that swap
                // columns), the first one that another waits for goes, and one grid step before
                // the target's column (after it where another jog is) it jogs down to an extra
                // line of its own below the others.
                Func<Int32, Int32, Boolean> waits = (i, j) => slots[i] < 0 && slots[j] < 0 && segments[j].Source.Column == segments[i].Target.Column;
                // Each round fills one line from the left. A run fits only if its left column lies
                // right of the last run placed on that line, so runs on one line neither overlap
                // nor touch. Example: runs 0 to 2 and 1 to 3 need two rounds, so two lines.
                while (slots.Contains(-1))
                {
                    Int32 lastRight = Int32.MinValue;
                    for (Int32 i = 0; i < segments.Count; i++)
                    {
                        OrthogonalLayout.GridEdge segment = segments[i];
                        if (slots[i] >= 0 || segment.Rank <= lastRight || Enumerable.Range(0, segments.Count).Any(j => waits(i, j)))
                            continue;
                        slots[i] = count;
                        lastRight = Math.Max(segment.Source.Column, segment.Target.Column);
                    }
                    // A round that placed nothing means every remaining run waits. Example: 1 to 2
                    // and 2 to 1 each wait for the other; the first of them in sorted order takes
                    // this line and is jogged, and the other gets the next line.
                    if (lastRight == Int32.MinValue)
                    {
                        Int32 first = Enumerable.Range(0, segments.Count).First(j => Enumerable.Range(0, segments.Count).Any(i => waits(i, j)));
                        jogged.Add(segments[first]);
                        slots[first] = count;
                    }
                    // count ends as the number of lines the runs use.
                    count++;
                }
                // One extra line per jogged run, below the others.
                count += jogged.Count;

                // top is the lower edge of the tallest node above, and bottom the upper edge of
                // the tallest node below, with the row centres one cell apart unless the gap is
                // widened.
                double top = _rowY[row] + halfHeights[row];
                double bottom = _rowY[row] + _stretchSize.Height - halfHeights[row + 1];
                List<double> free = OrthogonalLayout.FreeLines(top, bottom, grid.Height);
                // Widening adds exactly the missing grid lines. Example: top 30, bottom 50 and
                // grid 20 give one line at 40; three runs move bottom to 90, for lines at 40, 60
                // and 80.
                if (count > Math.Max(free.Count, 1))
                {
                    bottom += (count - free.Count) * grid.Height;
                    free = OrthogonalLayout.FreeLines(top, bottom, grid.Height);
                }
                // The next row's centre follows the gap, widened or not.
                _rowY[row + 1] = bottom + halfHeights[row + 1];
                // Happens only with one run or none and no grid line between the nodes; such a run
                // uses the middle of the gap.
                if (free.Count == 0)
                    free.Add((top + bottom) / 2.0);
                for (Int32 i = 0; i < segments.Count; i++)
                    lines[segments[i]] = free[slots[i]];
                List<double> used = new List<double>();
                foreach (OrthogonalLayout.GridEdge segment in jogged)
                {
                    // The jog stands one grid step from the target's column on the source side, or
                    // on the other side when that X is taken. Example: a run from 1 to 2 with 60
                    // wide cells on a 20 grid jogs at 100.
                    double target = segment.Target.Column * _stretchSize.Width;
                    double step = Math.Sign(segment.Source.Column - segment.Target.Column) * grid.Width;
                    used.Add(used.Contains(target + step) ? target - step : target + step);
                    // The k-th jogged run uses the k-th extra line. With one normal and one jogged
                    // run, count is 3 and the jog uses line index 2.
                    jogs[segment] = new Point(used[used.Count - 1], free[count - jogged.Count + used.Count - 1]);
                }
            }

            foreach (OrthogonalLayout.GridEdge edge in _edges)
            {
                edge.Route = new List<Point>();
                foreach (OrthogonalLayout.GridEdge segment in edge.Segments)
                {
                    // A segment without a run adds no point, so the route passes straight down its
                    // column.
                    if (!lines.ContainsKey(segment))
                        continue;
                    Point source = OrthogonalLayout.CenterOf(segment.Source);
                    Point target = OrthogonalLayout.CenterOf(segment.Target);
                    double y = lines[segment];
                    // Each run adds the source column on its line and then the target column, with
                    // the jog's two points between; the vertical parts join these points.
                    edge.Route.Add(new Point(source.X, y));
                    if (jogs.ContainsKey(segment))
                    {
                        edge.Route.Add(new Point(jogs[segment].X, y));
                        edge.Route.Add(jogs[segment]);
                        y = jogs[segment].Y;
                    }
                    edge.Route.Add(new Point(target.X, y));
                }
                // A reversed edge was routed against its link, so its points are turned round to
                // go from Org to Dst.
                if (edge.IsReversed)
                    edge.Route.Reverse();
            }
        }

        /// <summary>
        /// The grid lines strictly between top and bottom.
        /// </summary>
        private static List<double> FreeLines(double top, double bottom, double step)
        {
            List<double> free = new List<double>();
            // Starts at the first grid multiple greater than top, so a line lying exactly on top
            // is skipped: with top 40 on a 20 grid, the lines start at 60.
            for (double y = Math.Floor(top / step + 1.0) * step; y < bottom; y += step)
                free.Add(y);
            return free;
        }
    }    
}
