/*
 * Shows or hides the check object each frame to match isChecked, which OnCheckBoxClicked flips;
 * Start only logs an error when check is unassigned.
 */
using UnityEngine;

namespace Com.SelteTro.Loaded8s
{
    public class CheckboxScript : MonoBehaviour
    {
        public bool isChecked;
        public GameObject check;

        void Start()
        {
            if( check == null )
            {
                Debug.LogError("No check element selected");
            }
        }

        void Update()
        {
            check.SetActive(isChecked);
        }

        public void OnCheckBoxClicked()
        {
            isChecked = !isChecked;
        }
    }
}
