/*
 * Lets the user request a password restore by e-mail. The address is checked locally, then sent to
 * Championship.PasswordRestore, and a coroutine polls once per frame until the callback has run.
 * SetState switches between the form, loading and success containers. A null response or any
 * result other than SUCCESS shows a warning from the inspector templates; USER_IS_NOT_EXISTS has
 * its own message. Success fills in the address in the success text. Both cancel buttons pop the
 * screen, and each push clears the warning and returns to the form.
 */
using com.cyrevex.dragracing.protocol.championship;
using System;
using System.Collections;
using UnityEngine;

public class GSRestorePasswordScreen : IScreen
{
    /// <summary>
    /// Serializable so the message texts can be edited in the inspector.
    /// </summary>
    [Serializable]
    private struct MessageTamplate
    {
        [Header("Add #<e-mail># to replace user e-mail")]
        public string successMessageTemplate;
        public string incorrectEmail;
        public string userIsNotExist;
        public string error;
    }

    private enum State
    {
        Restore,
        Loading,
        Success
    }

    [Header("Warning messages")]
    [SerializeField] private MessageTamplate _messageTemplate;
    [SerializeField] private UILabel _warningLabel;

    [Header("Message")]
    [SerializeField] private UILabel _successLabel;

    [Header("Buttons")]
    [SerializeField] private UIButton _buttonCancelInRestore;
    [SerializeField] private UIButton _buttonCancelInSuccess;
    [SerializeField] private UIButton _buttonRestore;

    [Header("Containers")]
    [SerializeField] private GameObject _restoreContainer;
    [SerializeField] private GameObject _successContainer;
    [SerializeField] private GameObject _loadingContainer;

    [Header("Input")]
    [SerializeField] private UIInput _emailInput;    

    void Awake()
    {
        _buttonCancelInRestore.AddOnClick(onCancelClick);
        _buttonCancelInSuccess.AddOnClick(onCancelClick);
        _buttonRestore.AddOnClick(onRestoreClick);
    }

    public override void OnPush()
    {
        base.OnPush();
        _warningLabel.text = string.Empty;
        SetState(State.Restore);        
    }

    private void onRestoreClick()
    {
        // An invalid address stops here, so no request or coroutine starts.
        if(!checkFieldsValueValid()) { return; }
        StartCoroutine(TryRestoreAsync());
    }

    private bool checkFieldsValueValid()
    {
        // A passing check does not clear an earlier warning; it stays until a new result or the
        // next push.
        if(!_emailInput.value.IsEmail())
        {
            _warningLabel.text = _messageTemplate.incorrectEmail;
            return false;
        }
        return true;
    }

    private IEnumerator TryRestoreAsync()
    {      
        SetState(State.Loading);
        // The callback only sets these locals, and the loop waits for it one frame at a time. If
        // it never runs, the screen stays in Loading.
        bool isLoading = true;
        string email = _emailInput.value;
        PasswordRestoreResponse response = null;
        Championship.Instance.PasswordRestore(email, (PasswordRestoreResponse result) => {response = result; isLoading = false;});
        while (isLoading)
		{	
			yield return null;
		}

        if (response == null)
        {
            SetState(State.Restore);
            _warningLabel.text = _messageTemplate.error;
            yield break;
        }        

        if (response.Result == PasswordRestoreResult.USER_IS_NOT_EXISTS)
        {  
            SetState(State.Restore);
            _warningLabel.text = _messageTemplate.userIsNotExist;
            yield break;
        }

        // Any result that is neither SUCCESS nor USER_IS_NOT_EXISTS gets the generic error text.
        if (response.Result != PasswordRestoreResult.SUCCESS)
        {  
            SetState(State.Restore);
            _warningLabel.text = _messageTemplate.error;
            yield break;
        }
        
        SetState(State.Success);
        _successLabel.text = _messageTemplate.successMessageTemplate.Replace("#<e-mail>#", _emailInput.value);
    }

    private void onCancelClick()
    {
        ScreenController.instance.PopScreen(1);
    }

    private void SetState(State state)
    {
        switch(state)
        {
            case State.Restore:
                _buttonCancelInRestore.gameObject.SetActive(true);
                _buttonRestore.gameObject.SetActive(true);
                _restoreContainer.SetActive(true);
                _successContainer.SetActive(false);
                _loadingContainer.SetActive(false);
                break;

            // Loading changes only the containers; the buttons keep their previous visibility.
            case State.Loading:                
                _restoreContainer.SetActive(false);
                _successContainer.SetActive(false);
                _loadingContainer.SetActive(true);
                break;

            case State.Success:                
                // Success hides both form buttons, leaving only its own cancel button to close the
                // screen; Restore shows them again.
                _buttonCancelInRestore.gameObject.SetActive(false);
                _buttonRestore.gameObject.SetActive(false);
                _restoreContainer.SetActive(false);
                _successContainer.SetActive(true);
                _loadingContainer.SetActive(false);
                break;

            default:
                // Only the three declared states are handled; any other value throws.
                throw new NotImplementedException("Haven't implementation for state: " + state);
        }
    }
}
