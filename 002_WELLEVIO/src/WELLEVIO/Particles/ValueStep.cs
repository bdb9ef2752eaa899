namespace WELLEVIO.Particles
{
	/// <summary>
	/// A single value at a given time within a value list.
	/// </summary>
	public struct ValueStep<T>
	{
		public T Value { get; set; }
		/// <summary>
		/// Time at which Value applies; CreateList copies it unchanged into the node.
		/// </summary>
		public float Time { get; set; }
	}
}
