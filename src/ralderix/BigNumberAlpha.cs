using System;
using System.Globalization;

namespace ralderix
{
/// <summary>
/// A big number as readableValue * 10^pow. pow is kept a multiple of 3 and |readableValue| &lt; 1000,
/// at least 1 while pow is above 0, so readableValue is what GetKKKString shows before its unit.
/// </summary>
public class BigNumberAlpha
{
	private static readonly string[] UNITS = { "", "K", "M", "B", "T" };

	public double readableValue { get; private set; }

	public int pow { get; private set; }

	public BigNumberAlpha(int pValue) : this(pValue, 0)
	{
	}

	public BigNumberAlpha(double pReadableValue, int pPow)
	{
		readableValue = pReadableValue;
		pow = pPow;
		normalize();
	}

	public static BigNumberAlpha Create(int pValue)
	{
		return new BigNumberAlpha(pValue);
	}

	private void normalize()
	{
		if (readableValue == 0 || double.IsNaN(readableValue))
		{
			readableValue = 0;
			pow = 0;
			return;
		}

		while (pow % 3 != 0)
		{
			readableValue *= 10;
			pow--;
		}

		while (Math.Abs(readableValue) >= 1000)
		{
			readableValue /= 1000;
			pow += 3;
		}

		while (Math.Abs(readableValue) < 1 && pow > 0)
		{
			readableValue *= 1000;
			pow -= 3;
		}
	}

	/// <summary>
	/// The value expressed in units of 10^pPow.
	/// </summary>
	private double valueAt(int pPow)
	{
		return readableValue * Math.Pow(10, pow - pPow);
	}

	public double toDouble()
	{
		return valueAt(0);
	}

	private int CompareTo(BigNumberAlpha pOther)
	{
		int p = Math.Max(pow, pOther.pow);
		return valueAt(p).CompareTo(pOther.valueAt(p));
	}

	public static BigNumberAlpha operator +(BigNumberAlpha a, BigNumberAlpha b)
	{
		int p = Math.Max(a.pow, b.pow);
		return new BigNumberAlpha(a.valueAt(p) + b.valueAt(p), p);
	}

	public static bool operator <=(BigNumberAlpha a, BigNumberAlpha b) { return a.CompareTo(b) <= 0; }

	public static bool operator >=(BigNumberAlpha a, BigNumberAlpha b) { return a.CompareTo(b) >= 0; }

	/// <summary>
	/// Short form: 950, 12.5K, 3.04M, then B, T, aa, ab, ... Below 1000 the value is whole.
	/// </summary>
	public string GetKKKString()
	{
		return format(3);
	}

	/// <summary>
	/// Like GetKKKString with pDigits significant digits (at least the integer part).
	/// </summary>
	public string format(int pDigits)
	{
		if (pow == 0)
		{
			return Math.Floor((decimal)readableValue).ToString("0", CultureInfo.InvariantCulture);
		}

		int intDigits = Math.Abs(readableValue) >= 100 ? 3 : Math.Abs(readableValue) >= 10 ? 2 : 1;
		int decimals = Math.Max(0, pDigits - intDigits);
		// Cut as decimal (15 significant digits), so a 1.15 held as 1.1499... still shows 1.15.
		decimal scale = (decimal)Math.Pow(10, decimals);
		decimal shown = Math.Floor((decimal)readableValue * scale) / scale;
		return shown.ToString("0." + new string('#', decimals), CultureInfo.InvariantCulture) + unit(pow / 3);
	}

	private static string unit(int pIndex)
	{
		if (pIndex < UNITS.Length)
		{
			return UNITS[pIndex];
		}

		int i = pIndex - UNITS.Length;
		return string.Concat((char)('a' + i / 26 % 26), (char)('a' + i % 26));
	}
}
}
