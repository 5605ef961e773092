// Stand-in for Facebook.Unity.ILoginResult (Facebook SDK): the outcome of a login.
namespace Facebook.Unity
{
    public interface ILoginResult : IResult
    {
    }
}
