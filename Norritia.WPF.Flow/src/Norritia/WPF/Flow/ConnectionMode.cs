namespace Norritia.WPF.Flow
{
    /// <summary>
    /// Mode for ending links on nodes
    /// </summary>
    public enum ConnectionMode
    {
        /// <summary>
        /// Links are attached at the center of nodes
        /// </summary>
        Center,
        /// <summary>
        /// Links are attached to the nearest point on attached node
        /// </summary>
        Anywhere,
        /// <summary>
        /// Links are attached on Pins (A pin can exist on each node side)
        /// </summary>
        Pin,
        /// <summary>
        /// Links are attached at the center of node and near node when node is superposed to link 
        /// (DestinationDecisionDistance and OriginDecisionDistance of link are used as criteria to know
        /// if a link must be attached at the center of node or nearest point on node)
        /// </summary>
        LinkDecision
    }
}
