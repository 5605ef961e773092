// Stand-in for Facebook.Unity.IResult (Facebook SDK): the outcome of a Facebook call: an error text or cancelled.
namespace Facebook.Unity
{
    public interface IResult
    {
        string Error { get; }
        bool Cancelled { get; }
    }
}
