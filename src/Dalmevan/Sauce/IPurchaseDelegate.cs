using UnityEngine.Purchasing;

/// <summary>
/// The game's side of the store: DalmevanSauce passes every store answer on to it.
/// </summary>
public interface IPurchaseDelegate
{
    void OnInitializeSuccess();
    void OnInitializeFailure(InitializationFailureReason reason);
    void OnPurchaseComplete(string productId);
    void OnPurchaseFailure(string productId, PurchaseFailureReason reason);
}
