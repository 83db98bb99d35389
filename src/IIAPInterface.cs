/*
 * Purchase, restore, product-query and subscription callbacks a purchase plugin reports, each as a
 * message string.
 */
using UnityEngine;

public interface IIAPInterface {
	void OnPurchaseSuccess(string message);
	void OnPurchaseFailed(string message);
	void OnPurchaseCancelled(string message);
	void OnRestoreFailed(string message);
	void OnRestoreQuerySuccess(string message);
	void OnRestoreSuccess(string message);
	void OnRestoreCancelled(string message);
	void OnNoRestore(string message);
	void OnProductRequestBegin(string message);
	void OnProductRequestEnd(string message);

	void OnProductsNotReady(string message);
	void OnProductsInfos(string message);
	void OnSubscriptionStatus(string message);
}
