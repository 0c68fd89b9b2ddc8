/*
 * Split-screen pin. On the TV version, its OnClick needs at least two reported joystick names,
 * otherwise it shows a message and stops; when the check passes, it pushes the local multiplayer
 * screen.
 */
using UnityEngine;

public class MapPinSplitScreen : MapPin
{
    static string errorMessageNoController = "Please connect second controller.";

    #region map pin
    public override bool isAvailable
    {
        get
        {
            return base.isAvailable;
        }
    }
    #endregion

    private void OnClick()
    {
        if (Settings.TvVersion)
        {
            var joysticksNames = Input.GetJoystickNames();
            if (joysticksNames.Length < 2)
            {
                MsgBox.ShowMsgBox(errorMessageNoController);
                return;
            }
        }

        ScreenController.instance.PushScreen<LocalMultiplayerMainScreen>(true, true);
    }
}
