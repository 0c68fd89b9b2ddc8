/*
 * Each Cell, set in the inspector, ties a booster type to its buy button and its labels. Awake
 * wires the buttons and Activate refreshes the labels. Buying spends the premium price and adds a
 * round to the current tournament's boosters; when spending fails, the bank opens instead.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The boosters for the tournament's races, a cell each: a booster bought for its single price runs
/// for the next round.
/// </summary>
public class UndergroundBoosterScreen : IScreen
{
    [Serializable]
    public class Cell
    {
        public BoosterData.Type type;
        public UIButton buyButton;
        public UILabel priceLabel;
        public UILabel roundsLabel;
    }

    public List<Cell> cells = new List<Cell>();
    public ToggleSelector toggleSelector;

    void Awake()
    {
        // Loads the upgrade data before any price is read from boosterData.
        UpgradeData2.CheckLoaded();
        foreach (Cell cell in cells)
        {
            // A fresh local for each pass gives every click handler its own cell, even under
            // compilers that share one foreach variable.
            Cell buy = cell;
            cell.buyButton.AddOnClick(() => Buy(buy));
        }
    }

    public override void Activate()
    {
        Repaint();
    }

    static Money Price(Cell cell)
    {
        // The first Money argument is 0; the premium amount is the "PremiumPrice4Single" value for
        // the booster's type name.
        return new Money(0, UpgradeData2.boosterData.GetValue(cell.type.ToString(), "PremiumPrice4Single"));
    }

    public void Repaint()
    {
        foreach (Cell cell in cells)
        {
            cell.priceLabel.text = Price(cell).premium.ToString();
            // Shows the rounds left for this booster in the current tournament.
            cell.roundsLabel.text = Tournament.current.boosters.RoundsLeft(cell.type).ToString();
        }
    }

    void Buy(Cell cell)
    {
        Money price = Price(cell);
        // On success the round is added and the labels refresh. Otherwise the premium bank opens
        // with "UndergroundBooster" as its source.
        if (price.SpendIt(Money.SpendType.Booster, cell.type.ToString()))
        {
            Tournament.current.boosters.AddRound(cell.type);
            Repaint();
        }
        else
        {
            ScreenController.instance.ShowBank("UndergroundBooster", Money.Type.Premium);
        }
    }
}
