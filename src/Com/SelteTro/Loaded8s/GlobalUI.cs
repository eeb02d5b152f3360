/*
 * Defines the UI status modes and an interface that switches between them and shows the daily
 * bonus.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Com.SelteTro.Loaded8s.Achievements;

namespace Com.SelteTro.Loaded8s
{
	public enum UIStatus
	{
		OFF = 0,
		ON = 1,
		QUICK = 2,
		PROFILE = 3
	}
	
    public interface IGlobalUI
	{
		void ChangeUIStatus(UIStatus status);
		void ShowDailyBonus();
	}

}
