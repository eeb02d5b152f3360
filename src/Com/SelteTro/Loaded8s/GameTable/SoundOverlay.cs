/*
 * Shows and toggles the music and sound settings. Start reads both states from Toolbox.settings,
 * and the toggle methods flip a setting and redraw from the value it returns. Each state switches
 * between its on and off buttons. For sound, it also sets a localized on or off label in green or
 * red.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Com.SelteTro.Loaded8s.GameTable
{
    public class SoundOverlay : MonoBehaviour
    {
        public GameObject menu;

        public Text music, sound;
        
        public Button musicOn, musicOff, soundOn, soundOff;

        private void Start()
        {
            bool music, sound;
            Toolbox.settings.GetAudioState(out music, out sound);
            SetMusicText(music);
            SetSoundText(sound);
        }

        public void ToggleMenu()
        {
            menu.SetActive(!menu.gameObject.activeSelf);
        }

        public void ToggleMusic()
        {
            SetMusicText(Toolbox.settings.ToggleMusic());
        }

        public void ToggleSound()
        {
            SetSoundText(Toolbox.settings.ToggleSound());
        }

        private void SetMusicText(bool state)
        {
            musicOn.gameObject.SetActive(state);
            musicOff.gameObject.SetActive(!state);
        }
		
        private void SetSoundText(bool state)
        {
            soundOn.gameObject.SetActive(state);
            soundOff.gameObject.SetActive(!state);
            // The labels come from SmartLocalization under the keys "on" and "off".
            sound.text = state ? SmartLocalization.LanguageManager.Instance.GetTextValue("on") : SmartLocalization.LanguageManager.Instance.GetTextValue("off");
            sound.color = state ? Color.green : Color.red;
        }
    }
}
