/*
 * HUD screen that publishes its widgets to the dependency registry so other components can resolve
 * them. The ammo clip, sight, boss distance and svetofor go under the empty key, the pause button
 * and Go under fixed names, and each listed part under its own name. Registrations are made in
 * Awake and removed in OnDestroy. Activating or deactivating the screen turns pause-button input
 * on or off, and the button stays hidden during online ladder events.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using dependency;

public class HudParts : IScreen
{
    [Serializable]
    public class HudUIPart
    {
        public string name;
        public GameObject part;
    }

    public AmmoClip ammoClip;
    public TargetSight targetSight;
    public BossDistance bossDistance;
    public Svetofor svetofor;

    [SerializeField]
    private ActionButton pauseBtn;

    public GoHud go;

    public List<HudParts.HudUIPart> parts;

    private ScreenController _screenController;

    public override bool Optimize
    {
        get
        {
            return true;
        }
    }

    void Awake()
    {
        if (ammoClip)
            ammoClip.RegisterDependency(string.Empty);
        if (targetSight)
            targetSight.RegisterDependency(string.Empty);
        if (bossDistance)
            bossDistance.RegisterDependency(string.Empty);
        if (svetofor)
            svetofor.RegisterDependency(string.Empty);
         if (pauseBtn)
            pauseBtn.RegisterDependency("pauseBtn");

        if(go)
            go.RegisterDependency("Go");

        // Parts register under their own names, as HudPartActivator expects.
        for (int i = 0; i < parts.Count; i++)
            parts[i].RegisterDependency(parts[i].name);
        _screenController = ScreenController.instance;
    }

    /// <summary>
    /// Removes each registration Awake made, using the same keys.
    /// </summary>
    void OnDestroy()
    {
        if (ammoClip)
            ammoClip.UnregisterDependency(string.Empty);
        if (targetSight)
            targetSight.UnregisterDependency(string.Empty);
        if (bossDistance)
            bossDistance.UnregisterDependency(string.Empty);
        if (svetofor)
            svetofor.UnregisterDependency(string.Empty);
        if (pauseBtn)
            pauseBtn.UnregisterDependency("pauseBtn");

        if(go)
            go.UnregisterDependency("Go");
        for (int i = 0; i < parts.Count; i++)
            parts[i].UnregisterDependency(parts[i].name);
    }

    public override void Activate()
    {
        ActivatePause(true);
    }

    public override void OnDeactivate()
    {
        ActivatePause(false);
    }

    public void ActivatePause (bool activate) {
        if (pauseBtn) {
            LevelData lvl = Settings.Instance.levelData;
            // The button is shown unless the level sequence is in OnlineLadder mode; with no level
            // data or no sequence it is shown. Its input still follows activate either way.
            if (!lvl || !lvl.levelsSequence ||
                lvl.levelsSequence.mode != LevelsSequence.RaceEventMode.OnlineLadder ) {
                pauseBtn.gameObject.SetActive (true);
            }
            else {
                pauseBtn.gameObject.SetActive (false);
            }
            ScreenController.ScreenInput.SetInput (pauseBtn.gameObject, activate);
        }
    }

    public static bool showOnceTutorFullScreen = false;
}
