/*
 * Shows one-time hint popups from a single MenuTips screen that holds a root object for every
 * hint. ShowMenuTip activates only the root matching a TipType, pushes the screen as a popup and
 * records the tip's name in the saved career profile, which is what TipIsShowed checks later. The
 * hint comes off the screen stack when it is deactivated, when another screen becomes current
 * (checked every frame), or when HideMenuTip is called for the type currently shown. The
 * CarInfoDesk bank button stays enabled only for a Bank tip; any other tip disables it until
 * hidden.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class MenuTips : IScreen
{
    /// <summary>
    /// Tip types are stored in the profile by their ToString names, so renaming a member makes that
    /// tip count as not yet shown.
    /// </summary>
    [Serializable]
    public enum TipType
    {
        None,
        Division,
        ResultScreen,
        UpgradeDrop,
        UpgradeInstall,
        UpgradeRace,
        Slalom1,
        SecondCareer,
        UpgradeCategory,
        UpgradeReplace,
        RaceDifficultyLess,
        ResultScreenUpgradeButton,
        Bank,
        BankPresent,
        UpgradeShop,
        UpgradeShopPresent,
        UpgradeShopGotoUpgrades,
        UnderGround,
        UnderGroundSelect,
        UnderGroundVS,
        UnderGroundBooster,
        LaunchButtonStart,
        LaunchButtonCountDown,
        LaunchButtonPress,
        Slalom2,
        ReactionTime,
        UndergroundCheapBooster,
        WheelHeating,
        BlackMarketPin,
        BlackMarket,
        BlackMarketRewardAgain,
        BlackMarketComplete,
        WorkshopPin,
        OnlineLadderPin,
        UpgradeCategoryInverted,
        StorymodeUnlocked,
        ATVPin,
        CustomizationMap,
        CustomizationGarage,
        CustomizationMainColor,
        CustomizationStock,
        CustomizationMainDecal,
        CustomizationDecal,
        CustomizationDecalButtonClick,
        CustomizationDecalSelect,
        CustomizationDecalApply,
        CustomizationMainWheels
    }

    /// <summary>
    /// Pairs a tip type with its root object, active only while that type is current, and an
    /// optional button whose click dismisses the tip.
    /// </summary>
    [Serializable]
    public class MenuTip
    {
        public TipType type;
        public GameObject root;
        public UIButton hitZone;
    }

    public TipType currentTipType { get; protected set; }

    public List<MenuTip> tips = new List<MenuTip>();

    /// <summary>
    /// Rebuilds the hit zone's click list from scratch so handlers from an earlier tip don't pile
    /// up; OnClick is added ahead of the caller's callback.
    /// </summary>
    public void Setup(TipType type, EventDelegate callback)
    {
        currentTipType = type;

        foreach (var tip in tips)
        {
            tip.root.SetActive(tip.type == type);
        }

        var tipData = tips.Find(tip => tip.type == type);

        if (tipData.hitZone)
        {
            tipData.hitZone.onClick.Clear();
            tipData.hitZone.onClick.Add(new EventDelegate(OnClick));

            if (callback != null)
            {
                tipData.hitZone.onClick.Add(callback);
            }
        }
    }

    void OnClick()
    {
        ScreenController.instance.PopScreen(1);
    }

    /// <summary>
    /// Hides the tip once the controller reports a current screen other than this one, e.g. after
    /// another screen is pushed over it.
    /// </summary>
    void Update()
    {
        if (ScreenController.instance && ScreenController.instance.currentScreen != name)
            HideMenuTip(currentTipType);
    }

    public override void OnDeactivate()
    {
        HideMenuTip(currentTipType);
    }

    public static bool TipIsShowed(TipType tipType)
    {
        var showedTips = Settings.Instance.profile.CareerData.TipsShowed;
        return showedTips.Contains(tipType.ToString());
    }

    /// <summary>
    /// The screen is removed before pushing so a tip already up is replaced, not stacked twice. A
    /// tip counts as shown as soon as it is pushed, not when dismissed; with no MenuTips screen
    /// nothing is shown or marked.
    /// </summary>
    public static MenuTips ShowMenuTip(TipType type, EventDelegate callback = null)
    {
        MenuTips tips = ScreenController.instance.GetScreen<MenuTips>();

        if (tips)
        {
            ScreenController.instance.RemoveScreenFromStack(tips.name);
            tips.Setup(type, callback);
            ScreenController.instance.PushPopup(tips);

            MarkAsShown(type);
            CarInfoDesk.Instance.bankButtonEnable = (type == TipType.Bank);
        }

        return tips;
    }

    /// <summary>
    /// Saves the whole profile on every call.
    /// </summary>
    public static void MarkAsShown(TipType type)
    {
        var showedTips = Settings.Instance.profile.CareerData.TipsShowed;

        showedTips.Add(type.ToString());

        Settings.Instance.SaveProfile();
    }

    /// <summary>
    /// Acts only when the given type is the one showing, so hiding a stale type leaves a newer tip
    /// alone; it also re-enables the bank button.
    /// </summary>
    public static void HideMenuTip(TipType type)
    {
        MenuTips tips = ScreenController.instance.GetScreen<MenuTips>();

        if (tips && tips.currentTipType == type)
        {
            ScreenController.instance.RemoveScreenFromStack(tips.name);
            CarInfoDesk.Instance.bankButtonEnable = true;
        }
    }
}
