// Stand-in for Facebook.Unity.IShareResult (Facebook SDK): the outcome of a share.
namespace Facebook.Unity
{
    public interface IShareResult : IResult
    {
    }
}
