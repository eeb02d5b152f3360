/*
 * Shows one modal dialog with up to three buttons (positive, negative, ambiguous), slid in
 * together with a UI blocker. Callers use either the static helpers, which go through the single
 * registered instance and silently do nothing without it, or the IMessageController methods on the
 * instance that Awake puts into Toolbox.message. Every overload ends in the private
 * FullMessageDialog, with defaults of 4 lines and centred text; a null button label hides that
 * button. The text and labels are looked up as localization keys and shown unchanged when no key
 * matches.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using SmartLocalization;


namespace Com.SelteTro.Loaded8s
{
    public class MessageController : MonoBehaviour, IMessageController
    {

        /// <summary>
        /// Set by the first Awake and cleared on game reset, so a controller awakened after a reset
        /// can take over.
        /// </summary>
        static MessageController instance;

        SlidingUIElement _slider;
        /// <summary>
        /// Looks up the SlidingUIElement on first use and caches it.
        /// </summary>
        SlidingUIElement slider
        {
            get
            {
                if (_slider == null)
                {
                    _slider = GetComponent<SlidingUIElement>();
                }
                return _slider;
            }
        }

        public Text textBox;
        public Button positiveButton;
        public Button negativeButton;
        public Button ambiguousbutton;
        public HorizontalLayoutGroup layout;

        public RectTransform uiBlocker;

        /// <summary>
        /// True only while the shown dialog has no buttons at all; DirectClick closes the dialog
        /// only then.
        /// </summary>
        bool directClose;

        public static void FullMessageDialog(string text, string positive, string negative, string ambiguos, Action onPositive, Action onNegative, Action onAmbiguos)
        {
            if (instance != null) instance.FullMessageDialog(text, positive, negative, ambiguos, 4, TextAnchor.MiddleCenter, onPositive, onNegative, onAmbiguos);
        }

        public static void PositiveNegativeDialog(string text, string positive, string negative, Action onPositive, Action onNegative = null)
        {
            if (instance != null) instance.FullMessageDialog(text, positive, negative, null, 4, TextAnchor.MiddleCenter, onPositive, onNegative, null);
        }

        public static void YesNoDialog(string text, Action onPositive, Action onNegative = null)
        {
            if (instance != null) instance.FullMessageDialog(text, "yes", "no", null, 4, TextAnchor.MiddleCenter, onPositive, onNegative, null);
        }

        public static void YesNoDialog(string text, int lines, TextAnchor alignment, Action onPositive, Action onNegative = null)
        {
            if (instance != null) instance.FullMessageDialog(text, "yes", "no", null, lines, alignment, onPositive, onNegative, null);
        }

        public static void OKBox(string text, Action onOk = null)
        {
            // OK boxes use the ambiguous button alone, labelled with the key ok.
            if (instance != null)  instance.FullMessageDialog(text, null, null, "ok", 4, TextAnchor.MiddleCenter, null, null, onOk);
        }

        public static void OKBox(string text, int lines, Action onOk = null)
        {
            if (instance != null) instance.FullMessageDialog(text, null, null, "ok", lines, TextAnchor.MiddleCenter, null, null, onOk);
        }

        void Awake()
        {
            if (instance == null)
            {
                instance = this;
                Toolbox.message = this;
            }
            else return;
        }

        void Start()
        {
            // Only the registered instance hooks the reset; duplicates have nothing to clear.
            if (instance == this)
            {
                Toolbox.game.DoOnGameReset(() =>
                {
                    instance = null;
                });
            }
        }

        public void FullMessage(string text, string positive, string negative, string ambiguos, Action onPositive, Action onNegative, Action onAmbiguos)
        {
            FullMessageDialog(text, positive, negative, ambiguos, 4, TextAnchor.MiddleCenter, onPositive, onNegative, onAmbiguos);
        }

        public void PositiveNegative(string text, string positive, string negative, Action onPositive, Action onNegative = null)
        {
            FullMessageDialog(text, positive, negative, null, 4, TextAnchor.MiddleCenter, onPositive, onNegative, null);
        }

        public void YesNo(string text, Action onPositive, Action onNegative = null)
        {
            FullMessageDialog(text, "yes", "no", null, 4, TextAnchor.MiddleCenter, onPositive, onNegative, null);
        }

        public void YesNo(string text, int lines, TextAnchor alignment, Action onPositive, Action onNegative = null)
        {
            FullMessageDialog(text, "yes", "no", null, lines, alignment, onPositive, onNegative, null);
        }

        public void OK(string text, Action onOk = null)
        {
            FullMessageDialog(text, null, null, "ok", 4, TextAnchor.MiddleCenter, null, null, onOk);
        }

        public void OK(string text, int lines, Action onOk = null)
        {
            FullMessageDialog(text, null, null, "ok", lines, TextAnchor.MiddleCenter, null, null, onOk);
        }


        void FullMessageDialog(string text, string positive, string negative, string ambiguous, int lines, TextAnchor alignment,
            Action onPositive, Action onNegative, Action onAmbiguous)
        {

            string translated = LanguageManager.Instance.GetTextValue(text);
            if (translated != null)
            {
                textBox.text = translated;
            }
            else
            {
                textBox.text = text;
            }

            textBox.alignment = alignment;
            LineFitter fitter = textBox.GetComponent<LineFitter>();
            if (fitter != null)
                fitter.lines = lines;

            // Starts as closable, then SetupButton clears this for every button that gets a label,
            // so the three calls must come after this line.
            directClose = true;
            SetupButton(positiveButton, positive, onPositive);
            SetupButton(negativeButton, negative, onNegative);
            SetupButton(ambiguousbutton, ambiguous, onAmbiguous);
            // After three frames the spacing is changed and set back in one step; the value ends
            // unchanged, but the change makes the layout group rebuild with the buttons just shown
            // or hidden.
            if (layout != null)
            {
                StartCoroutine(VCo.WaitForFrames(3, () =>
                {
                    float save = layout.spacing;
                    layout.spacing = save + 15;
                    layout.spacing = save;
                }));
            }
            // The blocker is shown along with the dialog and hidden again in Close.
            uiBlocker.gameObject.SetActive(true);
            slider.SlideIn();
        }

        void SetupButton(Button button, string text, Action clickEvent)
        {
            if (text != null)
            {
                directClose = false;

                button.gameObject.SetActive(true);

                //get text and translate it; a text with no key shows as it is
                button.GetComponentInChildren<Text>().text = LanguageManager.Instance.GetTextValue(text) ?? text;
                // RemoveAllListeners drops only listeners added from code, so the previous
                // dialog's callbacks go while listeners set in the inspector stay; a null
                // clickEvent leaves the button with those alone.
                button.onClick.RemoveAllListeners();
                if (clickEvent != null)
                    button.onClick.AddListener(delegate ()
                    {
                        clickEvent();
                    });
            }
            else
            {
                button.gameObject.SetActive(false);
            }
        }

        public void Close()
        {
            uiBlocker.gameObject.SetActive(false);
            slider.SlideOut();
        }

        /// <summary>
        /// Closes only dialogs shown with no buttons; with any button visible it does nothing.
        /// </summary>
        public void DirectClick()
        {
            if (directClose)
            {
                Close();
            }
        }

    }
}
