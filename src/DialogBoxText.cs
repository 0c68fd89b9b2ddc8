/*
 * Serializable set of dialog texts that can be filled in the inspector and passed whole to
 * DialogBox.Show.
 */
using UnityEngine;

[System.Serializable]
public class DialogBoxText {

    public string Header;
    public string MainText;

    [Tooltip("stay empty for use default value")]
    public string DoneText;
    [Tooltip("stay empty for use default value")]
    public string CancelText;
    
}
