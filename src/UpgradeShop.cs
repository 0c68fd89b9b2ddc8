using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The upgrade shop of the current map's class: a button for each of its packs; a pack bought gives
/// its cards, shown on UpgradeShopShow.
/// </summary>
public class UpgradeShop : IScreen
{
    [Serializable]
    public class Packs
    {
        public List<UpgradePack> all = new List<UpgradePack>();
        [NonSerialized]
        private Dictionary<InfoCarData.CarClass, List<UpgradePack>> byClass;

        /// <summary>
        /// The packs of the class, always the same list.
        /// </summary>
        public List<UpgradePack> GetPackByClass(InfoCarData.CarClass carClass)
        {
            if (byClass == null)
                byClass = new Dictionary<InfoCarData.CarClass, List<UpgradePack>>();
            List<UpgradePack> packs;
            if (!byClass.TryGetValue(carClass, out packs))
                byClass[carClass] = packs = all.FindAll(p => p.carClass == carClass);
            return packs;
        }
    }

    [Serializable]
    public class UIPack
    {
        public UIButton button;
        public UILabel priceLabel;
    }

    public Packs packs = new Packs();
    public List<UIPack> uiPacks = new List<UIPack>();

    InfoCarData.CarClass carClass
    {
        get { return ScreenController.instance.GetScreen<MapScreen>().mapSelector.currentMap.carClass; }
    }

    void Awake()
    {
        for (int i = 0; i < uiPacks.Count; i++)
        {
            int index = i;
            uiPacks[i].button.AddOnClick(() => Buy(index));
        }
    }

    public override void OnPush()
    {
        List<UpgradePack> list = packs.GetPackByClass(carClass);
        for (int i = 0; i < uiPacks.Count; i++)
        {
            uiPacks[i].button.gameObject.SetActive(i < list.Count);
            if (i < list.Count)
                uiPacks[i].priceLabel.text = list[i].price.ToString();
        }
    }

    /// <summary>
    /// The pack at the button's place when it is clicked.
    /// </summary>
    void Buy(int index)
    {
        UpgradePack pack = packs.GetPackByClass(carClass)[index];
        if (pack.price.SpendIt(Money.SpendType.UpgradePack, pack.name))
        {
            LevelData.ApplyRewards(pack.rewards);
            ScreenController.instance.PushScreen<UpgradeShopShow>().Show(pack);
        }
        else
        {
            ScreenController.instance.ShowBank(ScreenController.Transition2Bank.ShopUpgrade, pack.price);
        }
    }
}
