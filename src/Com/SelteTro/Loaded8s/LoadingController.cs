/*
 * Registers the first instance as Toolbox.loading and runs the cover's appear and disappear fades.
 * isLoading stays true from the start of ShowLoading until the hide fade has finished.
 */
using System;
using UnityEngine;

namespace Com.SelteTro.Loaded8s
{
    /// <summary>
    /// The loading screen: fades its cover in before a scene load and out after it.
    /// </summary>
    public class LoadingController : MonoBehaviour, ILoadingController
    {
        public DisappearingUIElement cover;
        public float fadeTime = 0.5f;

        private bool loading;

        public bool isLoading
        {
            get { return loading; }
        }

        void Awake()
        {
            // Loading controllers created later stay unregistered, so the first one keeps serving
            // scene loads.
            if (Toolbox.loading == null)
            {
                Toolbox.loading = this;
            }
        }

        public void ShowLoading(Action callback = null)
        {
            ShowLoading(fadeTime, callback);
        }

        public void ShowLoading(float time, Action callback = null)
        {
            loading = true;
            cover.Appear(time, callback);
        }

        public void HideLoading(Action callback = null)
        {
            HideLoading(fadeTime, callback);
        }

        public void HideLoading(float time, Action callback = null)
        {
            cover.Disappear(time, () => {
                // The flag is cleared only when the fade out ends and before the caller's callback
                // runs, so that callback already sees isLoading as false.
                loading = false;
                if (callback != null)
                {
                    callback();
                }
            });
        }
    }
}
