// Stand-in for Facebook.Unity.FacebookDelegate<T> (Facebook SDK): the callback that gets a call's result.
namespace Facebook.Unity
{
    public delegate void FacebookDelegate<T>(T result) where T : IResult;
}
