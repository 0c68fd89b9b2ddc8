/*
 * Collects a subscriber id in a text input, sends it to Championship for device-code validation
 * and shows the outcome. The Send and Again buttons run the same handler, and empty input shows
 * the failure status without sending a request. While a request is running, the loading object is
 * shown. The response, or a null response treated as ERROR, decides which status object and which
 * of the Again and Get prize buttons appear. Popping the screen puts it back to its starting
 * state: an empty field with only Send visible.
 */
using com.cyrevex.dragracing.protocol.championship;
using UnityEngine;

/// <summary>
/// Экран ввода id абонента
/// </summary>
public class GSEnterAbonentIDScreen : IScreen
{
    [SerializeField] UIInput idInput;
    [SerializeField]
    [Space(10)]
    UIButton sendButton;
    [SerializeField] UIButton againButton;
    [SerializeField] UIButton getPrizeButton;

    [Space(10)]
    [SerializeField] GameObject loadingGO;
    [SerializeField] GameObject okStatusGO;
    [SerializeField] GameObject failStatusGO;
    [SerializeField] GameObject alreadyActivatedStatusGO;

    void Awake()
    {
        sendButton.AddOnClick(onSendClick);
        // Again reuses the send handler, so a retry sends whatever the field holds at that moment.
        againButton.AddOnClick(onSendClick);
        getPrizeButton.AddOnClick(onGetPrizeClick);
    }

    void onGetPrizeClick()
    {        
        // The prize screen is pushed right after this screen is popped.
        ScreenController.instance.PopScreen(1);
        ScreenController.instance.PushScreen<GSDealerPrizeScreen>(true, true);
    }    

    void onSendClick()
    {        
        // Only an empty value is rejected locally; any non-empty text goes to the server, whose
        // result picks the status.
        if (!IsInputCodeValid())
        {
            ShowStatus(DeviceCodeActivationResult.ERROR);
        }
        else
        {
            ShowLoading(true);
            Championship.Instance.ValidateDeviceCode(idInput.value, onValidateResponse);
        }
    }

    void onValidateResponse(DeviceCodeActivationResponse response)
    {        
        ShowLoading(false);
        // A missing response is shown the same way as an ERROR result.
        if (response == null)
        {
            Debug.LogError("GSEnterAbonentIDScreen  response is null!");
            ShowStatus(DeviceCodeActivationResult.ERROR);
        }
        else
        {            
            ShowStatus(response.Result);
        }
    }

    bool IsInputCodeValid()
    {
        return !string.IsNullOrEmpty(idInput.value);
    }

    void ShowLoading(bool show)
    {        
        loadingGO.SetActive(show);
        // Input acceptance is switched off while the loading object shows and switched back on
        // when it hides.
        input.inputAccept = !show;
    }

    void ShowStatus(DeviceCodeActivationResult status)
    {        
        okStatusGO.SetActive(status == DeviceCodeActivationResult.SUCCESS);
        // ERROR and CODE_NOT_EXIST share the fail object; a result matching none of the checked
        // values shows no status object but still shows Again.
        failStatusGO.SetActive(status == DeviceCodeActivationResult.ERROR || status == DeviceCodeActivationResult.CODE_NOT_EXIST);
        
        // The already-activated object is optional and is only toggled when it is assigned.
        if(alreadyActivatedStatusGO)
        {
            alreadyActivatedStatusGO.SetActive(status == DeviceCodeActivationResult.CODE_ALLREADY_ACTIVATE);
        }
        
        getPrizeButton.gameObject.SetActive(status == DeviceCodeActivationResult.SUCCESS);
        // Send is hidden after any result; Get prize shows only for SUCCESS and Again for every
        // other result. For example, CODE_ALLREADY_ACTIVATE shows its own object with Again.
        againButton.gameObject.SetActive(!(status == DeviceCodeActivationResult.SUCCESS));
        sendButton.gameObject.SetActive(false);
    }

    public override void OnPop()
    {
        base.OnPop();
        Clear();
    }

    /// <summary>
    /// Restores the layout set before any send, and also turns input acceptance back on through
    /// ShowLoading.
    /// </summary>
    void Clear()
    {
        ShowLoading(false);
        okStatusGO.SetActive(false);
        failStatusGO.SetActive(false);
        if (alreadyActivatedStatusGO)
            alreadyActivatedStatusGO.SetActive(false);
        idInput.value = string.Empty;
        sendButton.gameObject.SetActive(true);
        againButton.gameObject.SetActive(false);
        getPrizeButton.gameObject.SetActive(false);
    }
}
