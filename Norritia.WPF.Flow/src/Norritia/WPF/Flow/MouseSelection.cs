namespace Norritia.WPF.Flow
{
    /// <summary>
    /// Mouse selection options for a FlowChart
    /// </summary>
    public enum MouseSelection
    {
        /// <summary>
        /// Mouse down select node and start it's movement
        /// </summary>
        Node,
        /// <summary>
        /// Mouse down start caption movement
        /// </summary>
        Caption,
        /// <summary>
        /// Mouse down select node and create a selection rectangle. Selection is on nodes only.
        /// </summary>
        Selection,
        /// <summary>
        /// Mouse down select node and create a selection rectangle. Captions are included.
        /// </summary>
        Selection2,
        /// <summary>
        /// Mouse down scroll diagram. This is like elements are moved.
        /// </summary>
        Pan,
        /// <summary>
        /// Mouse down start a zoom in on diagram.
        /// </summary>
        Zoom,
        /// <summary>
        /// Mouse down create a rectangle programatically. DrawRectangleStart is raised.
        /// </summary>
        DrawRectangle,
        /// <summary>
        /// Mouse down does nothing.
        /// </summary>
        None
    }
}
