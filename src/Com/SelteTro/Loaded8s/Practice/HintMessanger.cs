/*
 * Shows hint text in one of two HintPanels, top or bottom, keeping only the latest open: each new
 * hint first hides whatever panel is current. Turn data without a hint leaves the current panel as
 * it is. Close hides and forgets the current panel.
 */
namespace Com.SelteTro.Loaded8s.Practice
{
    using Com.SelteTro.Loaded8s.GameTable;
    using UnityEngine;

    public class HintMessanger : MonoBehaviour
    {
        public HintPanel top;
        public HintPanel bot;

        private HintPanel currentPanel;

        public void SetHint(StartTurnData data)
        {
            if (data.hint != null)
            {
                this.SetHint(data.hint.t, data.hint.msg);
            }
        }

        public void SetHint(HintType t, string msg)
        {
            if (this.currentPanel != null)
            {
                this.currentPanel.Disapper();
            }

            switch (t)
            {
                case HintType.top:
                    {
                        this.currentPanel = this.top;
                    }
                    break;

                case HintType.bot:
                    {
                        this.currentPanel = this.bot;
                    }
                    break;

                // Any other hint type uses the top panel.
                default:
                    {
                        this.currentPanel = this.top;
                    }
                    break;
            }

            this.currentPanel.SetMsg(msg);
        }

        public void Close()
        {
            if (this.currentPanel == null)
            {
                return;
            }
            this.currentPanel.Disapper();
            this.currentPanel = null;
        }
    }
}
