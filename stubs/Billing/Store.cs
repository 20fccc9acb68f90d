// Stand-in for the app store's billing service, which can't be had here. It takes purchases and
// answers each one on a later call of TakeAnswers, as a store answers on a later frame. Every
// purchase is answered unpaid (declined); only a test's own call to ApproveNextPurchase makes the
// next one complete.
using System.Collections.Generic;

namespace Billing {

	public class StoreAnswer {
		public string productId;
		public bool paid;
	}

	public static class Store {
		private static readonly List<StoreAnswer> pending = new List<StoreAnswer>();
		private static bool approveNext;

		/// <summary>For tests only: the next purchase completes instead of being declined.</summary>
		public static void ApproveNextPurchase() {
			approveNext = true;
		}

		public static void Purchase(string productId) {
			pending.Add(new StoreAnswer { productId = productId, paid = approveNext });
			approveNext = false;
		}

		/// <summary>The answers to the purchases made before this call, each handed out once.</summary>
		public static List<StoreAnswer> TakeAnswers() {
			List<StoreAnswer> answers = new List<StoreAnswer>(pending);
			pending.Clear();
			return answers;
		}
	}
}
