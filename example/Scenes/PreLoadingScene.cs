// Builds the first scene of the build: the object that sets the frame rate and loads the next scene.
using UnityEngine;

namespace Example.Scenes
{
    public static class PreLoadingScene
    {
        public static void Build()
        {
            Example.Build.Add<PreLoading>(new GameObject("PreLoading"));
        }
    }
}
