using Norritia.WPF.Flow.Layout;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Resources;

namespace Norritia.WPF.Flow.Layout
{
    /// <summary>
    /// Layout methods for both logical and graphical graph
    /// </summary>
    public static class LayoutFlow
    {
		/// <summary>
        /// Identifies an attached property for nodes representing if it is either logical (true) or graphical (false).
        /// </summary>
        public static readonly DependencyProperty IsLogicalProperty =
            DependencyProperty.RegisterAttached("IsLogical", typeof(Boolean), typeof(Support.LayoutState),
            new FrameworkPropertyMetadata(true));
               
        /// <summary>
        /// Gets attached IsLogical property
        /// </summary>
        public static bool GetIsLogical(DependencyObject item)
        {
            // A null item reads as false, which differs from the registered default of true for a
            // real object.
            if (item == null)
                return false;
            return (bool)item.GetValue(IsLogicalProperty);
        }

        /// <summary>
        /// Sets attached IsLogical property
        /// </summary>
        public static void SetIsLogical(DependencyObject item, bool value)
        {
            // A null item is ignored silently, so callers need no null check of their own.
            if (item != null)
            {
                item.SetValue(IsLogicalProperty, value);
            }
        }
		
		/// <summary>
        /// Hierarchic layout method -- big, large graphs
        /// </summary>
        /// <param name="addflow">Add flow instance</param>
		/// <returns>None</returns>
        public static void HierarchicLayout(AddFlow addflow)
        {
            // Every public layout entry calls this first, so the about box can interrupt any
            // layout before it starts.
            TestDialogBox();
                      
            // The engine keeps its settings in static fields, so layouts running at the same time
            // on different threads can affect each other.
            Support.LayoutState.DoGraph(addflow);
        }

        /// <summary>
        /// Hierarchic layout method -- big, large graphs
        /// </summary>
        /// <param name="addflow">Add flow instance</param>
        /// <param name="layerDistance">Distance between layers</param>
        /// <param name="vertexDistance">Distance between vertices in the same layer</param>
        /// <param name="orientation">Orientation of layout</param>
		/// <param name="marginSize">Margin size around layout</param>
        /// <param name="layerWidth">Layer width for multi-layer node creation: default = 50</param>
		/// <returns>None</returns>
        public static void HierarchicLayout(AddFlow addflow, double layerDistance, double vertexDistance, Orientation orientation, Size marginSize, Int32 layerWidth)
        {
            // The box is modal, so the layout waits until the user closes it.
            TestDialogBox();

            // Range checks on the distances, margin and layer width belong to the engine, which
            // has messages such as "Layer distance must be greater than 0".
            Support.LayoutState.DoGraph(addflow, layerDistance, vertexDistance, orientation, marginSize, layerWidth);
        }

        /// <summary>
        /// Orthogonal grid-based algorithm -- small graphs
        /// </summary>
        /// <param name="addflow">Add flow instance</param>
        /// <returns>None</returns>
		public static void OrthogonalGridLayout(AddFlow addflow)
        {
            TestDialogBox();

            Support.OrthogonalLayout.DoGraph(addflow);
        }

        /// <summary>
        /// Orthogonal grid-based algorithm -- small graphs
        /// </summary>
        /// <param name="addflow">Add flow instance</param>
        /// <param name="orientation">Orientation of layout</param>
        /// <param name="gridSize">Parent node grid size used for link creation</param>
		/// <param name="nodeSizeRatio">Node size ratio, i.e. the number of grid size for smaller node size</param>
		/// <param name="marginSize">Margin size on the gird</param>
        /// <returns>None</returns>
		public static void OrthogonalGridLayout(AddFlow addflow, Orientation orientation, Size gridSize, Int32 nodeSizeRatio, Size marginSize)
        {
            // The engine's resource messages require a positive grid size and a node size ratio
            // between 2 and 99.
            TestDialogBox();

            Support.OrthogonalLayout.DoGraph(addflow, orientation, gridSize, nodeSizeRatio, marginSize);
        }
		
        /// <summary>
        /// Symmetric layout method -- small to medium size graphs
        /// </summary>
        /// <param name="addflow">Add flow instance</param>
        /// <returns>None</returns>
        public static void SymmetricLayout(AddFlow addflow)
        {
            TestDialogBox();

            Support.SymmetricLayoutEngine.DoGraph(addflow);
        }

        /// <summary>
        /// Symmetric layout method -- small to medium size graphs
        /// </summary>
        /// <param name="addflow">Add flow instance</param>
        /// <param name="distance">Distance between vertices</param>
		/// <param name="marginSize">Margin size on the gird</param>
        /// <returns>None</returns>
		public static void SymmetricLayout(AddFlow addflow, double distance, Size marginSize)
        {
            // The distance must be greater than 0 and the margin must not contain a negative
            // value, as the engine's messages state.
            TestDialogBox();

            Support.SymmetricLayoutEngine.DoGraph(addflow, distance, marginSize);
        }

        /// <summary>
        /// Symmetric layout method -- for small to medium size graphs
        /// </summary>
        /// <param name="addflow">Add flow instance</param>
        /// <param name="distance">Distance between vertices</param>
		/// <param name="marginSize">Margin size</param>
		/// <param name="unmoveableNodesAccepted">Whether unmoveable nodes are accepted</param>
		/// <param name="randomStart">Whether random start is used</param>
		/// <param name="sendStepEvent">Whether step events are to be sent</param>
        /// <returns>None</returns>
		public static void SymmetricLayout(AddFlow addflow, double distance, Size marginSize, Boolean unmoveableNodesAccepted, Boolean randomStart, Boolean sendStepEvent)
        {
            // With sendStepEvent true, the engine raises step events that carry the iteration
            // number and a cancel flag.
            TestDialogBox();

            Support.SymmetricLayoutEngine.DoGraph(addflow, distance, marginSize, unmoveableNodesAccepted, randomStart, sendStepEvent);
        }
        
        /// <summary>
        /// Tree layout method
        /// </summary>
        /// <param name="addflow">Add flow instance</param>
        /// <returns>None</returns>
        public static void TreeLayout(AddFlow addflow)
        {
            // Rejects graphs that are not rooted trees, as the RootedTree message states.
            TestDialogBox();

            Support.TreeLayoutEngine.Create(addflow);
        }
        
        /// <summary>
        /// Tree layout method
        /// </summary>
        /// <param name="addflow">Add flow instance</param>
        /// <param name="layerDistance">Distance between layers</param>
        /// <param name="vertexDistance">Distance between vertices in the same layer</param>
        /// <returns>None</returns>
        public static void TreeLayout(AddFlow addflow, double layerDistance, double vertexDistance)
        {
            TestDialogBox();

            Support.TreeLayoutEngine.Create(addflow, layerDistance, vertexDistance);
        }

        /// <summary>
        /// Tree layout method
        /// </summary>
        /// <param name="addflow">Add flow instance</param>
        /// <param name="layerDistance">Distance between different layers</param>
        /// <param name="vertexDistance">Distance between different tree nodes</param>
        /// <param name="drawingStyle">Drawing style for the tree</param>
        /// <param name="orientation">Orientation value for the tree drawing</param>
		/// <param name="marginSize">Margin size for the drawing</param>
        /// <returns>None</returns>
        public static void TreeLayout(AddFlow addflow, double layerDistance, double vertexDistance, TreeDrawingStyle drawingStyle, Orientation orientation, Size marginSize)
        {
            TestDialogBox();

            Support.TreeLayoutEngine.Create(addflow, layerDistance, vertexDistance, drawingStyle, orientation, marginSize);
        }

        /// <summary>
        /// Series-parallel layout method
        /// </summary>
        /// <param name="addflow">Add flow instance</param>
        /// <returns>None</returns>
        public static void SeriesParallelLayout(AddFlow addflow)
        {
            // Needs a series-parallel directed graph, as the SeriesParallel message states.
            TestDialogBox();

            Support.SeriesParallelLayoutEngine.Create(addflow);
        }


        /// <summary>
        /// Series-parallel layout method
        /// </summary>
        /// <param name="addflow">Add flow instance</param>
		/// <param name="drawingStyle">Drawing style for the Series-Parallel drawing</param>
		/// <param name="orientation">Orientation value for the Series-Parallel drawing</param>
		/// <param name="layerDistance">Distance between different layers</param>
		/// <param name="vertexDistance">Distance between different Series-Parallel nodes</param>
		/// <param name="vertexSize">Size of each vertex</param>
		/// <param name="marginSize">Margin size for the drawing</param>
        /// <returns>None</returns>
		public static void SeriesParallelLayout(AddFlow addflow, SPDrawingStyle drawingStyle, Orientation orientation, double layerDistance, double vertexDistance, Size vertexSize, Size marginSize)
        {
            TestDialogBox();

			Support.SeriesParallelLayoutEngine.Create(addflow, drawingStyle, orientation, layerDistance, vertexDistance, vertexSize, marginSize);
        }
        
        
        /// <summary>
        /// Tested for a potential logo dialog
        /// </summary>
        /// <returns>None</returns>
        static void TestDialogBox()
        {   
            // Licensed professional users never see the box, and the tick test is skipped for
            // them.
            if (false == AddFlowLicenseProvider.IsLicensePro())
	        {
                // The tick count acts as a cheap random source. For example, ticks 700 gives 700 %
                // 7 = 0 and the box is shown.
                if (DateTime.Now.Ticks % 7 == 0)
                {
                    AboutDialogBox abd = new AboutDialogBox();
                    // ShowDialog blocks the calling thread until the window closes; the result is
                    // not used.
                    var resu = abd.ShowDialog();
                }
            }
        }

    }
}
