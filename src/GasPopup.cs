/*
 * The fuel popup. Every frame, Update redraws the tank gauge, the empty warnings, the time until
 * the next unit, and which purchase button to show. Push and pop save and restore the info desk
 * back-button state. Activate and losing focus turn the desk's gas button off and on. A purchase
 * charges the per-unit gas price times a unit count, applies the refill, pops the popup, runs the
 * caller's callback and logs an event; if payment fails, it sends the player to the bank.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GasPopup : IScreen {
    [Space(10)]
    public UILabel warningLabel;
    public UILabel subtitleLabel;
    public UISlider gasSlider;
    public UILabel timeTextLable;
    public UILabel timeLable;
    
    [Space(10)]
    public UIButton freeGasButton;
    public UIButton fullTankButton;
    public UILabel fullTankPriceLabel;
    public UILabel fullTankText;
    public UIButton addFuelButton;
    public UILabel addFuelPriceLabel;

    [Space(10)]
    public Animator buttonAnimator;
    
    [Space(10)]
    public UISprite greenIcon;
    public UISprite redIcon;
    public UISprite redBkg;
    public UISprite greyBkg;

    [Space(10)]
    public Animation sliderFx;
    public Animation textFx;
    
    /// <summary>
    /// The amount seen last frame. Update compares against it to play an effect when the amount
    /// changes.
    /// </summary>
    int lastAmount;
    
    [NonSerialized]
    public Action actionAfterRefill;

    bool isBackEnable;
    
    #region private methods

    GasData gasData {
        get {
            return InfoCarData.instance.gasData;
        }
    }

    private enum AddType {
        Refill,
        Tank
    }

    #endregion

    public void Awake() {
        freeGasButton.onClick.Add(new EventDelegate(ShowAdPopup));
        fullTankButton.onClick.Add(new EventDelegate(RefillGas));
        addFuelButton.onClick.Add(new EventDelegate(AddTank));

        SetupButtonNum();
    }

    void Start() {
        lastAmount = gasData.GetAmountInt();
    }
    
    public void OnEnable() {
        string priceString = gasData.price.ToString(" ");
        fullTankPriceLabel.text = priceString;
        addFuelPriceLabel.text = priceString;
        SetupButtonNum();
        Update();
    }

    void SetupButtonNum() {
    }

    void PlayFx() {
        // An amount above the tank capacity plays the text effect instead of the slider effect.
        if (gasData.GetAmountInt() <= gasData.maxGasAmount) {
            sliderFx.Play();
        } else {
            textFx.Play();
        }
    }

    void StopFx () {
        sliderFx.Stop();
        textFx.Stop();
    }
    
    public override void OnPush() {
        base.OnPush();

        // Opening the popup with an empty tank logs the out-of-gas events.
        if(gasData.GetAmountInt() == 0)
        {
            EmitFlurryEvents(false);
        }

        // Saved here and restored in OnPop, so the back button is forced on only while the popup
        // is open.
        isBackEnable = CarInfoDesk.Instance.backButtonEnable;
        CarInfoDesk.Instance.backButtonEnable = true;
        // Resynced on push, so a change made while the popup was closed plays no effect.
        lastAmount = gasData.GetAmountInt();
        StopFx();
    }
    
    public override void OnPop() {
        base.OnPop();
        CarInfoDesk.Instance.backButtonEnable = isBackEnable;
    }
    
    public override void Activate() {
        base.Activate();
        CarInfoDesk.Instance.EnableGasButton(false);
    }
    
    public override void OnLoseFocus() {
        base.OnLoseFocus();
        CarInfoDesk.Instance.EnableGasButton(true);
    }

    public void Update() {
        int amount = gasData.GetAmountInt();
        bool isEmpty = (amount == 0);

        warningLabel.gameObject.SetActive(isEmpty);
        redIcon.gameObject.SetActive(isEmpty);
        greenIcon.gameObject.SetActive(!isEmpty);

        subtitleLabel.gameObject.SetActive(!warningLabel.gameObject.activeSelf);
        
        // Fraction of the tank. For example, 3 of 10 gives 0.3; an amount over capacity gives more
        // than 1.
        gasSlider.value = (float)gasData.GetAmountInt() / gasData.maxGasAmount;
        
        bool isFull = gasData.GetAmountInt() >= gasData.maxGasAmount;
        
        timeTextLable.gameObject.SetActive(!isFull);
        timeLable.gameObject.SetActive(!isFull);
        fullTankText.gameObject.SetActive(isFull);
        
        if (!isFull) {
            float timeValue = gasData.NextUnitDelay();
            // Splits the delay into minutes and seconds. For example, 125 gives 2 and 5, shown as
            // "2:05".
            float mins = Mathf.Floor(timeValue / 60f);
            float secs = Mathf.Floor(timeValue - mins * 60);
            timeLable.text = string.Format("{0}:{1:00}", mins, secs);
        }

        // A full tank swaps the full-tank button for the add-tank button.
        fullTankButton.gameObject.SetActive(!isFull);
        addFuelButton.gameObject.SetActive(isFull);
        
        greyBkg.gameObject.SetActive(!isEmpty);
        redBkg.gameObject.SetActive(isEmpty);

        if (lastAmount != amount) {
            lastAmount = amount;
            // No effect plays when the amount drops to zero.
            if (lastAmount > 0) {
                PlayFx();
            }
        }
    }

    void EmitFlurryEvents(bool buy)
    {
        // Level plus story and division progress, each as chapter_progress.
        var eventParameters = new List<Tuple<string, string>> {
            new Tuple<string, string>("Lvl", Fame.instance.level.ToString()),
            new Tuple<string, string>("StoryRace", Career.currentChapter + "_" + Career.CurrentProgress(LevelsSequence.RaceEventMode.Story)),
            new Tuple<string, string>("DivisionRace", Career.currentChapter + "_" + Career.CurrentProgress(LevelsSequence.RaceEventMode.Division))
        };

        if (buy) {
            GameEvents.Push(GameEvents.Event.BuyGas, eventParameters);
        }
        else {
            GameEvents.Push(GameEvents.Event.GasOut, eventParameters);
            // Session is appended after the GasOut push and before the GasOutFT push.
            eventParameters.Add(new Tuple<string, string>("Session", Settings.Instance.profile.GetInfo("Session")));
            GameEvents.Push(GameEvents.Event.GasOutFT, eventParameters, true);
        }
    }

    public void ShowAdPopup() {
        GetFreeGasPopup.Show(GetFreeGasPopup.State.Watch);
    }
    
    void RefillGas() {
        addGas(AddType.Refill);
    }
    
    void AddTank() {
        addGas(AddType.Tank);
    }
    
    void addGas(AddType type) {
        int count = 1;
        switch (type) {
        case AddType.Refill:
            // Refill charges only for the missing units. For example, max 10 and current 3 give 7
            // units. Tank charges for a whole tank.
            count = gasData.maxGasAmount - gasData.GetAmountInt();
            break;
        case AddType.Tank:
            count = gasData.maxGasAmount;
            break;
        }
        
        if (gasData.price.SpendIt(Money.SpendType.Fuel, count: count)) {
            switch (type) {
            case AddType.Refill:
                gasData.RefillGas();
                break;
            case AddType.Tank:
                gasData.AddTank();
                break;
            }
            ScreenController.instance.PopScreen(1);
            if (actionAfterRefill != null) {
                actionAfterRefill();
            }
            EmitFlurryEvents(true);
        } else {
            // The bank transition depends on which button was used. It receives the unit price,
            // not the total.
            ScreenController.instance.ShowBank(type == AddType.Refill ? ScreenController.Transition2Bank.Refill : ScreenController.Transition2Bank.AddTank, gasData.price);
        }
    }
    
    public static void Show(Action actionAfterRefill = null) {
        var instance = ScreenController.instance.PushScreen<GasPopup>(true, showInAdvance: true);
        instance.actionAfterRefill = actionAfterRefill;
    }
}
