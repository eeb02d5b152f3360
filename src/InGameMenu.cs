/*
 * Slides an in-game menu in and out together with a backdrop element. Clicking the backdrop closes
 * the menu, and the parameterless ComeIn calls ComeIn(null).
 */
using System;
using UnityEngine;

public class InGameMenu : SmartUIElement {

	public DisappearingUIElement obfuscator;

	public SlidingUIElement mySlider;
	
	
	public void ComeIn()
	{
		ComeIn(null);
	}
	
	public override void ComeIn(Action callback = null)
	{
		obfuscator.Appear();
		mySlider.SlideIn(callback);
	}
	
	public override void GetOut(Action callback = null)
	{
		obfuscator.Disappear();
		mySlider.SlideOut(callback);
	}

	public void ObfuscatorClicked()
	{
		GetOut();
	}
}
