/*
 * Activates the bar and switches on the first starNumber stars, leaving the rest untouched; zero
 * switches on none, and a negative or too large number switches on all of them.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Com.SelteTro.Loaded8s
{
    public class BarStarsController : MonoBehaviour
    {
        public StarSpriteSwitcher[] starList;

        public void SetStars (int starNumber)
        {
            gameObject.SetActive (true);
            for (int i = 0; i < starList.Length; i++)
            {
                if (i == starNumber)
                    break;
                starList[i].SetState (true);
            }
        }
    }
}
