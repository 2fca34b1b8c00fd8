namespace ralderix
{
public static class MathUtils
{
	/// <summary>
	/// Both bounds are included: random(10, 999) can give 10 and 999.
	/// </summary>
	public static int random(int pMin, int pMax)
	{
		return System.Random.Shared.Next(pMin, pMax + 1);
	}

	/// <summary>
	/// Uniform between the bounds.
	/// </summary>
	public static float random(float pMin, float pMax)
	{
		return pMin + (float)System.Random.Shared.NextDouble() * (pMax - pMin);
	}

	public static float max(float pA, float pB)
	{
		return pA > pB ? pA : pB;
	}

	public static int max(int pA, int pB)
	{
		return pA > pB ? pA : pB;
	}
}
}
