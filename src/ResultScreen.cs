using System.Collections;
using UnityEngine;

/// <summary>
/// The race's result: won or lost, the person's time and the prize; its button goes to the garage.
/// </summary>
public class ResultScreen : IScreen
{
    [SerializeField] private UILabel resultLabel;
    [SerializeField] private UILabel timeLabel;
    [SerializeField] private UILabel prizeLabel;
    [SerializeField] private UIButton garageButton;
    public UIButton buttonUpgrade;

    /// <summary>
    /// Whether the race was won.
    /// </summary>
    public bool raceResult { get; private set; }

    /// <summary>
    /// Set once the result is shown.
    /// </summary>
    public bool activated { get; private set; }

    /// <summary>
    /// Whether the race began with a launch.
    /// </summary>
    public bool isLaunch { get; private set; }

    /// <summary>
    /// The upgrade button takes clicks only while enabled.
    /// </summary>
    public bool enableUpgradeButton
    {
        get { return buttonUpgrade.isEnabled; }
        set { buttonUpgrade.isEnabled = value; }
    }

    void Awake()
    {
        garageButton.onClick.Add(new EventDelegate(() => ActionButton.LoadGarage()));
        buttonUpgrade.onClick.Add(new EventDelegate(() =>
        {
            ActionButton.LoadGarage();
            CoroutineStarter.StartCoroutine(OpenUpgrades());
        }));
    }

    /// <summary>
    /// The upgrades open over the garage's first screen once the garage is up.
    /// </summary>
    static IEnumerator OpenUpgrades()
    {
        while (!GarageInitializer.Instance || !ScreenController.instance || !ScreenController.instance.IsTop<GarageMenu>())
            yield return null;
        ScreenController.instance.PushScreen<UpgradeScreen>();
    }

    public void Show(bool win, float time, float prize)
    {
        raceResult = win;
        isLaunch = Settings.Instance.levelData && Settings.Instance.levelData.startType == LevelData.StartType.Launch;
        resultLabel.text = win ? "YOU WIN" : "YOU LOSE";
        timeLabel.text = time.ToString("0.00") + " s";
        prizeLabel.text = Money.ToStringCommon(prize);
        activated = true;
    }

    public void SetInput(bool accept)
    {
        input.inputAccept = accept;
    }
}
