/*
 * Shows the winner flags. Start hides them all. One ShowFlags sets each flag from a bool array,
 * and the other turns on only the listed indices. Both bring the flags to the front.
 */
using UnityEngine;

namespace Com.SelteTro.Loaded8s.GameTable
{
	public class WinnerFlags : MonoBehaviour
	{
		public GameObject[] flags;

		private void Start()
		{
			Reset();
		}

		public void ShowFlags(bool[] flagStates)
		{
			for (int f = 0; f < flagStates.Length; f++)
			{
				flags[f].SetActive(flagStates[f]);
				flags[f].transform.SetAsLastSibling();
			}
		}

		public void ShowFlags(int[] piles)
		{
			foreach (int f in piles)
			{
				flags[f].SetActive(true);
				flags[f].transform.SetAsLastSibling();
			}
		}

		public void Reset()
		{
			foreach (GameObject f in flags)
			{
				f.SetActive(false);
			}
		}
	}
}
