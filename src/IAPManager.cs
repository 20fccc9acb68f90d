using UnityEngine;
using Billing;

/// <summary>
/// Buys the cash tiers through the store; the store answers on a later frame, and each answer is
/// reported to the MngrCity beside this component: "ok" when paid, "failed" otherwise.
/// </summary>
public class IAPManager : MonoBehaviour {

	void Update() {
		foreach (StoreAnswer tAnswer in Store.TakeAnswers()) {
			GetComponent<MngrCity>().IAP_TransactionMessage(tAnswer.paid ? "ok" : "failed");
		}
	}

	public void BuyConsumable(string tProductId) {
		Store.Purchase(tProductId);
	}
}
