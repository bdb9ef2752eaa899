namespace WELLEVIO.Particles
{
	/// <summary>
	/// A property given as a list of values over a particle's life (times 0 to 1), optionally stepped.
	/// </summary>
	public class ValueList<T>
	{
		public ValueStep<T>[] List;
		public bool IsStepped;
	}
}
