/*
 * Shows the loading display on start, then passes LoadScene to VCo.WaitFor with 5f. LoadScene
 * hides the display and, through VCo.WaitForFrames with framesToWait, activates every object in
 * objectsToLoad. EndScene asks Toolbox.scene to go to location.
 */
using UnityEngine;

namespace Com.SelteTro.Loaded8s
{
    public class CutScene : MonoBehaviour
    {
        private bool concealing;
        public int framesToWait;
        public GameObject[] objectsToLoad;
        public Location location;

        private void Start()
        {
            concealing = true;
            Toolbox.loading.ShowLoading(null);
            StartCoroutine(VCo.WaitFor(5f, LoadScene));
        }

        private void LoadScene()
        {
            Debug.Log("load scene");
            // The flag keeps HideLoading to a single call even if LoadScene runs again.
            if (concealing)
            {
                Toolbox.loading.HideLoading(null);
                concealing = false;
            }

            StartCoroutine(VCo.WaitForFrames(framesToWait, () =>
            {
                foreach (var objectToLoad in objectsToLoad)
                {
                    objectToLoad.SetActive(true);
                }
            }));
        }

        public void EndScene()
        {
            Toolbox.scene.GoToLocation(location, null);
        }
    }
}
