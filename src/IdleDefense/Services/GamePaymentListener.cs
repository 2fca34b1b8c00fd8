using System;

namespace IdleDefense
{
	/// <summary>
	/// The answer to one purchase: GamePayment calls exactly one of the two, with the package on
	/// success or the reason on failure.
	/// </summary>
	public class GamePaymentListener
	{
		public Action<string> onBuySuccessed;
		public Action<string> onBuyFailed;
	}
}
