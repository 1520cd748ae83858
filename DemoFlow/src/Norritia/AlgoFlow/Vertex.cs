using Norritia.WPF.Flow;

namespace Norritia.AlgoFlow
{
    /// <summary>
    /// Specifies the status of a vertex in the dijsktra's alogorithm
    /// </summary>
    public enum ShortedPathStatus
    {
        /// <summary>
        /// The vertex has not been discovered
        /// </summary>
        NotInList,
        /// <summary>
        /// The vertexx has been discovered but not selected
        /// </summary>
        NowInList,
        /// <summary>
        /// The vertex is selected and the path is shortest from the source
        /// </summary>
        WasInList
    }

    /// <summary>
    /// This class defines the internal infomation of a vertex used in graph algorithms.
    /// It is accessible through the item's Tag property.        
    /// </summary>
    public class Vertex
    {
        
        /// <summary>
        /// Indicates whether if the vertex has been visited
        /// </summary>
        public bool IsVisited { get; internal set; }

        /// <summary>
        /// Indicates whether if the vertex has been marked
        /// </summary>
        public bool IsMarked { get; internal set; }

        /// <summary>
        /// Indicates whether if the vertex is an articulation in an undirected graph
        /// </summary>
        public bool IsArticulation { get; internal set; }

        /// <summary>
        /// The number of the connected component
        /// </summary>
        public int ConnectedPart { get; internal set; }

        /// <summary>
        /// The number of the biconnected component
        /// </summary>
        public int BiconnectedPart { get; internal set; }

        /// <summary>
        /// Used in topological sort
        /// </summary>
        public int PostOrderNumber { get; internal set; }

        /// <summary>
        /// Used in topological sort
        /// </summary>
        public int VisitOrder { get; internal set; }
        
        /// <summary>
        /// Used in dijkstra's algorithm
        /// </summary>
        public int Dist { get; internal set; }

        /// <summary>
        /// Used in dijkstra's algorithm
        /// </summary>
        public ShortedPathStatus Status { get; internal set; }

        /// <summary>
        /// Used in dijkstra's algorithm
        /// </summary>
        public Link InLink { get; set; }
        
        /// <summary>
        /// User defined data
        /// </summary>
        public object Tag { get; set; }

        /// <summary>
        /// Build a new instance
        /// </summary>
        public Vertex()
        {
            // Every field is reset to its default so a graph algorithm starts from a fresh state;
            // Status begins as NotInList and InLink as null, meaning no vertex has been reached
            // yet.
            this.ConnectedPart = 0;
            this.BiconnectedPart = 0;
            this.IsVisited = false;
            this.IsMarked = false;
            this.IsArticulation = false;
            this.InLink = null;
            // A vertex moves from NotInList to NowInList when discovered and to WasInList
            // once its Dist is final; starting anywhere but NotInList would skip discovery.
            this.Status = ShortedPathStatus.NotInList;
            this.PostOrderNumber = 0;
            this.VisitOrder = 0;
            // Dist starts at 0 and is only meaningful once Status has left NotInList.
            this.Dist = 0;
            this.Tag = null;
        }

    }
}
