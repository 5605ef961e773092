// Stand-in for UnityEngine.Analytics.AcquisitionType (Unity Analytics): whether an item was got with soft or premium currency.
namespace UnityEngine.Analytics
{
    public enum AcquisitionType
    {
        Soft,
        Premium
    }
}
