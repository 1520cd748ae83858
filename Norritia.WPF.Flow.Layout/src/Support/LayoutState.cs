using System;
using System.Collections.Generic;
using System.Linq;
using Norritia.WPF.Flow;
using System.Windows;
using Norritia.WPF.Flow.Layout;

namespace Support
{
    /// <summary>
    /// Hierarchic layout method -- big, large graphs
    /// </summary>
    internal static partial class LayoutState
    {
		// Internal class
        private partial class LayerBuilder  
        {        
            internal List<LayoutState.VertexInfo>[] Partitions;

            private List<LayoutState.VertexInfo> _levelNodes;                
            private Int32 _levelCount;         
            private Int32 _maxLevelNodeCount;

            /// <summary>
            /// The layering work happens in Initialize, during construction.
            /// </summary>
            internal LayerBuilder(List<LayoutState.VertexInfo> vertices) 
            {
                this._levelNodes = vertices;
                this.Initialize();
            }
                        
            internal Int32 LayerCount
            {
                get
                {
                    // Gives the number of levels that the builder found.
                    return this._levelCount;
                }
            }

            /// <summary>
            /// Puts every vertex into the partition of its Rank and counts the levels.
            /// </summary>
            private void Initialize()
            {
                this._levelCount = 0;
                foreach (LayoutState.VertexInfo vertex in this._levelNodes)
                {
                    if (vertex.Rank + 1 > this._levelCount)
                        this._levelCount = vertex.Rank + 1;
                }
                this.Partitions = new List<LayoutState.VertexInfo>[this._levelCount];
                for (Int32 i = 0; i < this._levelCount; i++)
                    this.Partitions[i] = new List<LayoutState.VertexInfo>();
                foreach (LayoutState.VertexInfo vertex in this._levelNodes)
                    this.Partitions[vertex.Rank].Add(vertex);
            }
        };

        /// <summary>
        /// Holds the size and offset of one layer and the vertices that are in it.
        /// </summary>
        private class LayerInfo  
        {    
            internal double Width;
            internal double Height;
            internal double Offset;
            internal List<LayoutState.VertexInfo> Members = new List<LayoutState.VertexInfo>();

            public LayerInfo() 
            {
            }
        };

        /// <summary>
        /// Holds the working state of one diagram node during the layout; the Node is referenced
        /// and not copied.
        /// </summary>
        private class VertexInfo  
        {    
            internal Node FlowNode;
            internal object Tag;
            internal Int32 Rank;
            internal Int32 Position;
            internal Int32 Index;
            internal Int32 Depth;

            internal Boolean IsVisited;
            internal Boolean IsFixed;
            internal Boolean IsRoot;
            internal Boolean IsLeaf;

            internal LayoutState.VertexInfo Parent;
            internal LayoutState.VertexInfo Neighbor;

            internal double Modifier;
            internal double Shift;
            internal double Prelim;

            internal LayoutState.VertexInfo[] Children;
            /// <summary>
            /// Links that are reversed to break cycles are recorded on the EdgeInfo through
            /// IsReversed, so the direction can be restored afterwards.
            /// </summary>
            internal List<LayoutState.EdgeInfo> OutgoingEdges = new List<LayoutState.EdgeInfo>();
            internal List<LayoutState.EdgeInfo> IncomingEdges = new List<LayoutState.EdgeInfo>();
            internal Point Center = new Point(0.0, 0.0);
            internal Size BoxSize = new Size(0.0, 0.0);
            internal Point Location = new Point(0.0, 0.0);
            internal Point Anchor = new Point(0.0, 0.0);
            internal Point Target = new Point(0.0, 0.0);

            public VertexInfo() 
            {
            }
        };

        /// <summary>
        /// Holds the working state of one link: its end vertices, an optional Via vertex, and the
        /// route points.
        /// </summary>
        private class EdgeInfo  
        {                       
            internal Link Link;
            internal LayoutState.VertexInfo Source;
            internal LayoutState.VertexInfo Target;
            internal LayoutState.VertexInfo Via;
            internal Boolean IsReversed;
            internal Boolean IsSelfLoop;
            internal List<Point> Route = new List<Point>();

            public EdgeInfo() 
            {
            }
        };

        /// <summary>
        /// Sorts vertices by the X of their centre in ascending order; equal X gives 0, so
        /// List.Sort may reorder ties.
        /// </summary>
        private class VertexXComparer : IComparer<LayoutState.VertexInfo>  
        {            
            public VertexXComparer()
            {
            }

            public int Compare(LayoutState.VertexInfo v1, LayoutState.VertexInfo v2) 
            {
                 double n1 = v1.Center.X;
			     double n2 = v2.Center.X;

	             // NaN makes both comparisons false and would give 1 in both directions, so
	             // centres must be real numbers.
	             if (n1 != n2)
		            return n1 < n2 ? -1 : 1;
                 return 0;
            }            
        };

        /// <summary>
        /// Orders edges by the centre X of their target vertex, which lets outgoing edges leave in
        /// left-to-right order.
        /// </summary>
        private class EdgeTargetXComparer : IComparer<LayoutState.EdgeInfo>  
        {     
            public EdgeTargetXComparer()
            {
            }

            public int Compare(LayoutState.EdgeInfo e1, LayoutState.EdgeInfo e2) 
            {
                double n1 = e1.Target.Center.X;
                double n2 = e2.Target.Center.X;

                if (n1 != n2)
                    return n1 < n2 ? -1 : 1;
                return 0;
            }    
        };     

        /// <summary>
        /// Orders edges by the centre X of their source vertex, for incoming edges.
        /// </summary>
        private class EdgeSourceXComparer : IComparer<LayoutState.EdgeInfo>  
        {    
            public EdgeSourceXComparer()
            {
            }
            
            public int Compare(LayoutState.EdgeInfo e1, LayoutState.EdgeInfo e2) 
            {
                double n1 = e1.Source.Center.X;
                double n2 = e2.Source.Center.X;

                if (n1 != n2)
                    return n1 < n2 ? -1 : 1;
                return 0;
            }    
        }; 

        // Constants
        private const double DefaultMarginSize = 20.0;                                      // default margin size value
        /// <summary>
        /// Default gap between layers, used when no value is given.
        /// </summary>
        private const double DefaultLayerDistance = 50.0;
        private const double DefaultVertexDistance = 50.0;
        private const Int32 DefaultLayerWidth = 0;
        /// <summary>
        /// Depth-first search marks: not yet seen, on the current path, and finished. Reaching a
        /// node marked visiting means a cycle.
        /// </summary>
        private const char MarkUnvisited = '0';
        private const char MarkVisiting = '1';
        private const char MarkVisited = '2';
        /// <summary>
        /// Used to halve sizes to get a centre. For example, a width of 50 gives an offset of 25
        /// from the left edge.
        /// </summary>
        private const double HalfWidthDivisor = 2.0;
        private const double HalfHeightDivisor = 2.0;
        private const Int32 DefaultNodeSize = 50;
        /// <summary>
        /// Number of passes made when ordering vertices inside the layers.
        /// </summary>
        private const Int32 SweepCount = 3;
        private const double BasicUnit = 1.5;
        private const double AttractionFactor = 0.06;
        private const double RepulsionFactor = 0.05;
        private const double SpringFactor = 0.4;
        private const double DampingFactor = 0.9;
        private const double MaxStep = 1.0;
        private const double MinStep = 0.01;
        private const double UnitScale = 1.0;
               
        // Layout parameters
        private static IEnumerable<Node> _nodes = null;                                     // node collection

        /// <summary>
        /// These statics hold the settings of the last call and are overwritten on each layout.
        /// </summary>
        private static Orientation _orientation = Orientation.North;		                // orientation value
        private static Size _mainMarginSizeTop = new Size(DefaultMarginSize, DefaultMarginSize); // top margin size
        private static double _mainDistance = DefaultVertexDistance;                        // distance between nodes
        private static double _mainLayerDistance = DefaultLayerDistance;                    // distance between layers
        /// <summary>
        /// A value of 0 is the default layer width.
        /// </summary>
        private static Int32 _mainLayerWidth = DefaultLayerWidth;                           // routing control
        private static string _logFile = "AddFlowEng.log";                                  // log file location
		
        // Local variable
        private static Int32 _maxLevelNodeCount = 0;
        /// <summary>
        /// Cleared and refilled on each run, so it does not keep state between graphs.
        /// </summary>
        private static Size _innerRectSizeTop = new Size(0.0, 0.0);            // must be here
        private static List<LayoutState.VertexInfo> _realNodes = new List<LayoutState.VertexInfo>();
        private static LayoutState.LayerBuilder _allLevelNodes = null;                  // all nodes on different levels
        private static List<LayoutState.VertexInfo> _acyclicInitialRoot = null;         // initial set of root nodes in acyclic digraph

        private static double _layerOffset;
        private static LayoutState.LayerInfo[] _layers;
        private static LayoutState.VertexInfo[] _vertices;
        private static int[] _positions;
        private static int[] _ranks;
        private static double _minX;
        private static double _maxX;
        private static double _minY;
        private static double _maxY;
        private static double _sumX;
        private static double _sumY;
        private static double _startX;
        private static double _startY;
        private static double _lastX;
        private static double _lastY;
        private static double _deltaX;
        private static double _deltaY;
        private static Int32 _iteration;
        private static Int32 _layerCount;
        private static Point _origin;
        private static List<LayoutState.EdgeInfo> _edges = new List<LayoutState.EdgeInfo>();
        private static char[] _marks;

        /// <summary>
        /// Hierarchic layout with the default distances, North orientation, default margins and
        /// no layer width limit.
        /// </summary>
        /// <param name="addflow">Add flow instance</param>
        internal static void DoGraph(AddFlow addflow)
        {
            LayoutState.DoGraph(addflow, DefaultLayerDistance, DefaultVertexDistance, Orientation.North, new Size(DefaultMarginSize, DefaultMarginSize), DefaultLayerWidth);
        }

        /// <summary>
        /// Hierarchic layout: layers by longest path on the directed graph (cycles broken by a
        /// depth-first search), dummy vertices for links that span several layers, crossing
        /// reduction by barycenter sweeps, then coordinates by layer and vertex distance.
        /// </summary>
        /// <param name="addflow">Add flow instance</param>
        /// <param name="layerDistance">Distance between layers</param>
        /// <param name="vertexDistance">Distance between vertices in the same layer</param>
        /// <param name="orientation">Side of the first layer</param>
        /// <param name="marginSize">Margin size around layout</param>
        /// <param name="layerWidth">Greatest number of nodes in a layer; 0 = unlimited</param>
        internal static void DoGraph(AddFlow addflow, double layerDistance, double vertexDistance, Orientation orientation, Size marginSize, Int32 layerWidth)
        {
            if (addflow == null)
                throw new ArgumentNullException("addflow");
            LayoutState.CheckDistances(layerDistance, vertexDistance);
            LayoutState.CheckMargin(marginSize);
            if (layerWidth < 0)
                throw new ArgumentException(Resources2.LayerWidthMustBePositive);

            _orientation = orientation;
            _mainMarginSizeTop = marginSize;
            _mainDistance = vertexDistance;
            _mainLayerDistance = layerDistance;
            _mainLayerWidth = layerWidth;
            _nodes = addflow.Items.OfType<Node>().ToList();

            LayoutState.BuildGraph(addflow);
            if (_realNodes.Count == 0)
                return;
            LayoutState.BreakCycles();
            LayoutState.AssignRanks();
            LayoutState.InsertDummies();
            _allLevelNodes = new LayoutState.LayerBuilder(new List<LayoutState.VertexInfo>(_vertices));
            _layerCount = _allLevelNodes.LayerCount;
            LayoutState.OrderLayers();
            LayoutState.PlaceVertices();

            List<Node> nodes = new List<Node>();
            List<Rect> rects = new List<Rect>();
            foreach (LayoutState.VertexInfo vertex in _realNodes)
            {
                nodes.Add(vertex.FlowNode);
                rects.Add(new Rect(vertex.Location, vertex.BoxSize));
            }
            List<Link> links = new List<Link>();
            List<List<Point>> routes = new List<List<Point>>();
            foreach (LayoutState.EdgeInfo edge in _edges)
            {
                if (edge.IsSelfLoop)
                    continue;
                links.Add(edge.Link);
                routes.Add(edge.Route);
            }
            LayoutState.Arrange(nodes, rects, links, routes, _orientation, _mainMarginSizeTop);
        }

        /// <summary>
        /// Makes one vertex per node and one edge per link between two of these nodes. The
        /// centres and sizes are read in the orientation's frame.
        /// </summary>
        private static void BuildGraph(AddFlow addflow)
        {
            _realNodes = new List<LayoutState.VertexInfo>();
            _edges = new List<LayoutState.EdgeInfo>();
            Dictionary<Node, LayoutState.VertexInfo> map = new Dictionary<Node, LayoutState.VertexInfo>();
            foreach (Node node in _nodes)
            {
                LayoutState.VertexInfo vertex = new LayoutState.VertexInfo();
                vertex.FlowNode = node;
                vertex.Index = _realNodes.Count;
                vertex.BoxSize = LayoutState.LogicalSize(node.Size, _orientation);
                vertex.Center = LayoutState.ToLogical(new Point(node.Bounds.Left + node.Bounds.Width / HalfWidthDivisor, node.Bounds.Top + node.Bounds.Height / HalfHeightDivisor), _orientation);
                _realNodes.Add(vertex);
                map[node] = vertex;
            }
            foreach (Link link in addflow.Items.OfType<Link>())
            {
                if (link.Org == null || link.Dst == null || !map.ContainsKey(link.Org) || !map.ContainsKey(link.Dst))
                    continue;
                LayoutState.EdgeInfo edge = new LayoutState.EdgeInfo();
                edge.Link = link;
                edge.Source = map[link.Org];
                edge.Target = map[link.Dst];
                edge.IsSelfLoop = edge.Source == edge.Target;
                _edges.Add(edge);
                if (!edge.IsSelfLoop)
                {
                    edge.Source.OutgoingEdges.Add(edge);
                    edge.Target.IncomingEdges.Add(edge);
                }
            }
        }

        /// <summary>
        /// Reverses every edge that closes a cycle, found by a depth-first search that starts
        /// from the nodes without incoming links.
        /// </summary>
        private static void BreakCycles()
        {
            _marks = new char[_realNodes.Count];
            for (Int32 i = 0; i < _marks.Length; i++)
                _marks[i] = MarkUnvisited;
            foreach (LayoutState.VertexInfo vertex in _realNodes)
            {
                if (vertex.IncomingEdges.Count == 0 && _marks[vertex.Index] == MarkUnvisited)
                    LayoutState.Visit(vertex);
            }
            foreach (LayoutState.VertexInfo vertex in _realNodes)
            {
                if (_marks[vertex.Index] == MarkUnvisited)
                    LayoutState.Visit(vertex);
            }

            // The reversed edges change sides, so that every edge goes from Source to Target.
            foreach (LayoutState.VertexInfo vertex in _realNodes)
            {
                vertex.OutgoingEdges.Clear();
                vertex.IncomingEdges.Clear();
            }
            foreach (LayoutState.EdgeInfo edge in _edges)
            {
                if (edge.IsSelfLoop)
                    continue;
                if (edge.IsReversed)
                {
                    LayoutState.VertexInfo source = edge.Source;
                    edge.Source = edge.Target;
                    edge.Target = source;
                }
                edge.Source.OutgoingEdges.Add(edge);
                edge.Target.IncomingEdges.Add(edge);
            }
        }

        private static void Visit(LayoutState.VertexInfo vertex)
        {
            _marks[vertex.Index] = MarkVisiting;
            foreach (LayoutState.EdgeInfo edge in vertex.OutgoingEdges)
            {
                char mark = _marks[edge.Target.Index];
                if (mark == MarkVisiting)
                    edge.IsReversed = true;
                else if (mark == MarkUnvisited)
                    LayoutState.Visit(edge.Target);
            }
            _marks[vertex.Index] = MarkVisited;
        }

        /// <summary>
        /// Longest path layering in topological order. With a layer width, a vertex that finds
        /// its layer full goes down to the next layer that has room.
        /// </summary>
        private static void AssignRanks()
        {
            Int32[] inDegree = new Int32[_realNodes.Count];
            Queue<LayoutState.VertexInfo> queue = new Queue<LayoutState.VertexInfo>();
            foreach (LayoutState.VertexInfo vertex in _realNodes)
            {
                vertex.Rank = 0;
                vertex.IsRoot = vertex.IncomingEdges.Count == 0;
                vertex.IsLeaf = vertex.OutgoingEdges.Count == 0;
                inDegree[vertex.Index] = vertex.IncomingEdges.Count;
                if (vertex.IsRoot)
                    queue.Enqueue(vertex);
            }
            List<Int32> layerCounts = new List<Int32>();
            while (queue.Count > 0)
            {
                LayoutState.VertexInfo vertex = queue.Dequeue();
                Int32 rank = 0;
                foreach (LayoutState.EdgeInfo edge in vertex.IncomingEdges)
                    rank = Math.Max(rank, edge.Source.Rank + 1);
                while (_mainLayerWidth > 0 && rank < layerCounts.Count && layerCounts[rank] >= _mainLayerWidth)
                    rank++;
                while (layerCounts.Count <= rank)
                    layerCounts.Add(0);
                layerCounts[rank]++;
                vertex.Rank = rank;
                foreach (LayoutState.EdgeInfo edge in vertex.OutgoingEdges)
                {
                    if (--inDegree[edge.Target.Index] == 0)
                        queue.Enqueue(edge.Target);
                }
            }
        }

        /// <summary>
        /// Splits every edge that spans more than one layer with a chain of dummy vertices: Via
        /// is the first one, and each dummy's Neighbor is the next.
        /// </summary>
        private static void InsertDummies()
        {
            List<LayoutState.VertexInfo> all = new List<LayoutState.VertexInfo>(_realNodes);
            foreach (LayoutState.EdgeInfo edge in _edges)
            {
                if (edge.IsSelfLoop || edge.Target.Rank - edge.Source.Rank < 2)
                    continue;
                edge.Source.OutgoingEdges.Remove(edge);
                edge.Target.IncomingEdges.Remove(edge);
                LayoutState.VertexInfo previous = edge.Source;
                Int32 span = edge.Target.Rank - edge.Source.Rank;
                for (Int32 rank = edge.Source.Rank + 1; rank <= edge.Target.Rank; rank++)
                {
                    LayoutState.VertexInfo next = edge.Target;
                    if (rank < edge.Target.Rank)
                    {
                        next = new LayoutState.VertexInfo();
                        next.Index = all.Count;
                        next.Rank = rank;
                        next.Tag = edge;
                        double t = (double)(rank - edge.Source.Rank) / span;
                        next.Center = new Point(edge.Source.Center.X + (edge.Target.Center.X - edge.Source.Center.X) * t, 0.0);
                        all.Add(next);
                        if (previous == edge.Source)
                            edge.Via = next;
                        else
                            previous.Neighbor = next;
                    }
                    LayoutState.EdgeInfo segment = new LayoutState.EdgeInfo();
                    segment.Link = edge.Link;
                    segment.Source = previous;
                    segment.Target = next;
                    segment.IsReversed = edge.IsReversed;
                    previous.OutgoingEdges.Add(segment);
                    next.IncomingEdges.Add(segment);
                    previous = next;
                }
            }
            _vertices = all.ToArray();
        }

        /// <summary>
        /// Orders the layers by the current centres, then makes SweepCount down and up sweeps that
        /// sort each layer by the barycenter of its neighbours, and keeps the order with the
        /// fewest crossings.
        /// </summary>
        private static void OrderLayers()
        {
            _layers = new LayoutState.LayerInfo[_layerCount];
            for (Int32 i = 0; i < _layerCount; i++)
            {
                _layers[i] = new LayoutState.LayerInfo();
                _layers[i].Members = _allLevelNodes.Partitions[i].OrderBy(v => v, new LayoutState.VertexXComparer()).ToList();
                LayoutState.Renumber(_layers[i].Members);
            }
            _positions = _vertices.Select(v => v.Position).ToArray();
            Int32 best = LayoutState.CountCrossings();
            for (_iteration = 0; _iteration < SweepCount && best > 0; _iteration++)
            {
                for (Int32 i = 1; i < _layerCount; i++)
                    LayoutState.SortByBarycenter(_layers[i], true);
                for (Int32 i = _layerCount - 2; i >= 0; i--)
                    LayoutState.SortByBarycenter(_layers[i], false);
                Int32 crossings = LayoutState.CountCrossings();
                if (crossings < best)
                {
                    best = crossings;
                    _positions = _vertices.Select(v => v.Position).ToArray();
                }
            }
            foreach (LayoutState.VertexInfo vertex in _vertices)
                vertex.Position = _positions[vertex.Index];
            foreach (LayoutState.LayerInfo layer in _layers)
                layer.Members = layer.Members.OrderBy(v => v.Position).ToList();
        }

        private static void Renumber(List<LayoutState.VertexInfo> members)
        {
            for (Int32 i = 0; i < members.Count; i++)
            {
                members[i].Position = i;
                members[i].Center.X = i;
            }
        }

        /// <summary>
        /// Sorts one layer by the mean position of its neighbours in the layer above (downward
        /// sweep) or below; a vertex without such neighbours keeps its position.
        /// </summary>
        private static void SortByBarycenter(LayoutState.LayerInfo layer, Boolean downward)
        {
            foreach (LayoutState.VertexInfo vertex in layer.Members)
            {
                List<LayoutState.EdgeInfo> edges = downward ? vertex.IncomingEdges : vertex.OutgoingEdges;
                if (edges.Count == 0)
                    continue;
                double sum = 0.0;
                foreach (LayoutState.EdgeInfo edge in edges)
                    sum += downward ? edge.Source.Position : edge.Target.Position;
                vertex.Center.X = sum / edges.Count;
            }
            layer.Members = layer.Members.OrderBy(v => v, new LayoutState.VertexXComparer()).ToList();
            LayoutState.Renumber(layer.Members);
        }

        /// <summary>
        /// Counts the crossings between each pair of adjacent layers.
        /// </summary>
        private static Int32 CountCrossings()
        {
            Int32 count = 0;
            for (Int32 i = 0; i + 1 < _layerCount; i++)
            {
                List<LayoutState.EdgeInfo> edges = new List<LayoutState.EdgeInfo>();
                foreach (LayoutState.VertexInfo vertex in _layers[i].Members)
                {
                    List<LayoutState.EdgeInfo> outgoing = new List<LayoutState.EdgeInfo>(vertex.OutgoingEdges);
                    outgoing.Sort(new LayoutState.EdgeTargetXComparer());
                    edges.AddRange(outgoing);
                }
                for (Int32 a = 0; a < edges.Count; a++)
                {
                    for (Int32 b = a + 1; b < edges.Count; b++)
                    {
                        if (edges[a].Source.Position < edges[b].Source.Position && edges[a].Target.Position > edges[b].Target.Position)
                            count++;
                    }
                }
            }
            return count;
        }

        /// <summary>
        /// Gives each layer its height and offset, packs each layer with the vertex distance and
        /// moves the vertices towards their neighbours without changing their order. Fills the
        /// routes of the edges with the dummy positions.
        /// </summary>
        private static void PlaceVertices()
        {
            _layerOffset = 0.0;
            for (Int32 i = 0; i < _layerCount; i++)
            {
                LayoutState.LayerInfo layer = _layers[i];
                layer.Height = 0.0;
                foreach (LayoutState.VertexInfo vertex in layer.Members)
                    layer.Height = Math.Max(layer.Height, vertex.BoxSize.Height);
                layer.Offset = _layerOffset;
                _layerOffset += layer.Height + _mainLayerDistance;
                double x = 0.0;
                for (Int32 j = 0; j < layer.Members.Count; j++)
                {
                    if (j > 0)
                        x += LayoutState.Separation(layer.Members[j - 1], layer.Members[j]);
                    layer.Members[j].Center = new Point(x, layer.Offset + layer.Height / HalfHeightDivisor);
                }
                layer.Width = x;
            }

            for (Int32 pass = 0; pass < 2 * SweepCount; pass++)
            {
                Boolean downward = pass % 2 == 0;
                for (Int32 k = 0; k < _layerCount; k++)
                {
                    LayoutState.LayerInfo layer = _layers[downward ? k : _layerCount - 1 - k];
                    Int32 n = layer.Members.Count;
                    double[] desired = new double[n];
                    double[] separation = new double[n];
                    for (Int32 j = 0; j < n; j++)
                    {
                        LayoutState.VertexInfo vertex = layer.Members[j];
                        List<LayoutState.EdgeInfo> edges = downward ? vertex.IncomingEdges : vertex.OutgoingEdges;
                        desired[j] = vertex.Center.X;
                        if (edges.Count > 0)
                            desired[j] = edges.Average(e => downward ? e.Source.Center.X : e.Target.Center.X);
                        if (j > 0)
                            separation[j] = LayoutState.Separation(layer.Members[j - 1], vertex);
                    }
                    double[] placed = LayoutState.PackLayer(desired, separation);
                    for (Int32 j = 0; j < n; j++)
                        layer.Members[j].Center.X = placed[j];
                }
            }

            foreach (LayoutState.VertexInfo vertex in _realNodes)
                vertex.Location = new Point(vertex.Center.X - vertex.BoxSize.Width / HalfWidthDivisor, vertex.Center.Y - vertex.BoxSize.Height / HalfHeightDivisor);
            foreach (LayoutState.EdgeInfo edge in _edges)
            {
                edge.Route = new List<Point>();
                for (LayoutState.VertexInfo dummy = edge.Via; dummy != null; dummy = dummy.Neighbor)
                {
                    LayoutState.LayerInfo layer = _layers[dummy.Rank];
                    edge.Route.Add(new Point(dummy.Center.X, layer.Offset));
                    edge.Route.Add(new Point(dummy.Center.X, layer.Offset + layer.Height));
                }
                if (edge.IsReversed)
                    edge.Route.Reverse();
            }
        }

        /// <summary>
        /// Distance between the centres of two neighbours in a layer; dummy vertices have no
        /// width.
        /// </summary>
        private static double Separation(LayoutState.VertexInfo left, LayoutState.VertexInfo right)
        {
            return (left.BoxSize.Width + right.BoxSize.Width) / HalfWidthDivisor + _mainDistance;
        }

        /// <summary>
        /// Places the members of a layer as near as possible (least squares) to the desired
        /// positions while keeping their order and at least separation[i] between member i - 1
        /// and member i. Pools adjacent violators: members that would come too close form one
        /// block placed at the mean of its wishes.
        /// </summary>
        internal static double[] PackLayer(double[] desired, double[] separation)
        {
            Int32 n = desired.Length;
            double[] offset = new double[n];
            double[] sum = new double[n];
            Int32[] count = new Int32[n];
            Int32 top = -1;
            for (Int32 i = 0; i < n; i++)
            {
                offset[i] = (i == 0) ? 0.0 : offset[i - 1] + separation[i];
                top++;
                sum[top] = desired[i] - offset[i];
                count[top] = 1;
                while (top > 0 && sum[top - 1] / count[top - 1] > sum[top] / count[top])
                {
                    sum[top - 1] += sum[top];
                    count[top - 1] += count[top];
                    top--;
                }
            }
            double[] result = new double[n];
            Int32 k = 0;
            for (Int32 b = 0; b <= top; b++)
            {
                double mean = sum[b] / count[b];
                for (Int32 j = 0; j < count[b]; j++, k++)
                    result[k] = mean + offset[k];
            }
            return result;
        }

        /// <summary>
        /// Throws when the layer or the vertex distance is not greater than 0.
        /// </summary>
        internal static void CheckDistances(double layerDistance, double vertexDistance)
        {
            if (layerDistance <= 0.0)
                throw new ArgumentException(Resources2.LayerDistanceMustBePositive);
            if (vertexDistance <= 0.0)
                throw new ArgumentException(Resources2.VertexDistanceMustBePositive);
        }

        /// <summary>
        /// Throws when the margin contains a negative value.
        /// </summary>
        internal static void CheckMargin(Size marginSize)
        {
            if (marginSize.Width < 0.0 || marginSize.Height < 0.0)
                throw new ArgumentException(Resources2.MarginSizeMustBePositive);
        }

        /// <summary>
        /// The engines work in a frame where the layers go down from the first one: X runs along
        /// a layer and Y across the layers. North puts the first layer at the top, South at the
        /// bottom, West at the left and East at the right. Sizes swap for West and East.
        /// </summary>
        internal static Size LogicalSize(Size size, Orientation orientation)
        {
            if (orientation == Orientation.West || orientation == Orientation.East)
                return new Size(size.Height, size.Width);
            return size;
        }

        internal static Point ToPhysical(Point point, Orientation orientation)
        {
            switch (orientation)
            {
                case Orientation.South:
                    return new Point(point.X, -point.Y);
                case Orientation.West:
                    return new Point(point.Y, point.X);
                case Orientation.East:
                    return new Point(-point.Y, point.X);
                default:
                    return point;
            }
        }

        internal static Point ToLogical(Point point, Orientation orientation)
        {
            switch (orientation)
            {
                case Orientation.South:
                    return new Point(point.X, -point.Y);
                case Orientation.West:
                    return new Point(point.Y, point.X);
                case Orientation.East:
                    return new Point(point.Y, -point.X);
                default:
                    return point;
            }
        }

        /// <summary>
        /// Turns the rectangles and link routes of the layout frame into the orientation, moves
        /// the whole drawing so that its top left corner is at the margin, then applies it.
        /// </summary>
        /// <param name="nodes">Nodes to move</param>
        /// <param name="rects">Rectangle of each node in the layout frame</param>
        /// <param name="links">Links to route</param>
        /// <param name="routes">Bend points of each link in the layout frame, from Org to Dst</param>
        /// <param name="orientation">Orientation of the drawing</param>
        /// <param name="marginSize">Margin around the drawing</param>
        internal static void Arrange(IList<Node> nodes, IList<Rect> rects, IList<Link> links, IList<List<Point>> routes, Orientation orientation, Size marginSize)
        {
            List<Rect> bounds = new List<Rect>();
            List<List<Point>> points = new List<List<Point>>();
            double minX = double.MaxValue;
            double minY = double.MaxValue;
            foreach (Rect rect in rects)
            {
                Point center = LayoutState.ToPhysical(new Point(rect.X + rect.Width / HalfWidthDivisor, rect.Y + rect.Height / HalfHeightDivisor), orientation);
                Size size = LayoutState.LogicalSize(rect.Size, orientation);
                Rect r = new Rect(center.X - size.Width / HalfWidthDivisor, center.Y - size.Height / HalfHeightDivisor, size.Width, size.Height);
                bounds.Add(r);
                minX = Math.Min(minX, r.Left);
                minY = Math.Min(minY, r.Top);
            }
            foreach (List<Point> route in routes)
            {
                List<Point> list = route.Select(p => LayoutState.ToPhysical(p, orientation)).ToList();
                foreach (Point p in list)
                {
                    minX = Math.Min(minX, p.X);
                    minY = Math.Min(minY, p.Y);
                }
                points.Add(list);
            }
            if (bounds.Count == 0)
                return;
            Vector shift = new Vector(marginSize.Width - minX, marginSize.Height - minY);
            for (Int32 i = 0; i < bounds.Count; i++)
                bounds[i] = Rect.Offset(bounds[i], shift);
            foreach (List<Point> list in points)
            {
                for (Int32 i = 0; i < list.Count; i++)
                    list[i] = list[i] + shift;
            }
            LayoutState.Apply(nodes, bounds, links, points);
        }

        /// <summary>
        /// Moves each node through Location (which records the undo task) and sets the points of
        /// each link: its Org end, the bends, its Dst end. The change of the points is recorded
        /// as a LinkStretchTask, in the action that is open, so that Undo gives the link its old
        /// route back. The ends are then placed by the link's own rule (UpdateEnds): on the node's
        /// outline towards the nearest bend.
        /// </summary>
        internal static void Apply(IList<Node> nodes, IList<Rect> rects, IList<Link> links, IList<List<Point>> routes)
        {
            for (Int32 i = 0; i < nodes.Count; i++)
                nodes[i].Location = rects[i].Location;
            for (Int32 i = 0; i < links.Count; i++)
            {
                Link link = links[i];
                List<Point> route = new List<Point>(routes[i]);
                route.Insert(0, LayoutState.CenterOf(link.Org.Bounds));
                route.Add(LayoutState.CenterOf(link.Dst.Bounds));
                if (link.AddFlow != null && link.AddFlow.TaskManager.IsRecording)
                    link.AddFlow.TaskManager.SubmitTask(new Adorners.LinkStretchTask(link));
                link.Points.Clear();
                for (Int32 j = 0; j < route.Count; j++)
                {
                    // A bend on the same place as the point before it is dropped.
                    if (j == 0 || route[j] != route[j - 1] || j == route.Count - 1)
                        link.Points.Add(route[j]);
                }
                link.UpdateEnds();
                link.Refresh();
            }
        }

        private static Point CenterOf(Rect rect)
        {
            return new Point(rect.X + rect.Width / HalfWidthDivisor, rect.Y + rect.Height / HalfHeightDivisor);
        }
    }               
}
