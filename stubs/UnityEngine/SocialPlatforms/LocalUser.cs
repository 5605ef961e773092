// Stand-in for UnityEngine.SocialPlatforms.Impl.LocalUser (engine): no platform account is reachable,
// so authentication fails and the user stays anonymous.
using System;

namespace UnityEngine.SocialPlatforms
{
    public class LocalUser : ILocalUser
    {
        public string userName => "";
        public string id => "";
        public bool authenticated => false;
        public void Authenticate(Action<bool> callback) => callback?.Invoke(false);
    }
}
