/*
 * A reusable yes/no dialog. The static Show fills the labels on the dialog screen and stores the
 * callback and question type, then pushes the screen without pushing the current one. Done and
 * Cancel both pop the dialog and then hand true or false to the stored callback.
 */
using System;
using UnityEngine;

public class DialogBox : IScreen {

    /// <summary>
    /// Lets callers tell apart which question the open dialog is asking.
    /// </summary>
    public enum QuestionType {
        Any = 0,
        ChangeAccount = 1
    }

    public QuestionType questionType {get; private set;}

    //UIELEMENTS
    [Header("Buttons")]
    [SerializeField] private UIButton _doneButton;

    [SerializeField] private UIButton _cancelButton;

    [Header("Labels")]
    [SerializeField] private UILabel _headerLabel;

    [SerializeField] private UILabel _mainLabel;
    [SerializeField] private UILabel _doneButtonLabel;
    [SerializeField] private UILabel _cancelButtonLabel;

    [Header("Default texts")]
    [SerializeField] private string _doneButtonTextDefault;
    [SerializeField] private string _cancelButtonTextDefault;


    //CALLBACK
    [NonSerialized] private Action<bool> _callBack;


    void Start() {
        _doneButton.AddOnClick(new EventDelegate(OnDoneClick));
        _cancelButton.AddOnClick(new EventDelegate(OnCancelClick));
    }

    //CALLBACK
    #region CALLBACK

    private void OnDoneClick() {
        Release(true);
    }

    private void OnCancelClick() {
        Release(false);
    }

    private void Release(bool result) {
        // The dialog is popped before the callback runs, so a callback that opens a new screen
        // pushes it above the screen under the dialog.
        ScreenController.instance.PopScreen(1);
        _callBack.SafetyInvoke(result);
    }

    #endregion

    //OTHER
    #region OTHER

    public static IScreen Show(string headerText, string mainText, string doneButtonText = null, string cancelButtonText = null, Action<bool> callBack = null, QuestionType questionType = QuestionType.Any) {

        // Without a screen controller no dialog can be made, and null is returned.
        if (ScreenController.instance == null) {
            Debug.LogError("Can't create DialogBox. ScreenController is NULL");
            return null;
        }
        var dialogBox = ScreenController.instance.GetScreen<DialogBox>();
        dialogBox.SetTexts(headerText, mainText, doneButtonText, cancelButtonText);

        dialogBox._callBack = callBack;
        dialogBox.questionType = questionType;
        // Returns the pushed screen, which lets callers keep a reference to the open dialog.
        return ScreenController.instance.PushScreen(dialogBox.name, pushCurrent: false, showInAdvance: true);
    }

    public static IScreen Show(DialogBoxText dialogBoxText, Action<bool> callBack = null, QuestionType questionType = QuestionType.Any) {
        return Show(dialogBoxText.Header, dialogBoxText.MainText, dialogBoxText.DoneText, dialogBoxText.CancelText, callBack, questionType);
    }

    private void SetTexts(string headerText, string mainText, string doneButtonText = null, string cancelButtonText = null) {
        _headerLabel.text = headerText;
        _mainLabel.text = mainText;

        // Null or empty button text falls back to the serialized default, e.g. a null
        // doneButtonText shows _doneButtonTextDefault.
        _doneButtonLabel.text = doneButtonText.IsNullOrEmpty() ? _doneButtonTextDefault : doneButtonText;
        _cancelButtonLabel.text = cancelButtonText.IsNullOrEmpty() ? _cancelButtonTextDefault : cancelButtonText;

    }
    #endregion
}
