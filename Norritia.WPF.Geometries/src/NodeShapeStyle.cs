namespace Norritia.WPF.Geometries
{
	/// <summary>
	/// Nodes' Shape styles
	/// </summary>
	public enum NodeShapeStyle
	{
		/// <summary>Alternate Process (rounded corners rectangle)</summary>
		AlternateProcess = 0,

		/// <summary>
		/// Card stack
		/// </summary>
		Card = 1,

		/// <summary>
		/// Collate
		/// </summary>
		Collate = 2,

		/// <summary>
		/// Connector arrow
		/// </summary>
		Connector = 3,

		/// <summary>
		/// Data shape (parallelogram)
		/// </summary>
		Data = 4,

		/// <summary>
		/// Decision (rhombus)
		/// </summary>
		Decision = 5,

		/// <summary>
		/// Delay
		/// </summary>
		Delay = 6,

		/// <summary>
		/// Direct access storage
		/// </summary>
		DirectAccessStorage = 7,

		/// <summary>
		/// Display
		/// </summary>
		Display = 8,

		/// <summary>
		/// Document
		/// </summary>
		Document = 9,

		/// <summary>
		/// Ellipse
		/// </summary>
		Ellipse = 10,

		/// <summary>
		/// Extract shape (triangle)
		/// </summary>
		Extract = 11,

		/// <summary>
		/// Hexagon
		/// </summary>
		Hexagon = 12,

		/// <summary>
		/// Internal storage
		/// </summary>
		InternalStorage = 13,

		/// <summary>
		/// Rhombus
		/// </summary>
		Losange = 14,

		/// <summary>
		/// Magnetic disk cylinder
		/// </summary>
		MagneticDisk = 15,

		/// <summary>
		/// Manual input
		/// </summary>
		ManualInput = 16,

		/// <summary>
		/// Manual Operation (trapezoidal)
		/// </summary>
		ManualOperation = 17,

		/// <summary>
		/// Merge (triangle)
		/// </summary>
		Merge = 18,

		/// <summary>
		/// Multidocument
		/// </summary>
		MultiDocument = 19,

		/// <summary>
		/// Octogon
		/// </summary>
		Octogon = 20,

		/// <summary>
		/// Off-Page Connection
		/// </summary>
		OffPageConnection = 21,

		/// <summary>
		/// Oval
		/// </summary>
		Or = 22,

		/// <summary>
		/// Oval
		/// </summary>
		OrGate = 23,

		/// <summary>
		/// Pentagon
		/// </summary>
		Pentagon = 24,

		/// <summary>
		/// Predefined process
		/// </summary>
		PredefinedProcess = 25,

		/// <summary>
		/// Preparation
		/// </summary>
		Preparation = 26,

		/// <summary>
		/// Process rectangle
		/// </summary>
		Process = 27,

		/// <summary>
		/// Process Iso 9000
		/// </summary>
		ProcessIso9000 = 28,

		/// <summary>
		/// Punched tape
		/// </summary>
		PunchedTape = 29, 

		/// <summary>
		/// Rectangle
		/// </summary>
		Rectangle = 30,

		/// <summary>
		/// Rounded corners rectangle
		/// </summary>
		RoundRect = 31,

		/// <summary>
		/// Sequential access storage
		/// </summary>
		SequentialAccessStorage = 32,

		/// <summary>
		/// Stored data (rectangle with rounded corners on one side)
		/// </summary>
		StoredData = 33,

		/// <summary>
		/// Summing Junction
		/// </summary>
		SummingJunction = 34,

		/// <summary>
		/// Sort (rhombus with horizontal line)
		/// </summary>
		Sort = 35,

		/// <summary>
		/// Termination
		/// </summary>
		Termination = 36,

		/// <summary>
		/// Transport
		/// </summary>
		Transport = 37,

		/// <summary>
		/// Triangle
		/// </summary>
		Triangle = 38,

		/// <summary>
		/// Triangle rectangle
		/// </summary>
		TriangleRectangle = 39
	}
}
