/*
 * Keeps a set of labels showing the player's common money, premium money or the fuel above the
 * normal cap. Update polls the source every frame and calls UpdateText only when it changed. For
 * money, the static fakeDelta, shared by all instances, is added to the real fund so an amount can
 * be shown before it reaches the fund. A rise in the shown value plays an effect animation.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class PlayerDataLabel : MonoBehaviour {
	public enum Type {Money, Premium, OverFuel};
	public Type type;

	public static Money fakeDelta = new Money();
	public static void AddDelta(Money delta)
	{
		fakeDelta += delta;
	}

	public List<UILabel> labels = new List<UILabel>();
	public List<GameObject> bkgs = new List<GameObject>();

	public Animator fxAnimator;

	Money playerMoney = new Money();
	Money myFake;
	/// <summary>
	/// -1 means nothing has been shown yet, so the first UpdateText never plays the effect.
	/// </summary>
	double lastValue = -1;
	int gasAmount;
	int gasExtra;

	// Use this for initialization
	void Start () {
		Update ();
		UpdateText ();
	}
	
	// Update is called once per frame
	void Update () {
		if (type == Type.OverFuel)
        {
            int newGaz = InfoCarData.instance.gasData.GetAmountInt();
            if (gasAmount != newGaz
                || gasExtra != Settings.Instance.profile.Inventory.AdditionalGasSlots)
            {
                gasAmount = newGaz;
                gasExtra = Settings.Instance.profile.Inventory.AdditionalGasSlots;
                UpdateText();
            }
		}
        else
		{
			if (myFake != fakeDelta || playerMoney != Settings.Instance.fund)
			{
				playerMoney = Settings.Instance.fund;
				myFake = fakeDelta;
				UpdateText ();
			}
		}
	}

	void UpdateText()
	{
		string text = string.Empty;
		double value = 0;

		if (type == Type.OverFuel) 
		{
			// Fuel above the base cap (max minus extra slots), clamped to 0–99; e.g. amount 12,
			// max 10 and 3 extra give 12 − 7 = 5, shown as "+5/3".
			int count = Mathf.Clamp(gasAmount - (InfoCarData.instance.gasData.maxGasAmount - gasExtra), 0, 99);
			if (gasExtra > 0) 
				text = string.Format ("+{0}/{1}", count, gasExtra);
			else if (count > 0)
				text = string.Format ("+{0}", count);

			value = gasAmount;
		} 
		else 
		{
			var money = playerMoney + myFake;
			if (type == Type.Money) {
				text = money.ToStringCommon (false);
				value = money.common;
			} else if (type == Type.Premium) {
				text = money.ToStringPremium (false);
				value = money.premium;
			}
		}

		foreach (var label in labels)
			label.text = text;

		foreach (var obj in bkgs)
			obj.SetActive (text != string.Empty);

		if (value > lastValue && lastValue >= 0)
			PlayFx ();

		lastValue = value;
	}

	void PlayFx()
	{
		if (fxAnimator)
			fxAnimator.SetTrigger ("addMoney");
	}
}
