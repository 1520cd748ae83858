using System;
using System.Collections.Generic;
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
            internal List<OrthogonalLayout.GridVertex>[] Partitions;

            private List<OrthogonalLayout.GridVertex> _levelNodes2;                
            private Int32 _levelCount2;         
            private Int32 _maxLevelNodeCount2;

            internal GridLayerBuilder(List<OrthogonalLayout.GridVertex> node) 
            {
                this._levelNodes2 = node;
                this.Initialize2();
            }

            internal Int32 CurrentLayer
            {
                get
                {
                    return this._levelCount2;
                }
            }
        }

        /// <summary>
        /// One cell of the grid layout, which may be a real node or a dummy. Dummy vertices have no
        /// Node and stand for bends in long links.
        /// </summary>
        private class GridVertex  
        {                       
            internal Boolean Visited;
            internal Node Node;
            internal object Tag;
            internal OrthogonalLayout.GridVertex Parent;
            /// <summary>
            /// The edge that leads to Parent in the spanning tree built during traversal.
            /// </summary>
            internal OrthogonalLayout.GridEdge ParentEdge;
            internal Int32 Rank;
            internal Int32 Position;
            internal Boolean IsDummy;
            internal Int32 Column;
            internal Int32 Row;
            internal Int32 Level;
            internal Int32 Depth;

            internal List<OrthogonalLayout.GridEdge> InEdges = new List<OrthogonalLayout.GridEdge>();
            internal List<OrthogonalLayout.GridEdge> OutEdges = new List<OrthogonalLayout.GridEdge>();
            internal List<OrthogonalLayout.GridEdge> AllEdges = new List<OrthogonalLayout.GridEdge>();

            public GridVertex()
            {
            }
        }

        /// <summary>
        /// A link on the grid; Vertices lists the dummies it passes through, and Route holds the
        /// points that are drawn.
        /// </summary>
        private class GridEdge  
        {                       
            internal OrthogonalLayout.GridVertex Source;
            internal OrthogonalLayout.GridVertex Target;
            internal Link Link;
            internal object Tag;
            internal Boolean IsReversed;
            internal Int32 Rank;
            internal List<OrthogonalLayout.GridVertex> Vertices = new List<OrthogonalLayout.GridVertex>();
            internal List<OrthogonalLayout.GridEdge> Neighbors = new List<OrthogonalLayout.GridEdge>();
            // Drawing points
            internal List<Point> Route = new List<Point>();

            public GridEdge()
            {
            }
        }

        /// <summary>
        /// Sorts edges by Rank in ascending order; equal ranks give 0, so the order among them is
        /// not kept.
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
        /// The default ratio must stay inside the valid range of 2 to 99 checked by the engine.
        /// </summary>
        private const Int32 DefaultNodeSizeRatio = 50;
        private const double DefaultGridSize = 20.0;
        private const double DefaultStretchSize = 20.0;
        private const double DefaultMarginSize = 20.0;

        private static IEnumerable<Node> _nodes = null;                         // node collection
        private static Orientation _orientation = Orientation.North;	        // orientation
        /// <summary>
        /// The grid cell size; positions are whole multiples of it. For example, column 3 at a
        /// width of 20 starts at x 60.
        /// </summary>
        private static Size _gridSize = new Size(20.0, 20.0);                   // grid size
        private static Int32 _nodeSizeRatio = 50;                               // node size ratio
        private static Size _mainMarginSizeTopLeft = new Size(20.0, 20.0);      // Margin value

        // Local value
        private static List<OrthogonalLayout.GridVertex> _realNodes = new List<OrthogonalLayout.GridVertex>();
        /// <summary>
        /// Holds dummy vertices kept apart from real ones, so they can be dropped after routing.
        /// </summary>
        private static List<OrthogonalLayout.GridVertex> _virtualNodes = new List<OrthogonalLayout.GridVertex>();

        static Size _stretchSize = new Size(20.0, 20.0);                        // Stretch value
        
        static OrthogonalLayout.GridLayerBuilder _levels = null;				// all levels
        static List<OrthogonalLayout.GridVertex> _acyclicRoots = null;          // Initial acyclic root nodes

        /// <summary>
        /// These counters are static and are reset for each layout.
        /// </summary>
        static Int32 _linkCount = 0;
	    static Int32 _areaHeight = 0;
        static Int32 _areaWidth = 0;
    }    
}
