using Norritia.WPF.Flow;

namespace Norritia.AlgoFlow
{
    /// <summary>
    /// This class defines the internal infomation of an edge used in graph algorithms.
    /// It is accessible through the item's Tag property.        
    /// </summary>
    public class Edge
    {
        
        /// <summary>
        /// Indicates whether if the edge has been visited
        /// </summary>
        public bool IsVisited { get; internal set; }
        
        /// <summary>
        /// Indicates whether if the edge is used
        /// </summary>
        public bool IsUsed { get; internal set; }
        
        /// <summary>
        /// Indicates whether if the edge is in a MST
        /// </summary>
        public bool IsInSpanningTree { get; internal set; }
        
        /// <summary>
        /// Indicates whether if the edge is in the shortest path tree
        /// </summary>
        public bool IsInPathTree { get; internal set; }
        
        /// <summary>
        /// A sample cost. 
        /// The default value is 0
        /// </summary>
        public int Cost { get; internal set; }

        /// <summary>
        /// User defined data
        /// </summary>
        public object Tag { get; set; }

        
        /// <summary>
        /// Build a new instance
        /// </summary>
        public Edge()
        {
            // All flags start false and Cost starts at 0, so an edge carries no weight until an
            // algorithm sets one.
            this.IsVisited = false;
            this.IsInSpanningTree = false;
            this.IsInPathTree = false;
            this.IsUsed = false;
            // With every Cost at 0, all paths through these edges add up to the same total.
            this.Cost = 0;
            this.Tag = null;
        }
    }
}
