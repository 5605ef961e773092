// Stand-in for UnityEngine.Purchasing.StandardPurchasingModule (Unity IAP): the platform's store module; here always the FakeStore.
namespace UnityEngine.Purchasing
{
    public class StandardPurchasingModule
    {
        private static readonly StandardPurchasingModule instance = new StandardPurchasingModule();

        public static StandardPurchasingModule Instance()
        {
            return instance;
        }
    }
}
