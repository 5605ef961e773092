// Stand-in for Facebook.Unity.AccessToken (Facebook SDK): the signed-in user's token and id.
namespace Facebook.Unity
{
    public class AccessToken
    {
        internal AccessToken(string userId)
        {
            UserId = userId;
        }

        public static AccessToken CurrentAccessToken { get; internal set; }

        public string UserId { get; }
    }
}
