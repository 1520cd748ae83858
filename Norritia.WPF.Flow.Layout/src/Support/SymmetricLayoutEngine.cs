using System;
using System.Collections.Generic;
using System.Linq;
using Norritia.WPF.Flow;
using System.Windows;
using Norritia.WPF.Flow.Layout;

namespace Support
{
    internal static partial class SymmetricLayoutEngine
    {
        // Internal class
        private partial class SymmetricLayerBuilder  
        {                       
            internal List<SymmetricLayoutEngine.SymmetricVertex>[] Partitions;
            private List<SymmetricLayoutEngine.SymmetricVertex> _levelNodes;                
            private Int32 _levelCount;         
            private Int32 _maxLevelNodeCount;

            /// <summary>
            /// The levels are built inside Initialize, during construction.
            /// </summary>
            internal SymmetricLayerBuilder(List<SymmetricLayoutEngine.SymmetricVertex> vertices) 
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
            /// Puts every vertex into the partition of its Layer and counts the levels and the
            /// widest level.
            /// </summary>
            private void Initialize()
            {
                this._levelCount = 0;
                foreach (SymmetricLayoutEngine.SymmetricVertex vertex in this._levelNodes)
                    this._levelCount = Math.Max(this._levelCount, vertex.Layer + 1);
                this.Partitions = new List<SymmetricLayoutEngine.SymmetricVertex>[this._levelCount];
                for (Int32 i = 0; i < this._levelCount; i++)
                    this.Partitions[i] = new List<SymmetricLayoutEngine.SymmetricVertex>();
                foreach (SymmetricLayoutEngine.SymmetricVertex vertex in this._levelNodes)
                    this.Partitions[vertex.Layer].Add(vertex);
                this._maxLevelNodeCount = 0;
                foreach (List<SymmetricLayoutEngine.SymmetricVertex> level in this.Partitions)
                    this._maxLevelNodeCount = Math.Max(this._maxLevelNodeCount, level.Count);
            }
        };

        /// <summary>
        /// State of one vertex in the force-directed symmetric layout; CanMoveX is false for nodes
        /// held in place.
        /// </summary>
        private class SymmetricVertex  {                       
            internal Int32 Index;
            internal Node Node;
            internal object Tag;
            internal Point Position;
            /// <summary>
            /// Energy and Displacement are used to tell when a vertex has settled.
            /// </summary>
            internal double Energy;
            internal double Displacement;
            internal double Mass;
            internal Int32 Layer;
            internal Int32 Column;
            internal Point Location = new Point(0.0, 0.0);
            /// <summary>
            /// Size.Empty has negative infinite width and height, which marks that the box size has
            /// not been read yet.
            /// </summary>
            internal Size BoxSize = Size.Empty;
            internal Boolean CanMoveX = true;
            internal Boolean CanMoveY = true;
            internal List<SymmetricLayoutEngine.SymmetricVertex> Neighbors = new List<SymmetricLayoutEngine.SymmetricVertex>();

            public SymmetricVertex()
            {
            }
        };

        // Constants
        private const double DefaultDistance = 50.0;
        private const double DefaultMarginSize = 20.0;
        /// <summary>
        /// A hard limit on iterations, so the layout always stops even when it never converges.
        /// </summary>
        private const Int32 MaxIterations = 1000;
        private const Int32 SweepCount = 3;
        private const double BasicUnit = 1.5;
        private const double AttractionFactor = 0.06;
        /// <summary>
        /// The repulsion factor here is 0.055, which differs from the hierarchic engine's 0.05.
        /// </summary>
        private const double RepulsionFactor = 0.055;
        private const double SpringFactor = 0.4;
        private const double DampingFactor = 0.9;
        /// <summary>
        /// The step size is kept between MinStep and MaxStep, so one move is at most 1.0 units
        /// times the unit scale.
        /// </summary>
        private const double MaxStep = 1.0;
        private const double MinStep = 0.01;
        /// <summary>
        /// The layout counts as converged once the change falls below this value.
        /// </summary>
        private const double Tolerance = 0.005;
        private const double UnitScale = 1.0;
        
        private static IEnumerable<Node> _nodes = null;                         // node collection
        
        private static double _mainDistance = DefaultDistance;                  // Distance between nodes
        private static Size _mainMarginSizeTopLeft = new Size(DefaultMarginSize, DefaultMarginSize); // Margin value
        private static Boolean _randomStart = false;                            // Random default start
        /// <summary>
        /// When true, nodes that cannot move keep their position, as set by
        /// unmoveableNodesAccepted.
        /// </summary>
        private static Boolean _unmoveableNodesAccepted = true;                 // Unmovable nodes
        private static Boolean _sendStepEvent = false;                          // Event communication switch
        
        /// <summary>
        /// Stays Rect.Empty: the layout neither sets nor reads it.
        /// </summary>
        private static Rect _mainLayoutSize = Rect.Empty;					    // Calculated layout size
                

        private static SymmetricLayerBuilder _levels = null;				    // Table nodes

        private static List<SymmetricLayoutEngine.SymmetricVertex> _virtualNodes = null;
        private static List<SymmetricLayoutEngine.SymmetricVertex> _realNodes = new List<SymmetricLayoutEngine.SymmetricVertex>();
        private static int[]  _distribution = null;							    // Table of distribution

        private static Int32 _iterationCount;
        /// <summary>
        /// Used only for the random start that randomStart selects.
        /// </summary>
        private static Random _random;
        private static double _startx;
        private static double _maxx;
        private static double _minx;
        private static double _sumx;
        private static double _lastx;
        private static double _shiftX;
        private static double _shiftY;
        private static double _basicUnit;
        private static double _step;
        private static double _starty;
        private static double _maxy;
        private static double _miny;
        private static double _sumy;
        private static Int32 _moveCount;
        private static Point _lastPoint;

        // Event
        public delegate void StepEventHandler(object sender, StepEventArgs e);	
        /// <summary>
        /// Raised once per step when step events are on; it is static, so handlers stay attached
        /// across calls until they are removed.
        /// </summary>
        public static event StepEventHandler Step;

        /// <summary>
        /// Symmetric layout with the default distance and margins.
        /// </summary>
        /// <param name="addflow">Add flow instance</param>
        internal static void DoGraph(AddFlow addflow)
        {
            SymmetricLayoutEngine.DoGraph(addflow, DefaultDistance, new Size(DefaultMarginSize, DefaultMarginSize));
        }

        /// <summary>
        /// Symmetric layout from the current positions; unmoveable nodes keep their place, and no
        /// step event is sent.
        /// </summary>
        /// <param name="addflow">Add flow instance</param>
        /// <param name="distance">Distance between vertices</param>
        /// <param name="marginSize">Margin size</param>
        internal static void DoGraph(AddFlow addflow, double distance, Size marginSize)
        {
            SymmetricLayoutEngine.DoGraph(addflow, distance, marginSize, true, false, false);
        }

        /// <summary>
        /// Force-directed (spring) layout. Every pair of vertices repels, every link pulls its
        /// ends together; the vertices move step by step until the largest move is below
        /// Tolerance or MaxIterations is reached. Lengths are counted in units such that linked
        /// vertices settle about BasicUnit units apart, that is, distance plus the mean node
        /// size.
        /// </summary>
        /// <param name="addflow">Add flow instance</param>
        /// <param name="distance">Distance between vertices</param>
        /// <param name="marginSize">Margin size</param>
        /// <param name="unmoveableNodesAccepted">When true, a node that is not IsXMoveable (IsYMoveable) keeps its X (Y)</param>
        /// <param name="randomStart">When true, starts from random places instead of the current ones</param>
        /// <param name="sendStepEvent">When true, raises Step after each step; a handler stops the layout with Cancel</param>
        internal static void DoGraph(AddFlow addflow, double distance, Size marginSize, Boolean unmoveableNodesAccepted, Boolean randomStart, Boolean sendStepEvent)
        {
            if (addflow == null)
                throw new ArgumentNullException("addflow");
            if (distance <= 0.0)
                throw new ArgumentException(Resources2.DistanceMustBePositive);
            LayoutState.CheckMargin(marginSize);

            _mainDistance = distance;
            _mainMarginSizeTopLeft = marginSize;
            _unmoveableNodesAccepted = unmoveableNodesAccepted;
            _randomStart = randomStart;
            _sendStepEvent = sendStepEvent;
            _nodes = addflow.Items.OfType<Node>().ToList();

            SymmetricLayoutEngine.BuildGraph(addflow);
            if (_realNodes.Count == 0)
                return;
            SymmetricLayoutEngine.StartPositions();
            SymmetricLayoutEngine.Iterate();
            SymmetricLayoutEngine.WriteBack(addflow);
        }

        /// <summary>
        /// One vertex per node, neighbours from the links (both directions, once). CanMoveX tells
        /// whether X may change and CanMoveY whether Y may change.
        /// </summary>
        private static void BuildGraph(AddFlow addflow)
        {
            _realNodes = new List<SymmetricLayoutEngine.SymmetricVertex>();
            Dictionary<Node, SymmetricLayoutEngine.SymmetricVertex> map = new Dictionary<Node, SymmetricLayoutEngine.SymmetricVertex>();
            double extent = 0.0;
            foreach (Node node in _nodes)
            {
                SymmetricLayoutEngine.SymmetricVertex vertex = new SymmetricLayoutEngine.SymmetricVertex();
                vertex.Index = _realNodes.Count;
                vertex.Node = node;
                vertex.BoxSize = node.Size;
                vertex.Location = node.Location;
                vertex.Mass = 1.0;
                vertex.CanMoveX = !_unmoveableNodesAccepted || node.IsXMoveable;
                vertex.CanMoveY = !_unmoveableNodesAccepted || node.IsYMoveable;
                extent += Math.Max(node.Size.Width, node.Size.Height);
                _realNodes.Add(vertex);
                map[node] = vertex;
            }
            if (_realNodes.Count == 0)
                return;
            foreach (Link link in addflow.Items.OfType<Link>())
            {
                if (link.Org == null || link.Dst == null || link.Org == link.Dst || !map.ContainsKey(link.Org) || !map.ContainsKey(link.Dst))
                    continue;
                SymmetricLayoutEngine.SymmetricVertex org = map[link.Org];
                SymmetricLayoutEngine.SymmetricVertex dst = map[link.Dst];
                if (!org.Neighbors.Contains(dst))
                {
                    org.Neighbors.Add(dst);
                    dst.Neighbors.Add(org);
                }
            }
            _basicUnit = (_mainDistance + extent / _realNodes.Count) / BasicUnit;
        }

        /// <summary>
        /// Start positions in units: the current centres, or with randomStart rings around a
        /// random centre, one ring per breadth-first level of each connected part, at random
        /// angles. Held axes keep the current centre.
        /// </summary>
        private static void StartPositions()
        {
            foreach (SymmetricLayoutEngine.SymmetricVertex vertex in _realNodes)
            {
                vertex.Position = new Point((vertex.Location.X + vertex.BoxSize.Width / 2.0) / _basicUnit, (vertex.Location.Y + vertex.BoxSize.Height / 2.0) / _basicUnit);
                vertex.Displacement = 0.0;
                vertex.Energy = 0.0;
            }
            if (!_randomStart)
                return;

            if (_random == null)
                _random = new Random();
            foreach (SymmetricLayoutEngine.SymmetricVertex vertex in _realNodes)
                vertex.Layer = -1;
            foreach (SymmetricLayoutEngine.SymmetricVertex first in _realNodes)
            {
                if (first.Layer >= 0)
                    continue;
                first.Layer = 0;
                Queue<SymmetricLayoutEngine.SymmetricVertex> queue = new Queue<SymmetricLayoutEngine.SymmetricVertex>();
                queue.Enqueue(first);
                while (queue.Count > 0)
                {
                    SymmetricLayoutEngine.SymmetricVertex vertex = queue.Dequeue();
                    foreach (SymmetricLayoutEngine.SymmetricVertex neighbor in vertex.Neighbors)
                    {
                        if (neighbor.Layer < 0)
                        {
                            neighbor.Layer = vertex.Layer + 1;
                            queue.Enqueue(neighbor);
                        }
                    }
                }
            }
            _levels = new SymmetricLayoutEngine.SymmetricLayerBuilder(_realNodes);
            _distribution = new int[_levels.LayerCount];
            _startx = _realNodes.Average(v => v.Position.X);
            _starty = _realNodes.Average(v => v.Position.Y);
            for (Int32 layer = 0; layer < _levels.LayerCount; layer++)
            {
                _distribution[layer] = _levels.Partitions[layer].Count;
                for (Int32 column = 0; column < _distribution[layer]; column++)
                {
                    SymmetricLayoutEngine.SymmetricVertex vertex = _levels.Partitions[layer][column];
                    vertex.Column = column;
                    double angle = _random.NextDouble() * 2.0 * Math.PI;
                    double radius = (layer + _random.NextDouble()) * BasicUnit;
                    if (vertex.CanMoveX)
                        vertex.Position.X = _startx + radius * Math.Cos(angle);
                    if (vertex.CanMoveY)
                        vertex.Position.Y = _starty + radius * Math.Sin(angle);
                }
            }
        }

        /// <summary>
        /// The force loop. Repulsion RepulsionFactor / d^2 between every pair, attraction
        /// AttractionFactor * (d - UnitScale) along the links; a move is SpringFactor times the
        /// force, at most the step. The step grows back towards MaxStep while the energy falls,
        /// and shrinks by DampingFactor (down to MinStep) when it rises.
        /// </summary>
        private static void Iterate()
        {
            Int32 n = _realNodes.Count;
            Vector[] forces = new Vector[n];
            _step = MaxStep;
            double lastEnergy = double.MaxValue;
            for (_iterationCount = 0; _iterationCount < MaxIterations; _iterationCount++)
            {
                for (Int32 i = 0; i < n; i++)
                    forces[i] = new Vector(0.0, 0.0);
                for (Int32 i = 0; i < n; i++)
                {
                    SymmetricLayoutEngine.SymmetricVertex v = _realNodes[i];
                    for (Int32 j = i + 1; j < n; j++)
                    {
                        SymmetricLayoutEngine.SymmetricVertex w = _realNodes[j];
                        Vector delta = v.Position - w.Position;
                        double d = delta.Length;
                        if (d < MinStep)
                        {
                            // Vertices on the same place part in a direction given by their indexes.
                            delta = new Vector(Math.Cos(i + j), Math.Sin(i + j)) * MinStep;
                            d = MinStep;
                        }
                        Vector force = delta / d * (RepulsionFactor / (d * d));
                        if (v.Neighbors.Contains(w))
                            force -= delta / d * (AttractionFactor * (d - UnitScale));
                        forces[i] += force;
                        forces[j] -= force;
                    }
                }

                double energy = 0.0;
                double largest = 0.0;
                for (Int32 i = 0; i < n; i++)
                {
                    SymmetricLayoutEngine.SymmetricVertex v = _realNodes[i];
                    Vector move = forces[i] * (SpringFactor / v.Mass);
                    if (!v.CanMoveX)
                        move.X = 0.0;
                    if (!v.CanMoveY)
                        move.Y = 0.0;
                    if (move.Length > _step * UnitScale)
                        move *= _step * UnitScale / move.Length;
                    v.Position += move;
                    v.Displacement = move.Length;
                    v.Energy = forces[i].LengthSquared;
                    energy += v.Energy;
                    largest = Math.Max(largest, v.Displacement);
                }
                if (energy < lastEnergy)
                    _step = Math.Min(MaxStep, _step / DampingFactor);
                else
                    _step = Math.Max(MinStep, _step * DampingFactor);
                lastEnergy = energy;

                if (_sendStepEvent && Step != null)
                {
                    StepEventArgs args = new StepEventArgs(_iterationCount);
                    Step(null, args);
                    if (args.Cancel != null && args.Cancel.Cancel)
                        break;
                }
                if (largest < Tolerance)
                    break;
            }
        }

        /// <summary>
        /// Moves the nodes and draws the links straight. Without held nodes the drawing goes to
        /// the margin; with held nodes these keep their place, and the moving nodes are shifted
        /// together only as far as needed to stay inside the margin.
        /// </summary>
        private static void WriteBack(AddFlow addflow)
        {
            Boolean held = _realNodes.Any(v => !v.CanMoveX || !v.CanMoveY);
            List<Node> nodes = new List<Node>();
            List<Rect> rects = new List<Rect>();
            _minx = double.MaxValue;
            _miny = double.MaxValue;
            foreach (SymmetricLayoutEngine.SymmetricVertex vertex in _realNodes)
            {
                Point location = new Point(vertex.Position.X * _basicUnit - vertex.BoxSize.Width / 2.0, vertex.Position.Y * _basicUnit - vertex.BoxSize.Height / 2.0);
                if (!vertex.CanMoveX)
                    location.X = vertex.Location.X;
                if (!vertex.CanMoveY)
                    location.Y = vertex.Location.Y;
                vertex.Location = location;
                _minx = Math.Min(_minx, location.X);
                _miny = Math.Min(_miny, location.Y);
            }
            _shiftX = _mainMarginSizeTopLeft.Width - _minx;
            _shiftY = _mainMarginSizeTopLeft.Height - _miny;
            if (held)
            {
                _shiftX = Math.Max(0.0, _mainMarginSizeTopLeft.Width - _realNodes.Where(v => v.CanMoveX).Select(v => v.Location.X).DefaultIfEmpty(double.MaxValue).Min());
                _shiftY = Math.Max(0.0, _mainMarginSizeTopLeft.Height - _realNodes.Where(v => v.CanMoveY).Select(v => v.Location.Y).DefaultIfEmpty(double.MaxValue).Min());
            }
            foreach (SymmetricLayoutEngine.SymmetricVertex vertex in _realNodes)
            {
                Point location = vertex.Location;
                if (vertex.CanMoveX)
                    location.X += _shiftX;
                if (vertex.CanMoveY)
                    location.Y += _shiftY;
                nodes.Add(vertex.Node);
                rects.Add(new Rect(location, vertex.BoxSize));
            }

            List<Link> links = new List<Link>();
            List<List<Point>> routes = new List<List<Point>>();
            foreach (Link link in addflow.Items.OfType<Link>())
            {
                if (link.Org == null || link.Dst == null || link.Org == link.Dst || !_nodes.Contains(link.Org) || !_nodes.Contains(link.Dst))
                    continue;
                links.Add(link);
                routes.Add(new List<Point>());
            }
            LayoutState.Apply(nodes, rects, links, routes);
        }
    }
}
