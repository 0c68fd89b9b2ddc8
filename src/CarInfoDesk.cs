/*
 * Top bar that shows the current car's rating, name and class logo, the gas count, fame level and
 * progress, and a championship block, and decides whether the back, bank and options buttons
 * appear. Awake registers the first instance and builds the delegate that Start adds to the screen
 * controller's stack-change event, so UpdateBackBtnGroup reruns on each screen change. Update
 * polls the game state every frame and writes labels only when values change. Fame level and
 * progress are kept in statics across disable and enable, so the slider resumes from the last
 * shown state.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class CarInfoDesk : MonoBehaviour {
	/// <summary>
	/// Set in Awake by the first CarInfoDesk to wake; a later one only logs an error.
	/// </summary>
	public static CarInfoDesk Instance { get { return _instance; } }

	[Serializable]
	public class CarClassLogo
	{
		public GameObject carClassLogo;
		public List<InfoCarData.CarClass> classes = new List<InfoCarData.CarClass>();
	}

	[Header("Raiting")]
	public UILabel raitingLabel;
	public UILabel raitingLabelEnd;
	public UIWidget ratingUpdateAnim;
	public UILabel fullName;
	public UIButton backButton;
	public UILabel backTxt;
	public UILabel backToGarageTxt;
	public UIButton optionsButton;
	public List<CarClassLogo> classes = new List<CarClassLogo>();

	[SerializeField] public UIButton bankButton;
	[SerializeField] public UIButton bankCommonButton;

	//Этот флаг отвечает за доступность кнопки "Назад"
	[Header("Buttons")]
	public bool backButtonEnable = true;
	/// <summary>
	/// Screen names compared with screenController.currentScreen; a match hides the back button.
	/// </summary>
	[SerializeField, Space(10)] private List<string> screensWithoutBackButton = new List<string>();
	/// <summary>
	/// Screen names that disable both bank buttons when current.
	/// </summary>
	[SerializeField] private List<string> screensWithoutBank = new List<string>();

	private bool _bankButtonEnable = true;

	/// <summary>
	/// Kept in a field so the same instance added in Start is the one removed in OnDestroy.
	/// </summary>
	private EventDelegate dlgt;

	private NetworkModel.Car carModel;

    /// <summary>
    /// Static so the value outlives disable; it is also the level the label shows, which lags
    /// behind Fame's level until the fill animation ends.
    /// </summary>
    private static int lastFameLevel;
    private static float lastFameValue;

	[Header("Gas")]
	[SerializeField] private UILabel gasCountTxt;
	[SerializeField] private UIButton gasButton;

	[Header("Fame")]
	public UILabel fameLabel;
	public UISlider fameSlider;

	[SerializeField, Header("Championship")]
	private GameObject champRoot;
	[SerializeField] private UIButton champBtnRules;
	[SerializeField] private ChampionshipTopInfoDeskPlace[] champPlaces;

	/// <summary>
	/// Raised from outside; the next Update reruns the button layout once and clears it.
	/// </summary>
	public static bool forceUpdateButtons;

	private static CarInfoDesk _instance;

	public bool bankButtonEnable {
		get { return _bankButtonEnable; }
		// Setting it reapplies the button layout at once.
		set {
			_bankButtonEnable = value;
			UpdateBackBtnGroup();
		}
	}

	private ScreenController screenController {
		get { return ScreenController.instance; }
	}

	private bool showDoubleDrop;
	private bool ratingUpdating;

	/// <summary>
	/// True only when a tournament exists, it is championship day, and the Underground or Result
	/// screen is in the stack.
	/// </summary>
	private bool showChampionshipBar{
		get{
			bool isShow = false;

			if(Tournament.current != null && Championship.IsChampionshipDay()){
				isShow = screenController.ScreenInStack<UndergroundScreen>() || screenController.ScreenInStack<ResultScreen>();
			}

			return isShow;
		}
	}

	private void Awake() {
		dlgt = new EventDelegate(UpdateBackBtnGroup);
		if (_instance == null) _instance = this;
		else Debug.LogError("Multiply instance of TopInfoDesk!", this);
	}

	private void Start() {
		if (screenController != null) screenController.onScreenStackChanged.Add(dlgt);
	}

	private void OnDestroy() {
		if (_instance == null) _instance = this;
		if (screenController != null) screenController.onScreenStackChanged.Remove(dlgt);
	}

	private void OnEnable() {
		// Restores the saved fame state, then runs Update once so labels are current before the
		// first frame.
		fameLabel.text = lastFameLevel.ToString();
		fameSlider.value = lastFameValue;
		Update();
		UpdateBackBtnGroup();
	}

	private void OnDisable() {
		// While Settings.Exiting is set, the stored fame values are left unchanged.
		if (!Settings.Exiting) {
			lastFameLevel = Fame.instance == null ? 0 : Fame.instance.level; 
			lastFameValue = Fame.instance == null ? 0 : Fame.instance.GetFameProgress();
		}
	}

    /// <summary>
    /// Starting at -1 makes the first call with any non-negative value write the label.
    /// </summary>
    private int _cachedRatingValueFirst = -1;
    private int _cachedRatingValueSecond = -1;
    private int _cachedFameLevel = -1;

    private void SetRatingText(int first, int second)
    {
        if (_cachedRatingValueFirst != first)
        {
            raitingLabel.text = first.ToString();
            _cachedRatingValueFirst = first;
        }
        if (_cachedRatingValueSecond != second)
        {
            raitingLabelEnd.text = second.ToString();
            _cachedRatingValueSecond = second;
        }
    }

    private void SetFameLevelText(int fameLevel)
    {
        if (_cachedFameLevel != fameLevel)
        {
            fameLabel.text = fameLevel.ToString();
            _cachedFameLevel = fameLevel;
        }
    }

    private void Update() {
        if (forceUpdateButtons) {
            UpdateBackBtnGroup();
            forceUpdateButtons = false;
        }

        // Compares by reference; a different current car refreshes name and class logos.
        if (carModel != Settings.Instance.currentCar) {
            carModel = Settings.Instance.currentCar;
            UpdateInfo();
        }

        if (carModel != null && raitingLabel != null) {
            // Splits the rating for two labels, e.g. 7.36 gives whole 7 and tenths floor(3.6) = 3.
            int ratingWhole = Mathf.FloorToInt((float)carModel.Rating);
            int ratingTenths = Mathf.FloorToInt(((float)carModel.Rating - ratingWhole) * 10);

            SetRatingText(ratingWhole, ratingTenths);
        }

        var gas = InfoCarData.instance.gasData;
        // Shown as current/max, e.g. "3/10".
        gasCountTxt.text = string.Format("{0}/{1}", gas.GetAmountInt(), gas.maxGasAmount);

        var fameLevel = Fame.instance == null ? 0 : Fame.instance.level;
        // Level-up animation: the slider fills at one unit per second; once it reaches 1 or sits
        // at 0, the shown level jumps to Fame's level and the slider restarts at 0.
        if (fameLevel > lastFameLevel)
        {
            if (fameSlider.value >= 1f || fameSlider.value <= 0)
            {
                lastFameLevel = fameLevel;
                fameSlider.value = 0f;
            }
            else
            {
                fameSlider.value += Mathf.Sign(fameLevel - lastFameLevel) * Time.deltaTime;
            }
        }
        else
        {
            var fameProgress = Fame.instance == null ? 0f : Fame.instance.GetFameProgress();
            // Eases toward the real progress, closing a deltaTime share of the gap each frame,
            // about 1/60 of it at 60 fps.
            fameSlider.value += (fameProgress - fameSlider.value) * Time.deltaTime;
        }

        // Shows lastFameLevel, so the number changes only when the fill animation completes.
        SetFameLevelText(lastFameLevel);

		// The label and the updating animation are swapped only when the flag changes.
		if (Settings.Instance && Settings.Instance.IsRatingUpdating != ratingUpdating) {
			ratingUpdating = Settings.Instance.IsRatingUpdating;

			raitingLabel.gameObject.SetActive(!ratingUpdating);
			ratingUpdateAnim.gameObject.SetActive(ratingUpdating);
		}
		// Shown on championship days only; place widgets are repainted every frame while shown.
		if(champRoot){
            bool isChampionship = Championship.IsChampionshipDay();

            if (champRoot.activeSelf != isChampionship){
                champRoot.SetActive(isChampionship);
            }
			if(champBtnRules && champBtnRules.isEnabled != isChampionship){
				champBtnRules.isEnabled = isChampionship;
			}
			if(isChampionship && champPlaces != null){
				for(int i=0; i<champPlaces.Length; i++){
					champPlaces[i].Repaint();
				}
			}
		}
	}

	/// <summary>
	/// Looks up the car info by the model name, sets the full name, shows each logo whose class
	/// list contains the car's class, then reruns the button layout.
	/// </summary>
	private void UpdateInfo() {
		if(InfoCarData.instance == null)
			return;

        InfoCarData.CarInfo info = InfoCarData.instance.CarInfoByName(carModel.Model);
        
		if (fullName != null) {
			fullName.text = info.fullName;
		}

		foreach (CarClassLogo cc in classes) {
			cc.carClassLogo.SetActive(cc.classes.Contains(info.carClass));
		}

		UpdateBackBtnGroup();
	}

	public void UpdateBackBtnGroup() {
        string current = screenController.currentScreen;
        bool isGarage = screenController.IsTop<GarageMenu>();
        bool isMap = screenController.IsTop<MapScreen>();
        bool isResult = screenController.IsTop<ResultScreen>();
        bool showBackToGarage = screenController.ScreenIsActive<MapScreen>();

		// "Back to garage" text is used while the map screen is active, unless the bank or gas
		// popup is on top.
		showBackToGarage &= !screenController.IsTop<BankScreen>() && !screenController.IsTop<GasPopup>();

		showDoubleDrop = isGarage || isMap;

		// Back button shows only if enabled, the current screen is not in the exclusion list, and
		// the result screen is not on top.
		bool backButtonVisiblity = backButtonEnable;
		foreach (string s in screensWithoutBackButton) {
			backButtonVisiblity &= current != s;
		}
		backButtonVisiblity &= !isResult;
		backButton.gameObject.SetActive(backButtonVisiblity);
		backButton.isEnabled = backButtonVisiblity;
		backTxt.gameObject.SetActive(!showBackToGarage);
		backToGarageTxt.gameObject.SetActive(showBackToGarage);
        

		// Both bank buttons follow bankButtonEnable, switched off on excluded screens.
		bool bankVisiblity = bankButtonEnable;
		foreach (string s in screensWithoutBank) {
			bankVisiblity &= current != s;
		}
		ScreenInputSupport.SetInput(bankButton, bankVisiblity);
		ScreenInputSupport.SetInput(bankCommonButton, bankVisiblity);

		bool isOptionsOnTop = screenController.GetScreen<OptionsScreen>(false) != null && screenController.IsTop<OptionsScreen>();
		// Options shows only with the result or garage screen on top, options not on top, bank
		// enabled and the back button hidden.
		optionsButton.gameObject.SetActive( !isOptionsOnTop && (isResult || isGarage) && bankButtonEnable && !backButtonVisiblity);
        
	}

	public void EnableGasButton(bool state){
		gasButton.isEnabled = state;
	}
}
