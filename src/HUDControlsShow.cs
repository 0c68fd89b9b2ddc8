/*
 * Drives the visibility of a list of HUD objects every frame from the current race. Each entry may
 * require a race type, may require at least one of its listed controls to be enabled, and may be
 * forced hidden while isTutorial is set. Control lists become bit masks, the entries' once in
 * Start and the race's on each check, so the control test is a single bitwise AND. While enabled
 * at Awake, the component also registers itself in the dependency registry under the empty key.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using dependency;

public class HUDControlsShow : MonoBehaviour
{
    [Serializable]
    public class ControlInfo
    {
        public Transform target;
        public bool isSpecificControl = true;
        public List<Race.Controls> controlType = new List<Race.Controls>();
        public bool showInSpecificRace;
        public Race.RaceType raceType;
        public bool hideInTutorial;

        public ControlInfo()
        {
        }

        public ControlInfo(ControlInfo src)
        {
            target = src.target;
            isSpecificControl = src.isSpecificControl;
            controlType = new List<Race.Controls>(src.controlType);
            showInSpecificRace = src.showInSpecificRace;
            raceType = src.raceType;
            hideInTutorial = src.hideInTutorial;
        }

        internal int mask;

        /// <summary>
        /// Sets bit n for each control whose integer value n is below 32 and drops larger values;
        /// for example, controls with values 0 and 3 give 1 | 8 = 9.
        /// </summary>
        public static int MakeMask(List<Race.Controls> controlType)
        {
            int controlMask = 0;
            foreach(Race.Controls ctrl in controlType)
            {
                int i = (int)ctrl;
                if (i < 0x20)
                    controlMask |= 1 << (i & 0x1F);
            }
            return controlMask;
        }

        internal void Init()
        {
            mask = MakeMask(controlType);
        }
    }

    Race race;

    public List<ControlInfo> controls;

    private bool registred;

    void Awake()
    {
        if (enabled)
        {
            registred = true;
            this.RegisterDependency(string.Empty);
        }
    }


    void OnDestroy()
    {
        if (registred)
        {
            this.UnregisterDependency(string.Empty);
        }
    }

    public bool isTutorial { get; set; }

    // Use this for initialization
    void Start()
    {
        race = Race.Instance;

        foreach (var i in controls)
        {
            // Masks are built only here, so an entry added after Start keeps mask 0 and always
            // fails the control test.
            i.Init();
        }
        Check();
    }

    private void Check()
    {
        var mask = race != null ? ControlInfo.MakeMask(race.enabledControls.GetList()) : 0;
        foreach (var i in controls)
        {
            if (i.target != null && i.target.gameObject != null && race != null)
            {
                bool show = true;

                if (i.showInSpecificRace)
                {
                    show &= race.raceType == i.raceType;
                }
                if (i.isSpecificControl)
                {
                    show &= (mask & i.mask) != 0;
                }
                if (isTutorial && i.hideInTutorial)
                {
                    show = false;
                }

                i.target.gameObject.SetActive(show);
            }
        }
    }

    // Update is called once per frame
    void Update()
    {
        Check();
    }
}
