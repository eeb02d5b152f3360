// Stands in for the Unity engine's Social API (for running the game's scripts here). The platform
// of this machine is local: its user signs in at once, with no network. A sign-in plugin may set
// Social.Active to its own platform.
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
    public static class Social
    {
        static ISocialPlatform active;

        public static ISocialPlatform Active
        {
            get { return active ?? (active = new Local()); }
            set { active = value; }
        }

        public static ILocalUser localUser { get { return Active.localUser; } }
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        void Authenticate(Action<bool> callback);
    }

    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
    }

    public class Local : ISocialPlatform
    {
        readonly LocalUser user = new LocalUser();

        public ILocalUser localUser { get { return user; } }

        // The user of this machine, signed in as soon as asked.
        class LocalUser : ILocalUser
        {
            public void Authenticate(Action<bool> callback) { callback(true); }
        }
    }
}

namespace UnityEngine.SocialPlatforms.GameCenter
{
    // The game's scripts import this namespace; Game Center itself is not on this machine.
    public class GameCenterPlatform : Local { }
}
