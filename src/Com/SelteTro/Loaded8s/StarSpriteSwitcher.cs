using UnityEngine;
using UnityEngine.UI;

namespace Com.SelteTro.Loaded8s
{
    /// <summary>
    /// One star of a rating: shows the lit or the unlit sprite.
    /// </summary>
    [RequireComponent(typeof(Image))]
    public class StarSpriteSwitcher : MonoBehaviour
    {
        public Sprite on;
        public Sprite off;

        public void SetState(bool lit)
        {
            GetComponent<Image>().sprite = lit ? on : off;
        }
    }
}
