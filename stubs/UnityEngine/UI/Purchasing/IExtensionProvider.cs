// Stand-in for UnityEngine.Purchasing.IExtensionProvider (Unity IAP): the store-specific extensions handed over at start; this store has none.
namespace UnityEngine.Purchasing
{
    public interface IExtensionProvider
    {
    }
}
