using System;
using System.Collections.Generic;
using System.Linq;
using Norritia.WPF.Flow;
using System.Windows;
using Norritia.WPF.Flow.Layout;

namespace Support
{
    /// <summary>
    /// Series-parallel layout method -- two-terminal series-parallel directed graphs
    /// </summary>
    internal static partial class SeriesParallelLayoutEngine
    {
        /// <summary>
        /// State of one node: its layer (longest path from the source) and its place along the
        /// layer.
        /// </summary>
        private class SPVertex
        {
            internal Node Node;
            internal Int32 Layer;
            internal double X;
            internal Point Center = new Point(0.0, 0.0);
            internal Size BoxSize = new Size(0.0, 0.0);
            internal List<SeriesParallelLayoutEngine.SPEdge> OutEdges = new List<SeriesParallelLayoutEngine.SPEdge>();
            internal List<SeriesParallelLayoutEngine.SPEdge> InEdges = new List<SeriesParallelLayoutEngine.SPEdge>();

            public SPVertex()
            {
            }
        };

        /// <summary>
        /// One link; X is the place of its lane along the layers.
        /// </summary>
        private class SPEdge
        {
            internal Link Link;
            internal SeriesParallelLayoutEngine.SPVertex Source;
            internal SeriesParallelLayoutEngine.SPVertex Target;
            internal double X;
            internal List<Point> Route = new List<Point>();

            public SPEdge()
            {
            }
        };

        private enum SPKind
        {
            Edge,
            Series,
            Parallel
        }

        /// <summary>
        /// A part of the decomposition between the terminals Source and Sink: one edge, a series
        /// of parts (each part's Sink is the next part's Source) or parallel parts.
        /// </summary>
        private class SPComponent
        {
            internal SeriesParallelLayoutEngine.SPKind Kind;
            internal SeriesParallelLayoutEngine.SPVertex Source;
            internal SeriesParallelLayoutEngine.SPVertex Sink;
            internal SeriesParallelLayoutEngine.SPEdge Edge;
            internal List<SeriesParallelLayoutEngine.SPComponent> Parts = new List<SeriesParallelLayoutEngine.SPComponent>();
            internal double Width;
            /// <summary>
            /// Layer of the deepest vertex of the part that has a link into Sink.
            /// </summary>
            internal Int32 Depth;

            public SPComponent()
            {
            }
        };

        // Constants
        private const double DefaultMarginSize = 20.0;
        private const double DefaultLayerDistance = 50.0;
        private const double DefaultVertexDistance = 50.0;
        private const double DefaultVertexSize = 30.0;
        /// <summary>
        /// The bus lines lie a third of the layer distance below the source layer and above the
        /// target layer.
        /// </summary>
        private const double BusDivisor = 3.0;

        // Layout parameters
        private static SPDrawingStyle _drawingStyle = SPDrawingStyle.BusOrthogonalDrawing;
        private static Orientation _orientation = Orientation.North;
        private static double _layerDistance = DefaultLayerDistance;
        private static double _vertexDistance = DefaultVertexDistance;
        private static Size _marginSize = new Size(DefaultMarginSize, DefaultMarginSize);

        // Local variable
        private static List<SeriesParallelLayoutEngine.SPVertex> _vertices = new List<SeriesParallelLayoutEngine.SPVertex>();
        private static List<SeriesParallelLayoutEngine.SPEdge> _edges = new List<SeriesParallelLayoutEngine.SPEdge>();
        private static SeriesParallelLayoutEngine.SPComponent _root = null;
        private static Size _box;

        /// <summary>
        /// Series-parallel layout with the bus drawing, North orientation and default sizes.
        /// </summary>
        /// <param name="addflow">Add flow instance</param>
        internal static void Create(AddFlow addflow)
        {
            SeriesParallelLayoutEngine.Create(addflow, SPDrawingStyle.BusOrthogonalDrawing, Orientation.North, DefaultLayerDistance, DefaultVertexDistance, new Size(DefaultVertexSize, DefaultVertexSize), new Size(DefaultMarginSize, DefaultMarginSize));
        }

        /// <summary>
        /// Series-parallel layout. The graph is decomposed into series and parallel parts
        /// between its single source and single sink; parallel parts sit side by side, series
        /// parts share the middle. Every node gets the vertex size (in the visibility drawing it
        /// is widened into a bar over its links).
        /// </summary>
        /// <param name="addflow">Add flow instance</param>
        /// <param name="drawingStyle">Bus orthogonal, straight line or visibility drawing</param>
        /// <param name="orientation">Side of the source</param>
        /// <param name="layerDistance">Distance between different layers</param>
        /// <param name="vertexDistance">Distance between different Series-Parallel nodes</param>
        /// <param name="vertexSize">Size of each vertex</param>
        /// <param name="marginSize">Margin size for the drawing</param>
        internal static void Create(AddFlow addflow, SPDrawingStyle drawingStyle, Orientation orientation, double layerDistance, double vertexDistance, Size vertexSize, Size marginSize)
        {
            if (addflow == null)
                throw new ArgumentNullException("addflow");
            LayoutState.CheckDistances(layerDistance, vertexDistance);
            if (vertexSize.Width <= 0.0 || vertexSize.Height <= 0.0)
                throw new ArgumentException(Resources2.NodeSizeMustBePositive);
            LayoutState.CheckMargin(marginSize);

            _drawingStyle = drawingStyle;
            _orientation = orientation;
            _layerDistance = layerDistance;
            _vertexDistance = vertexDistance;
            _marginSize = marginSize;
            _box = LayoutState.LogicalSize(vertexSize, orientation);

            SeriesParallelLayoutEngine.BuildGraph(addflow);
            if (_vertices.Count == 0)
                return;
            SeriesParallelLayoutEngine.Decompose();

            if (_root != null)
            {
                SeriesParallelLayoutEngine.Measure(_root);
                _root.Source.X = 0.0;
                _root.Sink.X = 0.0;
                SeriesParallelLayoutEngine.Place(_root, 0.0);
            }
            foreach (SeriesParallelLayoutEngine.SPVertex vertex in _vertices)
            {
                vertex.BoxSize = _box;
                vertex.Center = new Point(vertex.X, vertex.Layer * (_box.Height + _layerDistance) + _box.Height / 2.0);
            }
            foreach (SeriesParallelLayoutEngine.SPEdge edge in _edges)
                SeriesParallelLayoutEngine.RouteEdge(edge);

            List<Node> nodes = new List<Node>();
            List<Rect> rects = new List<Rect>();
            foreach (SeriesParallelLayoutEngine.SPVertex vertex in _vertices)
            {
                vertex.Node.Size = LayoutState.LogicalSize(vertex.BoxSize, _orientation);
                nodes.Add(vertex.Node);
                rects.Add(new Rect(vertex.Center.X - vertex.BoxSize.Width / 2.0, vertex.Center.Y - vertex.BoxSize.Height / 2.0, vertex.BoxSize.Width, vertex.BoxSize.Height));
            }
            LayoutState.Arrange(nodes, rects, _edges.Select(e => e.Link).ToList(), _edges.Select(e => e.Route).ToList(), _orientation, _marginSize);
        }

        /// <summary>
        /// Reads the nodes and links, checks that the graph is acyclic (else the Acyclic message),
        /// and sets the layers by longest path from the sources.
        /// </summary>
        private static void BuildGraph(AddFlow addflow)
        {
            _vertices = new List<SeriesParallelLayoutEngine.SPVertex>();
            _edges = new List<SeriesParallelLayoutEngine.SPEdge>();
            _root = null;
            Dictionary<Node, SeriesParallelLayoutEngine.SPVertex> map = new Dictionary<Node, SeriesParallelLayoutEngine.SPVertex>();
            foreach (Node node in addflow.Items.OfType<Node>())
            {
                SeriesParallelLayoutEngine.SPVertex vertex = new SeriesParallelLayoutEngine.SPVertex();
                vertex.Node = node;
                _vertices.Add(vertex);
                map[node] = vertex;
            }
            foreach (Link link in addflow.Items.OfType<Link>())
            {
                if (link.Org == null || link.Dst == null || !map.ContainsKey(link.Org) || !map.ContainsKey(link.Dst))
                    continue;
                if (link.Org == link.Dst)
                    throw new ArgumentException(Resources2.Acyclic);
                SeriesParallelLayoutEngine.SPEdge edge = new SeriesParallelLayoutEngine.SPEdge();
                edge.Link = link;
                edge.Source = map[link.Org];
                edge.Target = map[link.Dst];
                edge.Source.OutEdges.Add(edge);
                edge.Target.InEdges.Add(edge);
                _edges.Add(edge);
            }

            Dictionary<SeriesParallelLayoutEngine.SPVertex, Int32> inDegree = _vertices.ToDictionary(v => v, v => v.InEdges.Count);
            Queue<SeriesParallelLayoutEngine.SPVertex> queue = new Queue<SeriesParallelLayoutEngine.SPVertex>(_vertices.Where(v => v.InEdges.Count == 0));
            Int32 done = 0;
            while (queue.Count > 0)
            {
                SeriesParallelLayoutEngine.SPVertex vertex = queue.Dequeue();
                done++;
                foreach (SeriesParallelLayoutEngine.SPEdge edge in vertex.OutEdges)
                {
                    edge.Target.Layer = Math.Max(edge.Target.Layer, vertex.Layer + 1);
                    if (--inDegree[edge.Target] == 0)
                        queue.Enqueue(edge.Target);
                }
            }
            if (done != _vertices.Count)
                throw new ArgumentException(Resources2.Acyclic);
        }

        /// <summary>
        /// Reduces the graph by merging parallel parts (same terminals) and series parts (through
        /// a vertex with one part in and one part out) until one part from the source to the
        /// sink is left; otherwise the graph is not series-parallel (SP message). A single node
        /// without links needs no decomposition.
        /// </summary>
        private static void Decompose()
        {
            if (_vertices.Count == 1 && _edges.Count == 0)
                return;
            List<SeriesParallelLayoutEngine.SPVertex> sources = _vertices.Where(v => v.InEdges.Count == 0).ToList();
            List<SeriesParallelLayoutEngine.SPVertex> sinks = _vertices.Where(v => v.OutEdges.Count == 0).ToList();
            if (sources.Count != 1 || sinks.Count != 1)
                throw new ArgumentException(Resources2.SeriesParallel);

            List<SeriesParallelLayoutEngine.SPComponent> parts = new List<SeriesParallelLayoutEngine.SPComponent>();
            foreach (SeriesParallelLayoutEngine.SPEdge edge in _edges)
            {
                SeriesParallelLayoutEngine.SPComponent part = new SeriesParallelLayoutEngine.SPComponent();
                part.Kind = SPKind.Edge;
                part.Edge = edge;
                part.Source = edge.Source;
                part.Sink = edge.Target;
                parts.Add(part);
            }

            Boolean changed = true;
            while (changed && parts.Count > 1)
            {
                changed = false;
                for (Int32 i = 0; i < parts.Count && !changed; i++)
                {
                    for (Int32 j = i + 1; j < parts.Count; j++)
                    {
                        if (parts[i].Source == parts[j].Source && parts[i].Sink == parts[j].Sink)
                        {
                            parts[i] = SeriesParallelLayoutEngine.Compose(SPKind.Parallel, parts[i], parts[j]);
                            parts.RemoveAt(j);
                            changed = true;
                            break;
                        }
                    }
                }
                if (changed)
                    continue;
                foreach (SeriesParallelLayoutEngine.SPVertex vertex in _vertices)
                {
                    if (vertex == sources[0] || vertex == sinks[0])
                        continue;
                    List<SeriesParallelLayoutEngine.SPComponent> inParts = parts.Where(p => p.Sink == vertex).ToList();
                    List<SeriesParallelLayoutEngine.SPComponent> outParts = parts.Where(p => p.Source == vertex).ToList();
                    if (inParts.Count == 1 && outParts.Count == 1)
                    {
                        parts[parts.IndexOf(inParts[0])] = SeriesParallelLayoutEngine.Compose(SPKind.Series, inParts[0], outParts[0]);
                        parts.Remove(outParts[0]);
                        changed = true;
                        break;
                    }
                }
            }
            if (parts.Count != 1 || parts[0].Source != sources[0] || parts[0].Sink != sinks[0])
                throw new ArgumentException(Resources2.SeriesParallel);
            _root = parts[0];
        }

        private static SeriesParallelLayoutEngine.SPComponent Compose(SeriesParallelLayoutEngine.SPKind kind, SeriesParallelLayoutEngine.SPComponent first, SeriesParallelLayoutEngine.SPComponent second)
        {
            SeriesParallelLayoutEngine.SPComponent part = new SeriesParallelLayoutEngine.SPComponent();
            part.Kind = kind;
            part.Source = first.Source;
            part.Sink = second.Sink;
            foreach (SeriesParallelLayoutEngine.SPComponent child in new SeriesParallelLayoutEngine.SPComponent[] { first, second })
            {
                if (child.Kind == kind)
                    part.Parts.AddRange(child.Parts);
                else
                    part.Parts.Add(child);
            }
            return part;
        }

        /// <summary>
        /// Width of a part along the layers: an edge needs none, a series the widest of its parts
        /// and its vertices, a parallel the slots of its parts (at least a vertex wide) with the
        /// vertex distance between them. Sets the Depth of each part and orders the parts of a
        /// parallel.
        /// </summary>
        private static double Measure(SeriesParallelLayoutEngine.SPComponent part)
        {
            foreach (SeriesParallelLayoutEngine.SPComponent child in part.Parts)
                SeriesParallelLayoutEngine.Measure(child);
            switch (part.Kind)
            {
                case SPKind.Series:
                    part.Width = Math.Max(_box.Width, part.Parts.Max(p => p.Width));
                    part.Depth = part.Parts[part.Parts.Count - 1].Depth;
                    break;
                case SPKind.Parallel:
                    part.Width = part.Parts.Sum(p => Math.Max(p.Width, _box.Width)) + (part.Parts.Count - 1) * _vertexDistance;
                    part.Depth = part.Parts.Max(p => p.Depth);
                    // The parts go out from the middle by Depth, to either side in turn. Single
                    // edges stay in the middle, so that an edge between the terminals is straight,
                    // and a straight link into the sink from a part further out passes below the
                    // vertices of the parts nearer the middle instead of through them.
                    List<SeriesParallelLayoutEngine.SPComponent> ordered = new List<SeriesParallelLayoutEngine.SPComponent>();
                    foreach (SeriesParallelLayoutEngine.SPComponent child in part.Parts.OrderBy(p => p.Depth))
                    {
                        if (ordered.Count % 2 == 0)
                            ordered.Add(child);
                        else
                            ordered.Insert(0, child);
                    }
                    part.Parts = ordered;
                    break;
                default:
                    part.Width = 0.0;
                    part.Depth = part.Source.Layer;
                    break;
            }
            return part.Width;
        }

        private static void Place(SeriesParallelLayoutEngine.SPComponent part, double x)
        {
            switch (part.Kind)
            {
                case SPKind.Series:
                    for (Int32 i = 0; i < part.Parts.Count; i++)
                    {
                        if (i > 0)
                            part.Parts[i].Source.X = x;
                        SeriesParallelLayoutEngine.Place(part.Parts[i], x);
                    }
                    break;
                case SPKind.Parallel:
                    double start = x - part.Width / 2.0;
                    foreach (SeriesParallelLayoutEngine.SPComponent child in part.Parts)
                    {
                        double slot = Math.Max(child.Width, _box.Width);
                        SeriesParallelLayoutEngine.Place(child, start + slot / 2.0);
                        start += slot + _vertexDistance;
                    }
                    break;
                default:
                    part.Edge.X = x;
                    break;
            }
        }

        /// <summary>
        /// Straight line: no bends. Bus orthogonal: down from the source to its bus line, along it
        /// to the edge's lane, down the lane to the target's bus line, along it to the target.
        /// Visibility: each vertex becomes a bar over the lanes of its edges, and each edge a
        /// vertical line in its lane from bar to bar.
        /// </summary>
        private static void RouteEdge(SeriesParallelLayoutEngine.SPEdge edge)
        {
            SeriesParallelLayoutEngine.SPVertex source = edge.Source;
            SeriesParallelLayoutEngine.SPVertex target = edge.Target;
            double sourceBottom = source.Center.Y + _box.Height / 2.0;
            double targetTop = target.Center.Y - _box.Height / 2.0;
            edge.Route = new List<Point>();
            switch (_drawingStyle)
            {
                case SPDrawingStyle.BusOrthogonalDrawing:
                    if (source.X == edge.X && target.X == edge.X)
                        break;
                    double busOut = sourceBottom + _layerDistance / BusDivisor;
                    double busIn = targetTop - _layerDistance / BusDivisor;
                    edge.Route.Add(new Point(source.X, busOut));
                    edge.Route.Add(new Point(edge.X, busOut));
                    edge.Route.Add(new Point(edge.X, busIn));
                    edge.Route.Add(new Point(target.X, busIn));
                    break;
                case SPDrawingStyle.VisibilityDrawing:
                    SeriesParallelLayoutEngine.Widen(source, edge.X);
                    SeriesParallelLayoutEngine.Widen(target, edge.X);
                    edge.Route.Add(new Point(edge.X, sourceBottom));
                    edge.Route.Add(new Point(edge.X, targetTop));
                    break;
            }
        }

        /// <summary>
        /// Widens the bar of vertex so that it covers the lane at x and half a vertex beyond it.
        /// </summary>
        private static void Widen(SeriesParallelLayoutEngine.SPVertex vertex, double x)
        {
            double left = Math.Min(vertex.Center.X - vertex.BoxSize.Width / 2.0, x - _box.Width / 2.0);
            double right = Math.Max(vertex.Center.X + vertex.BoxSize.Width / 2.0, x + _box.Width / 2.0);
            vertex.Center.X = (left + right) / 2.0;
            vertex.BoxSize.Width = right - left;
        }
    }
}
