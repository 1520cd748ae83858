using System;
using System.Collections.Generic;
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

            private List<LayoutState.VertexInfo> _levelNodes1;                
            private Int32 _levelCount1;         
            private Int32 _maxLevelNodeCount1;

            /// <summary>
            /// The layering work happens in Initialize1, during construction.
            /// </summary>
            internal LayerBuilder(List<LayoutState.VertexInfo> node) 
            {
                this._levelNodes1 = node;
                this.Initialize1();
            }
                        
            internal Int32 CurrentLayer
            {
                get
                {
                    // Gives the number of levels that the builder found.
                    return this._levelCount1;
                }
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
        private static Size _mainMarginSizeTop = new Size(20.0, 20.0);                      // top margin size
        private static double _mainDistance = 50.0;                                         // distance between nodes
        private static double _mainLayerDistance = 50.0;                                    // distance between layers
        /// <summary>
        /// A value of 0 is the default layer width.
        /// </summary>
        private static Int32 _mainLayerWidth = 0;                                           // routing control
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

        private static double _unitLength;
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
    }               
}
