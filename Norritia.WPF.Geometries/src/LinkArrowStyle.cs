namespace Norritia.WPF.Geometries
{
	/// <summary>
	/// Link's Arrow styles
	/// </summary>
	public enum LinkArrowStyle
	{
		/// <summary>Arrow</summary>
		Arrow = 0,

		/// <summary>Modern arrow</summary>
		Arrow2 = 1,

		/// <summary>Circle</summary>
		Circle = 2,

		/// <summary>Fork</summary>
		Fork = 3,

		/// <summary>Closed fork</summary>
		ClosedFork = 4,

		/// <summary>Losange</summary>
		Losange = 5,

		/// <summary>Many</summary>
		Many = 6,

		/// <summary>Many optional</summary>
		ManyOptional = 7,

		/// <summary>One</summary>
		One = 8,

		/// <summary>One optional</summary>
		OneOptional = 9,

		/// <summary>One or Many</summary>
		OneOrMany = 10,

		/// <summary>Opened arrow</summary>
		OpenedArrow = 11,

		/// <summary>Half an arrow</summary>
		HalfArrow = 12,

		/// <summary>Half an opened arrow</summary>
		OpenedHalfArrow = 13
	}
}
