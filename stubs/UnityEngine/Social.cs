// Stand-in for UnityEngine.Social (engine): the platform's social service. This machine has none,
// so the local user's Authenticate reports failure.
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
    public static class Social
    {
        public static ILocalUser localUser { get; set; } = new LocalUser();
    }
}
