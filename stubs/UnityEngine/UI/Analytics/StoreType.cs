// Stand-in for UnityEngine.Analytics.StoreType (Unity Analytics): whether a store sells for soft or premium currency.
namespace UnityEngine.Analytics
{
    public enum StoreType
    {
        Soft,
        Premium
    }
}
