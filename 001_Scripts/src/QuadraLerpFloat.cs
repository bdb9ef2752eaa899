/// <summary>
/// same as LerpFLoat, but for 4 lerps
/// </summary>
public class QuadraLerpFloat
{
	/// <summary>
	/// Four smoothing stages: x1 follows the target, each later stage follows the one before at
	/// half the rate, and x4 is the value read out.
	/// </summary>
	private float x1;
	private float x2;
	private float x3;
	private float x4;

	public QuadraLerpFloat(float x0 = 0)
	{
		x4 = x3 = x2 = x1 = x0;
	}
	public static implicit operator float(QuadraLerpFloat x) => x.x4;
	public static implicit operator QuadraLerpFloat(float x) => new QuadraLerpFloat(x);

	//doubletime lerp
	public void LerpTo(float x0, float t, float exceedMin = float.MaxValue, float exceedMax = float.MaxValue)
	{
		float diff = MathHelper.Abs(x4 - x0);
		if (diff > exceedMin)
		{
			// Speeds up distant targets: with exceedMin 1, exceedMax 3 and a gap of 2, t doubles;
			// at a gap of 3, t triples. The default arguments never trigger this.
			t *= 1 + 2 * (exceedMin - diff) / (exceedMin - exceedMax);
		}
		x1 = MathHelper.LerpFloat(x1, x0, t);
		x2 = MathHelper.LerpFloat(x2, x1, t * 0.5f);
		x3 = MathHelper.LerpFloat(x3, x2, t * 0.25f);
		x4 = MathHelper.LerpFloat(x4, x3, t * 0.125f);
	}
}
