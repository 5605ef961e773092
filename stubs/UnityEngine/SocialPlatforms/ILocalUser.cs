// Stand-in for UnityEngine.SocialPlatforms.ILocalUser (engine): the signed-in platform user.
using System;

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        string userName { get; }
        string id { get; }
        bool authenticated { get; }
        void Authenticate(Action<bool> callback);
    }
}
