/*
 * Shows the sound and music states in a mute panel and toggles them through GameController's
 * settings controller.
 */
using UnityEngine;
using UnityEngine.UI;
using SmartLocalization;

namespace Com.SelteTro.Loaded8s
{
public class LocalMuteController : MonoBehaviour
{
    public GameObject mute;
    public Text soundText;
    public Text musicText;

    /// <summary>
    /// Writes localized "on" or "off" for each setting, green for on and red for off, from
    /// persistentData.
    /// </summary>
    public void Init()
    {
        soundText.text = GameController.Instance.persistentData.sound ? LanguageManager.Instance.GetTextValue("on") : LanguageManager.Instance.GetTextValue("off");
        soundText.color = GameController.Instance.persistentData.sound ? Color.green : Color.red;
        musicText.text = GameController.Instance.persistentData.music ? LanguageManager.Instance.GetTextValue("on") : LanguageManager.Instance.GetTextValue("off");
        musicText.color = GameController.Instance.persistentData.music ? Color.green : Color.red;
    }

    /// <summary>
    /// Labels are refreshed before the panel is shown or hidden.
    /// </summary>
    public void ToggleBottonClicked()
    {
        Init();
        mute.SetActive(!mute.activeSelf);
    }

    /// <summary>
    /// The labels are re-read after the settings controller changes the value.
    /// </summary>
    public void MuteSound()
    {
        GameController.Instance.settingsController.SoundClicked();
        Init();
    }

    public void MuteMusic()
    {
        GameController.Instance.settingsController.MusicClicked();
        Init();
    }
}
}
