using UnityEngine;

namespace Com.SelteTro.Loaded8s
{
    /// <summary>
    /// One tutorial highlight. The focus controllers show it with Continue and hide it with Stop;
    /// it starts as the scene leaves it.
    /// </summary>
    public class TutorialGlowy : MonoBehaviour {

        public void Continue() {
            if (!gameObject.activeSelf) {
                gameObject.SetActive(true);
            }
        }

        public void Stop() {
            if (gameObject.activeSelf) {
                gameObject.SetActive(false);
            }
        }
    }
}
