using System.Collections;
using UnityEngine;

namespace Com.SelteTro.Loaded8s
{
    /// <summary>
    /// Fades its AudioSource out, then turns the object off (or destroys it). The volume is set
    /// back afterwards, so the sound plays at full volume when the object is turned on again.
    /// </summary>
    [RequireComponent(typeof(AudioSource))]
    public class AudioFader : MonoBehaviour
    {
        public float fadeTime = 1f;

        private AudioSource source;
        private float volume;

        private void Awake()
        {
            source = GetComponent<AudioSource>();
            volume = source.volume;
        }

        public void FadeOut(bool destroy)
        {
            if (!gameObject.activeInHierarchy)
            {
                if (destroy)
                {
                    Destroy(gameObject);
                }
                return;
            }
            StopAllCoroutines();
            StartCoroutine(Fade(destroy));
        }

        private IEnumerator Fade(bool destroy)
        {
            float start = source.volume;
            float time = 0f;
            while (time < fadeTime)
            {
                yield return null;
                time += Time.deltaTime;
                source.volume = Mathf.Lerp(start, 0f, time / fadeTime);
            }

            if (destroy)
            {
                Destroy(gameObject);
            }
            else
            {
                gameObject.SetActive(false);
                source.volume = volume;
            }
        }
    }
}
