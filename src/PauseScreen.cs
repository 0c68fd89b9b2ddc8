/*
 * Pause screen. On enable it sets slow motion to zero under its own key, stops race haptics, and
 * enables the restart, exit and options buttons according to the mode; popping it lifts the slow
 * motion and restores haptics. Restart needs gas, and when there is none it shows a gas popup that
 * retries the restart.
 */
using UnityEngine;

public class PauseScreen : IScreen
{
    [SerializeField] private ToggleSelector toggleSelector;
    [SerializeField] private UIButton restartButton;
    [SerializeField] private UIButton exitButton;
    [SerializeField] private UIButton optionsBtn;

    private bool vibraEnabled;

    void Awake()
    {
        restartButton.onClick.Add(new EventDelegate(() => Restart()));
    }

    bool BlockRestartInStage(StageBase st)
    {
        return (st is Welcome) || (st is Countdown);
    }

    void OnEnable()
    {
        SloMoManager.Set(this, 0.0f);

        // Remembers whether race haptic effects were stopped, so OnPop restores them only in that
        // case.
        vibraEnabled = HapticIntegration.StopRaceEffects();

        bool isTutor = Settings.Instance.levelData.sceneName == "Tutorial";
        var stages = StagesManager.CurrentStages();
        // Restart needs no running tournament, no Welcome or Countdown stage, a non-tutorial scene
        // and a restartable level.
        bool restartEnable = (Tournament.current == null) && stages.Find(BlockRestartInStage) == null && !isTutor && Settings.Instance.levelData.IsRestartable();
        EnableButton(restartButton, restartEnable);

        bool exitEnable = (Tournament.current == null) && !isTutor;
        EnableButton(exitButton, exitEnable);

        EnableButton(optionsBtn, !isTutor);
    }

    void EnableButton(UIButton btn, bool isEnable)
    {
        btn.isEnabled = isEnable;

        btn.GetComponent<Animator>().SetBool("enabled", isEnable);
    }

    public override void OnPop()
    {
        base.OnPop();
        SloMoManager.Reset(this);

        if (Settings.Instance)
        {
            HapticIntegration.UpdateVibraState(Settings.Instance.vibraEnabled);
            if (vibraEnabled)
            {
                HapticIntegration.RestoreRaceEffects();
            }
        }
    }

    public override void OnPush()
    {
        base.OnPush();

        toggleSelector.SelectFirstActive();
    }

    void Restart()
    {
        // The gas popup callback re-enters here, so these checks run again on each retry.
        if (input.inputAccept && restartButton.isEnabled)
        {
            if (GasData.SpendGasForRace())
            {
                ActionButton.Restart();
            }
            else
            {
                GasPopup.Show(() =>
                {
                    Restart();
                });
            }
        }
    }
}
