/*
 * Runs an inspector-built list of events in order, using currentEvent as the shared cursor.
 * Synchronous events (TEXT, INVOKE, END) advance at once. WAIT, TEXT_APPEAR and TEXT_DISAPPEAR
 * start a timer or fade whose completion callback resumes the chain. Enabling the object waits
 * five frames and then restarts from the first event. Once the cursor passes the last event, the
 * object deactivates itself, so enabling it again replays the whole sequence.
 */
using UnityEngine;
using UnityEngine.Events;
using SmartLocalization;
using System.Collections.Generic;

namespace Com.SelteTro.Loaded8s
{
    public class Dispatcher : MonoBehaviour
    {
        public LineFitter textBox;

        [SerializeField]
        private List<Event> events;

        private DisappearingUIElement fader;

        /// <summary>
        /// Starts at -1 so the increment at the top of DoNextEvent lands on index 0.
        /// </summary>
        private int currentEvent = -1;

        private enum EventType
        {
            TEXT,
            INVOKE,
            WAIT,
            END,
            TEXT_APPEAR,
            TEXT_DISAPPEAR
        }

        [System.Serializable]
        private class Event
        {
            public EventType type;
            public string text = string.Empty;
            public UnityEvent invocation;
            public float time;
            public OnTutorial.Type endType;
        }

        void OnEnable()
        {
            StartCoroutine(VCo.WaitForFrames(5, () =>
            {
                StartDispatching();
            }));
        }

        public void StartDispatching()
        {
            if (textBox != null)
            {
                fader = textBox.GetComponent<DisappearingUIElement>();
            }

            currentEvent = -1;
            DoNextEvent();
        }

        private void DoNextEvent()
        {
            // Synchronous events call DoNextEvent recursively, so a run of TEXT and INVOKE events
            // all execute within one frame's call stack; only timed or faded events hand control
            // back to Unity.
            currentEvent++;
            if (currentEvent < events.Count)
            {
                Event ev = events[currentEvent];
                switch (ev.type)
                {
                    case EventType.TEXT:
                        // ev.text is tried as a localization key first; if the lookup gives null
                        // or empty, the raw text is shown as is.
                        string line = LanguageManager.Instance.GetTextValue(ev.text);
                        if (!string.IsNullOrEmpty(line))
                        { 
                            textBox.FlowingText(line);
                        }
                        else
                        {
                            textBox.FlowingText(ev.text);

                        }
                        DoNextEvent();
                        break;
                    case EventType.INVOKE:
                        ev.invocation.Invoke();
                        DoNextEvent();
                        break;
                    case EventType.WAIT:
                        StartCoroutine(VCo.WaitFor(ev.time, DoNextEvent));
                        break;
                    case EventType.END:
						Toolbox.scene.GoToLastLocation();
                        // The scene change is requested, but the chain still continues to any
                        // events after END.
                        DoNextEvent();
                        break;
                    case EventType.TEXT_APPEAR:
                        fader.Appear(0, ()=>
                        {
                            DoNextEvent();
                        });
                        // The text is cleared right after the fade-in starts, so the box appears
                        // empty until a later TEXT event fills it.
                        textBox.FlowingText(string.Empty);
                        break;
                    case EventType.TEXT_DISAPPEAR:
                        fader.Disappear(()=>
                        {
                            DoNextEvent();
                        });
                        break;
                    default:
                        break;
                }
            }
			else
			{
				// Deactivating here means the next OnEnable starts the sequence over from index 0.
				gameObject.SetActive(false);
			}
        }
    }
}
