/*
 * Shows one hint: the panel appears, its text flows in through the LineFitter, and only then is
 * the tap-to-close object revealed. Hiding fades out first and clears the text afterwards. Needs a
 * DisappearingUIElement on the same object, fetched in Awake.
 */
namespace Com.SelteTro.Loaded8s.Practice
{
    using UnityEngine;

    public class HintPanel : MonoBehaviour
    {
        public GameObject tapToClose;
        public LineFitter fitter;
        private DisappearingUIElement disappearingUIElement;

        private void Awake()
        {
            this.disappearingUIElement = this.GetComponent<DisappearingUIElement>();
        }

        public void SetMsg(string _hint)
        {
            this.tapToClose.SetActive(false);
            this.disappearingUIElement.Appear(()=>{
                this.fitter.FlowingText(_hint,()=>{
                   this.tapToClose.SetActive(true);
                });
            });
        }

        public void Disapper()
        {
            this.disappearingUIElement.Disappear(()=>{
                this.fitter.FlowingText(string.Empty,null);
            });
        }
    }
}
