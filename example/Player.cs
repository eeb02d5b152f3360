// The host's scene list: the scenes of the build, in build order, each with its builder.
using System;
using UnityEngine.SceneManagement;

namespace Example
{
    public static class Player
    {
        public static void RegisterScenes()
        {
            Register("PreLoading", Scenes.PreLoadingScene.Build);
            Register("Loading", Scenes.LoadingScene.Build);
            Register("Login", Scenes.LoginScene.Build);
        }

        static void Register(string name, Action builder)
        {
            SceneManager.RegisterScene(name, builder);
        }
    }
}
