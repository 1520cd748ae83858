using System;
using System.Collections.Generic;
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
            private List<SymmetricLayoutEngine.SymmetricVertex> _mLevelNodes1;                
            private Int32 _levelCnt1;         
            private Int32 _maxLevelNodeCnt;

            /// <summary>
            /// The levels are built inside Initialize, during construction.
            /// </summary>
            internal SymmetricLayerBuilder(List<SymmetricLayoutEngine.SymmetricVertex> node) 
            {
                this._mLevelNodes1 = node;
                this.Initialize();
            }
            
            internal Int32 CurrentLayer
            {
                get
                {
                    return this._levelCnt1;
                }
            }            
        };

        /// <summary>
        /// State of one vertex in the force-directed symmetric layout; CanMove is false for nodes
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
            internal Boolean CanMove = true;
            internal Boolean MoveAllowed = true;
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
        
        private static double _mainDistance = 50.0;                             // Distance between nodes
        private static Size _mainMarginSizeTopLeft = new Size(20.0, 20.0);      // Margin value
        private static Boolean _mainRandomDefaultAccepted = false;              // Random default start
        /// <summary>
        /// When true, nodes that cannot move keep their position, as set by
        /// unmoveableNodesAccepted.
        /// </summary>
        private static Boolean _mainLocationNodeAccepted = true;	            // Unmovable nodes
        private static Boolean _mainSendCondition = false;                      // Event communication switch
        
        /// <summary>
        /// Rect.Empty until a layout has run.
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
        private static double _ux;
        private static double _vx;
        private static double _basicUnit;
        private static double _stepOrNot;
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
        public static event StepEventHandler Step2;
    }
}
