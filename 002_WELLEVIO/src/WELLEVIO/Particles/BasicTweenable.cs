namespace WELLEVIO.Particles
{
	/// <summary>
	/// A property given as a start and an end value over a particle's life.
	/// </summary>
	public class BasicTweenable<T>
	{
		public T start;
		public T end;
	}
}
