// Stand-in for the store's billing service: every purchase is answered unpaid unless a test sets answerPaid.
using System;
using UnityEngine;

namespace Billing
{
	public static class BillingService
	{
		// Internal, so only the tests (InternalsVisibleTo in Stubs.csproj) can set it.
		internal static bool answerPaid = false;

		// Answers (paid, product id or the reason it was not paid).
		public static void Purchase(string productId, Action<bool, string> onResult)
		{
			Debug.Log("[Billing] purchase " + productId + (answerPaid ? ": paid" : ": not paid"));
			onResult(answerPaid, answerPaid ? productId : "payment declined");
		}
	}
}
