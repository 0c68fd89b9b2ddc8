/*
 * Drives the decal editor for a car's custom preset. A list widget holds the decals of one view (0
 * left, 2 right, 1 top), picked by which camera flag object is active. Edits are written back to
 * that view of the preset's decal set and reapplied to the car paint. Each frame Update tracks the
 * active view, repaints buttons when the list reports a change, copies the color picker into the
 * selected decal and asks the paint to select that decal for editing. Structural edits are wrapped
 * in EndDecalsEdit and BeginDecalsEdit, and buying serializes all three views into the car profile
 * and saves it.
 */
using System.Collections;
using UnityEngine;
using Object = UnityEngine.Object;

public class CustomizationDecalsScreen : IScreen
{
    /// <summary>
    /// Resolved in Start; OnPush and the per-frame Update rely on it having been set.
    /// </summary>
    private CarShower carShower;

    public DecalsList decalsList;
    public GameObject carTapZone;

    [Header("Buttons")]
    public UIButton clearButton;

    public UIButton removeButton, mirrorButton, flipButton, buttonShowLeft, buttonShowRight, buttonShowTop;

    public UIButton 
            buttonAddDecal,
            buttonClearAll,
            buyButton,
            buttonUpInLayer,
            buttonDownInLayer,
            buttonView,
            buttonMoveDecal,
            buttonScaleDecal,
            buttonRotateDecal,
            buttonApplyDecal,
            buttonDuplicate,
            buttonLeft,
            buttonRight;
    public ColorPickerNgui colorPicker;
    public GameObject blockTopButtons, blockTvOsButtons;

    [Space(5)]
    [Header("Labels")]
    public UILabel priceLabel;
    public UILabel saveLabel, saveCenteredLabel, editDecalLabel;
    public GameObject coinIcon;
    public GameObject moveTipLayout;
    public GameObject rotateTipLayout;
    public GameObject scaleTipLayout;

    [Space(5)]
    [Header("Camera Placers")]
    public GameObject leftDecalsFlag, rightDecalsFlag, topDecalsFlag;

    [Space(5)]
    [Header("Params")]
    public int LIMIT_DECALS_PER_SIDE;
    /// <summary>
    /// Seconds ShowAnotherSide keeps the opposite side on screen after Mirror before switching
    /// back.
    /// </summary>
    public float anotherSideShowTime;

    /// <summary>
    /// Fetched with GetComponentInChildren on every access, not cached.
    /// </summary>
    private CarInfoDesk carInfoDesk
    {
        get
        {
            return GetComponentInChildren<CarInfoDesk>();
        }
    }

    CarDecalLayers decals;
    DecalsListElement selectedDecal;
    CarDecalDesc saveDecalDesc;
    /// <summary>
    /// Accumulates list changes between repaints; Repaint resets it.
    /// </summary>
    bool somethingChanged;
    bool disableButtons;
    /// <summary>
    /// View index shown in the list: 0 left, 2 right, 1 top. Update derives it from the camera
    /// flags, and when it differs from prevDecalLayer, ShowDecals reloads the list.
    /// </summary>
    int currentDecalLayer;
    int prevDecalLayer;
    EventDelegate onExitDelegate;
    /// <summary>
    /// True when the car had no saved custom decals; BuyIt sets it to false.
    /// </summary>
    bool needToClear;
    /// <summary>
    /// Latches true after any change and stays true until OnEnable; OnExit uses it to decide
    /// whether to ask before leaving.
    /// </summary>
    bool canBuy;
    public System.Action selectDecalAction;
    public System.Action selectEditDecalBtnAction;
    /// <summary>
    /// Tracks whether the picker object is shown, so Update can check it without querying the
    /// hierarchy.
    /// </summary>
    private bool isColorPickerActive;
    /// <summary>
    /// Position of the TV button block saved before a move, rotate or scale mode sends it away, and
    /// restored when the mode ends.
    /// </summary>
    private Vector3 topButtonPos;

    void Awake()
    {
        // Hides the picker before the first frame so isColorPickerActive starts out matching it.
        ActivateColorPicker(false);
    }

    void Start()
    {
        carShower = CarShower.holder.Resolve();

        clearButton.onClick.Add(new EventDelegate(ClearSide));

        removeButton.onClick.Add(new EventDelegate(Remove));
        flipButton.onClick.Add(new EventDelegate(Flip));
        mirrorButton.onClick.Add(new EventDelegate(Mirror));

        buyButton.onClick.Add(new EventDelegate(BuyIt));
        buttonClearAll.onClick.Add(new EventDelegate(ClearAll));
        buttonUpInLayer.onClick.Add(new EventDelegate(UpInLayer));
        buttonDownInLayer.onClick.Add(new EventDelegate(DownInLayer));
        buttonDuplicate.onClick.Add(new EventDelegate(Duplicate));
        
        // The arrow buttons step the list selection directly rather than going through this
        // screen.
        buttonLeft.onClick.Add(new EventDelegate(decalsList.SelectPrev));
        buttonRight.onClick.Add(new EventDelegate(decalsList.SelectNext));
        buttonApplyDecal.onClick.Add(new EventDelegate(DeactivateTvOsEditMode));
        buttonMoveDecal.onClick.Add(new EventDelegate(StartMove));
        buttonRotateDecal.onClick.Add(new EventDelegate(StartRotate));
        buttonScaleDecal.onClick.Add(new EventDelegate(StartScale));

        editDecalLabel.gameObject.SetActive(false);
        // On TV builds, clicking a list entry opens the edit mode instead of only selecting it.
        if(Settings.TvVersion)
            decalsList.onClick += ActivateTvOsEditMode;

        //На экранах с соотношением сторон близким к 4:3 задвинуть камеру дальше.
        float aspect = ((float)Screen.width / Screen.height) - (1024f / 768f);
        if (aspect < 0.1f)
        {
            leftDecalsFlag.GetComponent<CameraPlacer>().CameraPoints[0].Distance = 5.5f;
            rightDecalsFlag.GetComponent<CameraPlacer>().CameraPoints[0].Distance = 5.5f;
            topDecalsFlag.GetComponent<CameraPlacer>().CameraPoints[0].Distance = 5.5f; 
        }

        // Decals load in a coroutine because the list's placer may not exist yet.
        StartCoroutine(InitDecalList());
    }

    public override void OnLoseFocus()
    {
        base.OnLoseFocus();
        // Undoes what Activate did to the shared back button, so it behaves normally on other
        // screens.
        CarInfoDesk.Instance.backButton.onClick.Remove(onExitDelegate);
        CarInfoDesk.Instance.backButton.GetComponent<ActionButton>().enabled = true;
    }

    public override void Activate()
    {
        base.Activate();
        // The delegate is kept in a field so OnLoseFocus can remove that same instance.
        onExitDelegate = new EventDelegate(OnExit);
        CarInfoDesk.Instance.backButton.onClick.Add(onExitDelegate);
        // The back button's own action is turned off, so OnExit alone decides what back does here.
        CarInfoDesk.Instance.backButton.GetComponent<ActionButton>().enabled = false;
    }

    private void ActivateTvOsEditMode()
    {
        // The add_new_decal entry is not a decal; choosing it opens the decal selection popup
        // instead of edit mode.
        if (decalsList.selectedDecal.name == "add_new_decal")
        {
            ScreenController.instance.PushPopup("Customisation_decals_select");
            return;
        }
        // Swaps the normal top buttons for the TV edit buttons and hides the controls for
        // selection, layer order, view and buying while editing.
        blockTopButtons.SetActive(false);
        blockTvOsButtons.SetActive(true);
        buttonLeft.gameObject.SetActive(false);
        buttonRight.gameObject.SetActive(false);
        buttonUpInLayer.gameObject.SetActive(false);
        buttonDownInLayer.gameObject.SetActive(false);
        buttonShowLeft.gameObject.SetActive(false);
        buttonShowRight.gameObject.SetActive(false);
        buttonShowTop.gameObject.SetActive(false);
        buyButton.gameObject.SetActive(false);
        // Stops the edit button from reacting while edit mode is already on;
        // DeactivateTvOsEditMode re-enables it.
        decalsList.buttonEditDecal.GetComponent<BoxCollider>().enabled = false;
        ActivateColorPicker(false);
        BeginDecalsEdit();
    }

    private void ActivateColorPicker(bool activate)
    {
        colorPicker.gameObject.SetActive(activate);
        isColorPickerActive = activate;
    }

    private void DeactivateTvOsEditMode()
    {
        blockTopButtons.SetActive(true);
        blockTvOsButtons.SetActive(false);
        if (Settings.TvVersion)
        {
            buttonLeft.gameObject.SetActive(true);
            buttonRight.gameObject.SetActive(true);
            editDecalLabel.gameObject.SetActive(true);
        }
        buttonUpInLayer.gameObject.SetActive(true);
        buttonDownInLayer.gameObject.SetActive(true);
        buttonShowLeft.gameObject.SetActive(true);
        buttonShowRight.gameObject.SetActive(true);
        buttonShowTop.gameObject.SetActive(true);
        buyButton.gameObject.SetActive(true);
        decalsList.buttonEditDecal.GetComponent<BoxCollider>().enabled = true;
        decalsList.buttonEditDecal.gameObject.GetFirstChildByName("ramka_apple_tv").SetActive(true);
        // Leaves any move, rotate or scale state, then repaints so the button states match the
        // restored layout.
        DecalPlacer.editState = DecalPlacer.TvOSEditState.Nothing;
        Repaint();
    }

    IEnumerator InitDecalList()
    {
        // All flags are hidden first and only the left one is turned on below, so the list always
        // starts on view 0.
        leftDecalsFlag.SetActive(false); rightDecalsFlag.SetActive(false); topDecalsFlag.SetActive(false);
        // Polls every physics step until the list has its placer; EnableAllButtons writes to the
        // placer and would throw on null.
        while (decalsList.Placer == null) 
            yield return new WaitForFixedUpdate();
        // Buttons stay disabled while the decal set is loaded into the list.
        EnableAllButtons(false);
        decalsList.SetCarDecalLayers(carShower.carVisual.settings.GetDecalSetById(Settings.customPresetId));
        leftDecalsFlag.SetActive(true);
        ShowDecals();
        EnableAllButtons(true);
        carShower.carVisual.ApplyPreset(Settings.customPresetId);
        // When the car has no saved custom decals, the edits are not yet persisted.
        needToClear = Settings.Instance.currentCar.CustomDecals == null;
        // Centering runs twice, here and again after the 0.4 second wait below.
        StartCoroutine(decalsList.CenterOnSelection());
        // Paint edit mode starts here only when the view already has decals.
        if (decalsList.Length > 0)
        {
            BeginDecalsEdit();
        }
        yield return new WaitForSeconds(0.4f);
        StartCoroutine(decalsList.CenterOnSelection());
            
    }



    void OnEnable()
    {
        // Making the two layer fields equal stops Update from reloading the list on the first
        // frame after enabling.
        prevDecalLayer = currentDecalLayer;
        blockTopButtons.SetActive(true);
        blockTvOsButtons.SetActive(false);
        DecalPlacer.editState = DecalPlacer.TvOSEditState.Nothing;
        // Each visit starts with nothing to buy.
        canBuy = false;
    }

    public override void OnPush()
    {
        // carShower is null until Start has run, and Start runs its own InitDecalList, so this
        // branch covers only later pushes.
        if (carShower != null)
        {
            StartCoroutine(InitDecalList());
        }
    }

    public override void OnPop()
    {
        // Puts the camera flags back on the left view for the next visit.
        rightDecalsFlag.SetActive(false);
        topDecalsFlag.SetActive(false);
        leftDecalsFlag.SetActive(true);
        
        decalsList.ClearAll();

        // The flag is set just before the check, so the three views of the custom set are emptied
        // on every pop. The custom preset is then initialised for the car and reapplied.
        needToClear = true;
        if (needToClear)
        {
            CarDecalLayers cdl = carShower.carVisual.settings.GetDecalSetById(Settings.customPresetId);
            cdl.SetLayersForView(0, new System.Collections.Generic.List<CarDecalDesc>());
            cdl.SetLayersForView(2, new System.Collections.Generic.List<CarDecalDesc>());
            cdl.SetLayersForView(1, new System.Collections.Generic.List<CarDecalDesc>());
        }
        EndDecalsEdit();
        carShower.carVisual.settings.InitCustomForCar(carShower.carName);
        carShower.carVisual.ApplyPreset(Settings.customPresetId);
    }

    void OnExit()
    {
        // Back removes the permission that lets TV builds select the decal for editing each frame.
        _canSelectDecalToEdit = false;
        // Back steps out one level at a time. It first ends an active move, rotate or scale state,
        // then ends the TV edit mode, then shows a confirmation popup if there are changes and
        // this is the current screen. Otherwise it re-enables the back button's own action for the
        // next press.
        if (DecalPlacer.editState != DecalPlacer.TvOSEditState.Nothing)
        {
            ExitEditMode();
            selectEditDecalBtnAction();
        }
        else if (blockTvOsButtons.activeInHierarchy)
        {
            DeactivateTvOsEditMode();
            selectDecalAction();
        }
        else if (canBuy && ScreenController.instance.currentScreen == name)
        {
            ScreenController.instance.PushPopup("Customisation_exit_popup");
        }
        else
        {
            CarInfoDesk.Instance.backButton.GetComponent<ActionButton>().enabled = true;
        }
    }

    void BeginDecalsEdit()
    {
        // Both begin and end queue a selection one frame later, so the paint is told again which
        // decal to edit.
        carShower.carVisual.carPaint.BeginDecalsEdit();
        StartCoroutine(WaitAndSelectDecalToEdit());
    }


    void EndDecalsEdit()
    {
        carShower.carVisual.carPaint.EndDecalsEdit();  
        StartCoroutine(WaitAndSelectDecalToEdit());
    }

    public void AddDecal(CarDecalDesc decal)
    {
        // Adding happens outside paint edit mode; the view is rewritten from the list, then edit
        // mode restarts.
        EndDecalsEdit();
        decalsList.AddDecal(decal);
        UpdateCar();
        BeginDecalsEdit();
    }

    void Remove()
    {
        decalsList.RemoveSelected();
        UpdateCar();
        // Set after UpdateCar so that Update repaints the buttons on the next frame.
        decalsList.isChanged = true;
        // When the last decal is removed, the view in the preset is emptied, the selection moves
        // on and the preset is reapplied, so the car shows no leftover decal.
        if (decalsList.GetDecals().Count == 0)
        {
            EndDecalsEdit();
            SetLayersForView(currentDecalLayer, new System.Collections.Generic.List<CarDecalDesc>());
            decalsList.SelectNext();
            carShower.carVisual.ApplyPreset(Settings.customPresetId);
            BeginDecalsEdit();
        }
    }

    void Duplicate()
    {
        // Ignored once the view holds LIMIT_DECALS_PER_SIDE entries.
        if(decalsList.Length < LIMIT_DECALS_PER_SIDE)
        {
            EndDecalsEdit();
            decalsList.DuplicateSelected();
            UpdateCar();
            BeginDecalsEdit();
        }
    }

    void Flip()
    {
        // Only the flag changes here; the list's isChanged makes Update repaint.
        decalsList.selectedDecal.decalDesc.flipped = !decalsList.selectedDecal.decalDesc.flipped;
        decalsList.isChanged = true;
        StartCoroutine(WaitAndSelectDecalToEdit());
    }

    void Mirror()
    {
        // Copies every decal of the shown side onto the opposite side, replacing what was there.
        // For example, x 0.3 and angle 30 become x 0.7 and angle 330.
        System.Collections.Generic.List<CarDecalDesc> sideDecals = decalsList.GetDecals();
        System.Collections.Generic.List<CarDecalDesc> mirrored = new System.Collections.Generic.List<CarDecalDesc>();
        foreach (var source in sideDecals)
        {
            CarDecalDesc decal = new CarDecalDesc();
            decal.CopyFrom(source);
            // The flipped flag is toggled except for decals whose pack id contains Logos, which
            // keep their orientation.
            decal.flipped = source.packId.IndexOf("Logos") < 0 ? !source.flipped : source.flipped;
            decal.angle = 360 - source.angle;
            decal.x = 1f - source.x;
            mirrored.Add(decal);
        }
        // The left view is mirrored into the right (2) and the right into the left (0). The top
        // view has no target, and RepaintButtons disables Mirror there.
        if (leftDecalsFlag.activeInHierarchy) SetLayersForView(2, mirrored);
        if (rightDecalsFlag.activeInHierarchy) SetLayersForView(0, mirrored);
        // Briefly shows the opposite side so the result can be seen.
        StartCoroutine(ShowAnotherSide());
        decalsList.isChanged = true;
        StartCoroutine(WaitAndSelectDecalToEdit());
    }

    void UpInLayer()
    {
        // Reorders the entry in the list, then rewrites the view's layers in the new order.
        decalsList.UpSelected();
        SetLayersForView(currentDecalLayer, decalsList.GetDecals());
        StartCoroutine(WaitAndSelectDecalToEdit());
    }

    void DownInLayer()
    {
        decalsList.DownSelected();
        SetLayersForView(currentDecalLayer, decalsList.GetDecals());
        StartCoroutine(WaitAndSelectDecalToEdit());
    }

    /// <summary>
    /// Set by the move, rotate and scale buttons; on TV builds, Update selects the decal for
    /// editing only while it is true.
    /// </summary>
    private bool _canSelectDecalToEdit;

    void StartRotate()
    {
        _canSelectDecalToEdit = true;
        // Toggles the state: pressing Rotate while rotating returns to Nothing, and otherwise
        // switches to Rotate.
        DecalPlacer.editState = DecalPlacer.editState != DecalPlacer.TvOSEditState.Rotate
            ? DecalPlacer.TvOSEditState.Rotate
            : DecalPlacer.TvOSEditState.Nothing;
        bool active = DecalPlacer.editState == DecalPlacer.TvOSEditState.Rotate;
        rotateTipLayout.SetActive(active);
        if (active)
        {
            // Saved before the block is moved away, so it can be put back.
            topButtonPos = blockTvOsButtons.transform.position;
        }
        // While rotating, the block is moved 100000 units along each axis, away from its saved
        // place, and TV navigation control is switched off.
        blockTvOsButtons.transform.position =!active 
            ? topButtonPos 
            : 100000f * Vector3.one;
        TvOSControl.Instance.SetActive(!active);
    }

    void StartScale()
    {
        _canSelectDecalToEdit = true;
        // Same toggle scheme as StartRotate, applied to scaling.
        DecalPlacer.editState = DecalPlacer.editState != DecalPlacer.TvOSEditState.Scale
            ? DecalPlacer.TvOSEditState.Scale
            : DecalPlacer.TvOSEditState.Nothing;
        bool active = DecalPlacer.editState == DecalPlacer.TvOSEditState.Scale;
        scaleTipLayout.SetActive(active);
        if (active)
        {
            topButtonPos = blockTvOsButtons.transform.position;
        }
        blockTvOsButtons.transform.position =!active
            ? topButtonPos 
            : 100000f * Vector3.one;
        TvOSControl.Instance.SetActive(!active);
    }

    void StartMove()
    {
        _canSelectDecalToEdit = true;
        // Same toggle scheme as StartRotate, applied to moving.
        DecalPlacer.editState = DecalPlacer.editState != DecalPlacer.TvOSEditState.Move
            ? DecalPlacer.TvOSEditState.Move
            : DecalPlacer.TvOSEditState.Nothing;
        bool active = DecalPlacer.editState == DecalPlacer.TvOSEditState.Move;
        moveTipLayout.SetActive(active);
        if (active)
        {
            topButtonPos = blockTvOsButtons.transform.position;
        }
        blockTvOsButtons.transform.position =!active
            ? topButtonPos 
            : 100000f * Vector3.one;
        TvOSControl.Instance.SetActive(!active);
    }

    private void ExitEditMode()
    {
        // Resets every edit mode at once for OnExit, putting the block back at topButtonPos.
        blockTvOsButtons.transform.position = topButtonPos;
        moveTipLayout.SetActive(false);
        scaleTipLayout.SetActive(false);
        rotateTipLayout.SetActive(false);
        TvOSControl.Instance.SetActive(true);
        DecalPlacer.editState = DecalPlacer.TvOSEditState.Nothing;
    }

    void ClearAll()
    {
        // Empties all three views, not only the shown one, and reapplies the preset so the car is
        // redrawn without decals.
        EndDecalsEdit();
        decalsList.ClearAll();
        SetLayersForView(2, new System.Collections.Generic.List<CarDecalDesc>());
        SetLayersForView(0, new System.Collections.Generic.List<CarDecalDesc>());
        SetLayersForView(1, new System.Collections.Generic.List<CarDecalDesc>());
        carShower.carVisual.ApplyPreset(Settings.customPresetId);
        decalsList.isChanged = true;
        BeginDecalsEdit();
    }

    void ClearSide()
    {
        // Empties only the list and the view being shown.
        EndDecalsEdit();
        decalsList.Clear(false);
        SetLayersForView(currentDecalLayer, new System.Collections.Generic.List<CarDecalDesc>());
        carShower.carVisual.ApplyPreset(Settings.customPresetId);
        decalsList.isChanged = true;
        BeginDecalsEdit();
    }

    void ChangeSide()
    {
        // Switches only between left and right. When the top flag is active, it turns on the left
        // flag without turning off the top one.
        if (leftDecalsFlag.activeInHierarchy)
        {
            leftDecalsFlag.SetActive(false);
            rightDecalsFlag.SetActive(true);
        }
        else
        {
            rightDecalsFlag.SetActive(false);
            leftDecalsFlag.SetActive(true);
        }
    }

    void SetLayersForView(int view, System.Collections.Generic.List<CarDecalDesc> layers)
    {
        // Every view write goes to the custom preset's decal set.
        carShower.carVisual.settings.GetDecalSetById(Settings.customPresetId).SetLayersForView(view, layers);
    }

    IEnumerator WaitAndSelectDecalToEdit()
    {
        // Waits one frame before asking the paint to edit the selected decal.
        yield return null;
        SelectDecalToEdit();
    }

    void SelectDecalToEdit()
    {
        // Uses the screen's cached selection, which Update refreshes from the list every frame.
        if(selectedDecal == null) return;
        if (selectedDecal.name == "add_new_decal") return;
        // Index of the selected decal's description in the current view's layers. It is -1 when
        // the decal is not there, and then nothing is selected.
        int decalIndex = carShower.carVisual.settings.DecalSet.GetLayersForView(currentDecalLayer).IndexOf(selectedDecal.decalDesc);
        if (decalIndex >= 0)
        {
            carShower.carVisual.carPaint.SelectDecalToEdit(currentDecalLayer, decalIndex);
        }
    }

    IEnumerator ShowAnotherSide()
    {
        // Buttons and the placer stay blocked for anotherSideShowTime plus one second, then
        // Repaint restores the button states.
        EnableAllButtons(false);
        ChangeSide();
        yield return new WaitForSeconds(anotherSideShowTime);
        ChangeSide();
        yield return new WaitForSeconds(1);
        EnableAllButtons(true);
        Repaint();
    }

    void RepaintButtons(bool isDecalSelected)
    {
        // Only Shape decals get the color picker.
        bool isShapeSelected = false;
        if (isDecalSelected)
        {
            isShapeSelected = DecalLibrary.instance.FindDecal(
                                decalsList.selectedDecal.decalDesc.packId,
                                decalsList.selectedDecal.decalDesc.decalId).decalType ==
                            DecalDesc.DecalType.Shape;
        }

        if (Settings.TvVersion)
        {
            // TV arrows are disabled when the view has no decals.
            bool noDecals = decalsList.GetDecals().Count < 1;
            buttonLeft.isEnabled = !noDecals;
            buttonRight.isEnabled = !noDecals;
        }

        // While EnableAllButtons(false) is in force, every decal action button and the picker are
        // off.
        if (disableButtons)
        {
            mirrorButton.isEnabled = false;
            removeButton.isEnabled = false;
            flipButton.isEnabled = false;
            ActivateColorPicker(false);
            buttonUpInLayer.isEnabled = false;
            buttonDownInLayer.isEnabled = false;
            buttonDuplicate.isEnabled = false;
        }
        else
        {
            // Mirror is unavailable on the top view (1).
            mirrorButton.isEnabled = (currentDecalLayer != 1);
            removeButton.isEnabled = isDecalSelected;
            flipButton.isEnabled = isDecalSelected;
            // The picker also needs the up-layer button to be visible, which is not the case
            // during TV edit mode.
            ActivateColorPicker(isDecalSelected && isShapeSelected && buttonUpInLayer.gameObject.activeInHierarchy);
            // Layer moves need a real decal selected and the list's permission for that direction.
            buttonUpInLayer.isEnabled = decalsList.MayUpInLayer && (decalsList.selectedDecal.name != "add_new_decal");
            buttonDownInLayer.isEnabled = decalsList.MayDownInLayer && (decalsList.selectedDecal.name != "add_new_decal");
            buttonDuplicate.isEnabled = isDecalSelected;
        }
        
    }

    void Repaint()
    {
        // The add_new_decal entry counts as no selection.
        bool isDecalSelected = (decalsList.selectedDecal != null) && (decalsList.selectedDecal.name != "add_new_decal");

        Money price = GetPrice();
        // A zero price hides the price, coin and save labels and shows the centered save label
        // instead.
        bool isEmpty = price == new Money(0, 0);
        // Adding stays possible while the view holds fewer than LIMIT_DECALS_PER_SIDE decals.
        buttonAddDecal.isEnabled = decalsList.Length < LIMIT_DECALS_PER_SIDE;
        priceLabel.text = (price).ToStringPremium();
        coinIcon.gameObject.SetActive(!isEmpty);
        priceLabel.gameObject.SetActive(!isEmpty);
        saveLabel.gameObject.SetActive(!isEmpty);
        saveCenteredLabel.gameObject.SetActive(isEmpty);

        bool applyDecalInLibaryButtonActive = buyButton.gameObject.activeInHierarchy && selectedDecal!=null && selectedDecal.name!="add_new_decal";

        RepaintButtons(isDecalSelected);

        // Tints the selected decal's list icon with its current color, so picker changes show in
        // the list.
        if (decalsList.selectedDecal == selectedDecal && selectedDecal!=null && (selectedDecal.name != "add_new_decal"))
            decalsList.selectedDecal.icon.color = decalsList.selectedDecal.decalDesc.color;

        // Clearing both flags marks the change as handled.
        somethingChanged = false;
        decalsList.isChanged = false;
    }

    void EnableAllButtons(bool state)
    {
        // Read by RepaintButtons, so the decal buttons follow this state at the next repaint.
        disableButtons = !state;
        buttonShowLeft.isEnabled = state;
        buttonShowRight.isEnabled = state;
        buttonShowTop.isEnabled = state;
        buttonClearAll.isEnabled = state;
        clearButton.isEnabled = state;
        buttonView.isEnabled = state;
        // Also blocks the placer while the buttons are off.
        decalsList.Placer.blocked = !state;
    }

    void ShowDecals()
    {
        // Flags are checked right, then left, then top, so if several are active the last match
        // wins. With no active flag, the list is left unchanged.
        prevDecalLayer = currentDecalLayer;
        if (rightDecalsFlag.activeInHierarchy) { decalsList.SetLayer(2, true); currentDecalLayer = 2; }
        if (leftDecalsFlag.activeInHierarchy) { decalsList.SetLayer(0, true); currentDecalLayer = 0; }
        if (topDecalsFlag.activeInHierarchy) { decalsList.SetLayer(1, true); currentDecalLayer = 1; }
    }

    void UpdateCar()
    {
        // Writes the list's current decals into the view being edited.
        SetLayersForView(currentDecalLayer, decalsList.GetDecals());
    }

    void BuyIt()
    {
        Money price = GetPrice();
        // SpendIt decides whether the player can pay; on failure the bank opens with the price
        // needed.
        if (price.SpendIt(Money.SpendType.DesignExterior, "decal", 1))
        {
            // Each view is serialized on its own: view 0 goes to the left layer, 2 to the right
            // and 1 to the top.
            System.Collections.Generic.List<NetworkModel.Decal> left = new System.Collections.Generic.List<NetworkModel.Decal>();
            CarDecalLayers carLayers = carShower.carVisual.settings.GetDecalSetById(Settings.customPresetId);
            foreach (CarDecalDesc decalOnCar in carLayers.GetLayersForView(0))
            {
                left.Add(DecalToNetwork(decalOnCar));
            }

            System.Collections.Generic.List<NetworkModel.Decal> right = new System.Collections.Generic.List<NetworkModel.Decal>();
            foreach (CarDecalDesc decalOnCar in carLayers.GetLayersForView(2))
            {
                right.Add(DecalToNetwork(decalOnCar));
            }

            System.Collections.Generic.List<NetworkModel.Decal> top = new System.Collections.Generic.List<NetworkModel.Decal>();
            foreach (CarDecalDesc decalOnCar in carLayers.GetLayersForView(1))
            {
                top.Add(DecalToNetwork(decalOnCar));
            }


            // Replaces the car's saved decals as a whole with the three serialized views.
            Settings.Instance.currentCar.CustomDecals = new NetworkModel.DecalLayers();
            Settings.Instance.currentCar.CustomDecals.LeftLayer = left;
            Settings.Instance.currentCar.CustomDecals.RightLayer = right;
            Settings.Instance.currentCar.CustomDecals.TopLayer = top;

            needToClear = false;

            NetworkModel.CustomPaintInfo customPresetInfo = new NetworkModel.CustomPaintInfo();

            CarVisualPreset preset = carShower.carVisual.settings.GetPresetById(Settings.customPresetId);

            customPresetInfo.PaintId = preset.PaintId;
            customPresetInfo.WheelPaintId = preset.WheelPaintId;
            customPresetInfo.DecalSetId = preset.DecalSetId;
            // The original preset id is carried over from the previous info object before that
            // object is replaced.
            customPresetInfo.OriginalPresetId = Settings.Instance.currentCar.CustomPresetInfo.OriginalPresetId;

            Settings.Instance.currentCar.CustomPresetInfo = customPresetInfo;
            // The car's paint now points at the custom preset.
            Settings.Instance.currentCar.PaintId = Settings.customPresetId;

            // Flags the custom look for a new thumbnail before the profile is saved.
            Settings.Instance.currentCar.CustomPresetInfo.NeedGenerateThumbnail = true;

            Settings.Instance.SaveProfile();

            ScreenController.instance.PopScreen();
        }
        else
        {
            ScreenController.instance.ShowBank(ScreenController.Transition2Bank.CustomizationDecals, price);
        }

    }

    NetworkModel.Decal DecalToNetwork(CarDecalDesc decalOnCar)
    {
        NetworkModel.Decal decal = new NetworkModel.Decal();
        decal.ShortDecalId = (short)Decal.GetShortDecalId(decalOnCar.decalId);
        while (decalOnCar.angle > 360) decalOnCar.angle -= 360;
        while (decalOnCar.angle < 0) decalOnCar.angle += 360;
        // Worked example: angle 90 encodes as 8100, scale 1.25 as 1250 and x 0.5 as 500.
        decal.Angle = (short)(decalOnCar.angle * 90);
        decal.Scale = (short)(decalOnCar.scale * 1000);
        decal.X = (short)(decalOnCar.x * 1000);
        decal.Y = (short)(decalOnCar.y * 1000);
        decal.Flipped = decalOnCar.flipped;
        decal.R = (sbyte)decalOnCar.color.r;
        decal.G = (sbyte)decalOnCar.color.g;
        decal.B = (sbyte)decalOnCar.color.b;

        Debug.Log("Angle is " + decalOnCar.angle);
        return decal;
    }

    Money GetPrice()
    {
        // The price comes entirely from the list.
        return decalsList.GetPrice();
    }

    void Update()
    {
        // Nothing runs until the car visual exists.
        if (carShower.carVisual == null) return;
        // currentDecalLayer is set at the end of the previous frame, so a flag change reloads the
        // list one frame later.
        if (currentDecalLayer != prevDecalLayer) ShowDecals();

        // Changes accumulate until Repaint clears them, while canBuy keeps them latched.
        somethingChanged = somethingChanged || decalsList.isChanged;
        bool repaint = somethingChanged;
        canBuy = somethingChanged || canBuy;

        // Repaints on list changes, or when the selection differs from the one cached last frame.
        if (decalsList.isChanged || (selectedDecal != decalsList.selectedDecal))
        {
            Repaint();
        }
        // Cleared here so a change is reported only once; color edits below set it again for the
        // next frame.
        decalsList.isChanged = false;

        // Non-TV builds reselect the decal for editing every frame. TV builds do so only after an
        // edit button press, or while the picker is shown and something changed.
        if (Settings.TvVersion)
        {
            if (_canSelectDecalToEdit || (isColorPickerActive && repaint))
                SelectDecalToEdit();
        }
        else
            SelectDecalToEdit();

        if (selectedDecal != decalsList.selectedDecal && decalsList.selectedDecal != null)
        {
            // When the selection changes, the picker first takes the new decal's color, so the
            // sync below does not copy the old color onto it.
            selectedDecal = decalsList.selectedDecal.name == "add_new_decal" ? null : decalsList.selectedDecal;
            colorPicker.color = decalsList.selectedDecal.decalDesc.color;
        }
        selectedDecal = decalsList.selectedDecal;
        // Any difference between the picker and the selected decal is written into the decal and
        // flagged, so the next frame repaints.
        if (selectedDecal != null)
        {
            Color32 pickedColor = colorPicker.color;
            if (!pickedColor.Equals(decalsList.selectedDecal.decalDesc.color))
            {
                decalsList.selectedDecal.decalDesc.color = colorPicker.color;
                decalsList.isChanged = true;
            }
        }

        // Derives the view from the flags, checking left, then right, then top, and falls back to
        // 0.
        currentDecalLayer = leftDecalsFlag.activeInHierarchy ? 0 : rightDecalsFlag.activeInHierarchy ? 2 : topDecalsFlag.activeInHierarchy ? 1 : 0;

    }


}
