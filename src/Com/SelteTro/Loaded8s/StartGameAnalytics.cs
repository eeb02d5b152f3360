/*
 * Calls the analytics start-game hook once, when Unity first runs Start on this component.
 */
using UnityEngine;

namespace Com.SelteTro.Loaded8s
{
    public class StartGameAnalytics : MonoBehaviour {

        private void Start() {
            MixpanelAnalytics.StartGame();
        }
    }
}
