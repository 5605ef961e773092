// Stand-in for the Facebook SDK's result objects (Facebook SDK): a login or share outcome.
namespace Facebook.Unity
{
    internal class FacebookResult : ILoginResult, IShareResult
    {
        public string Error { get; set; }
        public bool Cancelled { get; set; }
    }
}
