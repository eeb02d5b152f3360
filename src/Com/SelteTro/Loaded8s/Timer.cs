namespace Com.SelteTro.Loaded8s
{
    using System;
    using System.Collections;
    using UnityEngine;
    using UnityEngine.UI;

    /// <summary>
    /// Runs in edit mode so that the inspector slider previews the fill.
    /// </summary>
    [ExecuteInEditMode]
    public class Timer : MonoBehaviour
    {
        #region Local variables/Attributes

        [SerializeField]
        private Image timerFiller;

        /// <summary>
        /// Stored as a 0 to 1 fraction of maxValue.
        /// </summary>
        [Range(0, 1)]
        [SerializeField]
        private float _value;

        private float maxValue = 10;

        /// <summary>
        /// -1 forces the first Update to apply the fill.
        /// </summary>
        private float knownValue = -1f;

        #endregion Local variables/Attributes

        #region MonoBehaviour

        private void Update()
        {
            if (this.timerFiller != null && this.knownValue != this._value)
            {
                // Set the radial fill of the image to the value
                this.timerFiller.fillAmount = _value;
                this.knownValue = _value;
            }
        }

        #endregion MonoBehaviour

        #region Public Methods

        public Image TimerFiller { get { return this.timerFiller; } set { timerFiller = value; } }

        /// <summary>
        /// Exposed in seconds: setting 5 with maxValue 10 stores 0.5, and clamping keeps it between
        /// 0 and maxValue.
        /// </summary>
        public float value
        {
            get
            {
                // https://answers.unity.com/questions/1209180/fillamount-for-imageradial360-does-not-return-the-s.html
                return this._value * maxValue;
            }

            set
            {
                // https://answers.unity.com/questions/1209180/fillamount-for-imageradial360-does-not-return-the-s.html
                this._value = Mathf.Clamp(value, 0, maxValue)/maxValue;
                this.timerFiller.fillAmount = this._value;
            }
        }

        /// <summary>
        /// Runs a timer for a specified amount of seconds and processes a callback when the timer ends to allow custom timing purposes.
        /// </summary>
        /// <param name="time">Time in seconds.</param>
        /// <param name="callback">The method to call when the timer ends.</param>
        public void RunTimer(float time, Action callback)
        {
            StartCoroutine(this.RunTimerCo(time, callback));
        }

        /// <summary>
        /// Set's the timer to be filled by a specified percentage without counting down. Calling <see cref="RunTimer"/> will overwrite these values.
        /// </summary>
        /// <param name="timeRemains">Time in seconds that remains.</param>
        /// <param name="timeLength">Time in seconds that represents 100%.</param>
        public void SetTimer(float timeRemains, float timeLength)
        {
            // Leaves _value untouched, so a later change to value overwrites this fill. A
            // timeLength of zero gives an infinite or NaN fill.
            this.TimerFiller.fillAmount = timeRemains / timeLength;
        }

        public void EnableTimer(GameTable.Player player)
        {
            if (player == GameTable.Player.None)
            {
                Debug.LogError("GuiController.EnableTimer(): Player cannot be none.", this.gameObject);
                return;
            }
            // Make the timer itself active
            this.gameObject.SetActive(true);
        }

        public void EnableTimer()
        { this.EnableTimer(CardGameController.Instance.Me); }

        public void DisableTimer()
        { this.gameObject.SetActive(false); }

        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// Displays a timer on the table graphics for inputed time. Should only be run an be shown to one user at a time.
        /// </summary>
        /// <param name="time">Time in seconds.</param>
        /// <param name="callback">The method to call when the timer ends.</param>
        private
        IEnumerator RunTimerCo(float time, Action callback)
        {
            // The full length becomes 100% of the fill. The callback fires on the first frame
            // after the time runs out, and never if the object is disabled first.
            maxValue = time;
            while (time > 0)
            {
                // https://answers.unity.com/questions/1209180/fillamount-for-imageradial360-does-not-return-the-s.html
                value = time;
                time -= Time.deltaTime;
                yield return null;
            }
            if (callback != null)
            {
                callback();
            }
        }

        #endregion Private Methods
    }
}
