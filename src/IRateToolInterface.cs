/*
 * Callbacks around showing and dismissing the store product view.
 */
using UnityEngine;

public interface IRateToolInterface
{
    void willShowStoreProductViewController(string message);
    void dismissedStoreProductViewController(string message);
}
