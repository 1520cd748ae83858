namespace Norritia.WPF.Geometries {
    /// <summary>
    /// LinkArrowStyle : type of the arrow geometry
    /// </summary>
    public enum LinkArrowStyle {
        /// <summary>
        /// The names and their order are kept as they stand; code may store or compare these values
        /// by position.
        /// </summary>
        Arrow, Arrow2, Circle, Fork, ClosedFork, Losange, Many, ManyOptional, One, OneOptional, OneOrMany, OpenedArrow, HalfArrow, OpenedHalfArrow
    }
}
namespace Norritia.WPF.Geometries {
    /// <summary>
    /// NodeShapeStyle : type of the node geometry
    /// </summary>
    public enum NodeShapeStyle {
        /// <summary>
        /// The names and their order are kept as they stand; code may store or compare these values
        /// by position.
        /// </summary>
        AlternateProcess, Card, Collate, Connector, Data, Decision, Delay, DirectAccessStorage, Display, Document, Ellipse, Extract,
        Hexagon, InternalStorage, Losange, MagneticDisk, ManualInput, ManualOperation, Merge, MultiDocument, Octogon,
        OffPageConnection, Or, OrGate, Pentagon, PredefinedProcess, Preparation, Process, ProcessIso9000, PunchedTape, Rectangle, RoundRect, SequentialAccessStorage, StoredData, SummingJunction, Sort, Termination, Transport, Triangle, TriangleRectangle
    }
}
namespace Norritia.AlgoFlow {
    /// <summary>
    /// ShortedPathStatus : set this element into the open list, close list or whatever...
    /// </summary>
    public enum ShortedPathStatus{NotInList, NowInList, WasInList}
}
