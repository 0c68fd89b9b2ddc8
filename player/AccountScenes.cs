// The host's table, continued: the options and account screens, their dialogs, the cloud-save conflict
// screen and the TV's on-screen keyboard.
using System;
using System.Linq;
using UnityEngine;

namespace Player
{
    public static partial class Scenes
    {
        // The pause screen's sound and music toggles, each setting its option as it changes; its options
        // button opens the options.
        static void PauseSettings(GameObject screen)
        {
            foreach (var type in new[] { SettingSetter.SettingType.SoundEnabled, SettingSetter.SettingType.MusicEnabled })
            {
                var setter = Child(screen, type.ToString(), typeof(SettingSetter), typeof(UIToggle), typeof(BoxCollider)).GetComponent<SettingSetter>();
                setter.settingType = type;
                setter.toggle = setter.GetComponent<UIToggle>();
                setter.toggle.onChange.Add(new EventDelegate(setter, "OnStateChanged"));
            }
            var options = screen.transform.Find("optionsBtn").gameObject.AddComponent<ActionButton>();
            options.action = ActionButton.ActionType.PushScreen;
            options.actionArgument = "OptionsScreen";
        }

        // Options with the account tab: the settings (sound, music, vibration, units, achievements) and
        // the account (name, link, change, create) each in their group; toggles carry the Animator
        // the screen sets, and the controls it switches their colliders.
        static void Options(GameObject screen)
        {
            var options = screen.AddComponent<GSOptionsScreen>();
            Engine.FillPlaceholders(screen);
            var settings = screen.transform.Find("settingsGroup");
            foreach (var name in new[] { "sound", "music", "vibration", "metric", "imperial" })
                screen.transform.Find(name).SetParent(settings, false);
            Child(settings.gameObject, "AchievementButton", typeof(AchievementButton));
            settings.Find("sound").gameObject.AddComponent<PlaySound2>(); // the click sound when sound comes back on
            Engine.FillPlaceholders(settings.gameObject);
            var account = screen.transform.Find("AccountGroupContainer");
            foreach (var name in new[] { "AccountNameLabel", "AccountChangeButton", "AccountChangeButtonCentre", "AccountTiedButtonCentre", "AccountCreateButton" })
                screen.transform.Find(name).SetParent(account, false);
            foreach (var toggle in screen.GetComponentsInChildren<UIToggle>(true))
                toggle.gameObject.AddComponent<Animator>();
            foreach (var name in new[] { "vibration", "music", "metric", "imperial" })
                settings.Find(name).gameObject.AddComponent<BoxCollider>();
            settings.Find("vibration").gameObject.AddComponent<AnimatorState>();
            Dialog(options, "DialogWarningYouLostProgressAndLoadOtherProfileForTempAccount", "LOG IN", "Log in to another account? The progress of this guest is lost.");
            Dialog(options, "DialogWarningYouLostProgressAndLoadOtherProfile", "LOG IN", "Log in to another account? This account's progress stays on the server.");
            Dialog(options, "DialogWarningYouLostProgressAndCreateNewProfileForTempAccount", "NEW ACCOUNT", "Start a new account? The progress of this guest is lost.");
            Dialog(options, "DialogWarningYouLostProgressAndCreateNewProfile", "NEW ACCOUNT", "Start a new account from the beginning? This account's progress stays on the server.");
        }

        static void Dialog(GSOptionsScreen options, string field, string header, string text)
        {
            Set(options, field, new DialogBoxText { Header = header, MainText = text });
        }

        // The account screen's header and done button name what each mode does.
        static void ChangeAccount(GameObject screen)
        {
            var account = screen.AddComponent<GSChangeAccountScreen>();
            Engine.FillPlaceholders(screen);
            var modes = new[] { GSChangeAccountScreenMode.ChangeAccount, GSChangeAccountScreenMode.TiedAccount, GSChangeAccountScreenMode.CreateNewAccount };
            Set(account, "headerByMode", modes.Select((m, i) => new TextByGSChngeAccountScreenMode { Mode = m, Text = new[] { "LOG IN", "SAVE PROGRESS", "NEW ACCOUNT" }[i] }).ToList());
            Set(account, "createButtonByMode", modes.Select((m, i) => new TextByGSChngeAccountScreenMode { Mode = m, Text = new[] { "LOG IN", "SAVE", "CREATE" }[i] }).ToList());
            Gamepad(screen);
        }

        // On the TV every text input opens the on-screen keyboard (the component turns itself off elsewhere).
        static void Gamepad(GameObject screen)
        {
            foreach (var input in screen.GetComponentsInChildren<UIInput>(true))
                input.gameObject.AddComponent<GSInputGamepad>();
        }

        static void RestorePassword(GameObject screen)
        {
            var restore = screen.AddComponent<GSRestorePasswordScreen>();
            Engine.FillPlaceholders(screen);
            var messages = restore.GetType().GetField("_messageTemplate", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
            var template = messages.GetValue(restore);
            Set(template, "successMessageTemplate", "A new password was sent to #<e-mail>#");
            Set(template, "incorrectEmail", "NOT CORRECT EMAIL");
            Set(template, "userIsNotExist", "NO ACCOUNT WITH THIS EMAIL");
            Set(template, "error", "AN UNEXPECTED ERROR HAS OCCURRED");
            messages.SetValue(restore, template);
            foreach (var name in new[] { "_warningLabel", "_emailInput", "_buttonRestore", "_buttonCancelInRestore" })
                screen.transform.Find(name).SetParent(screen.transform.Find("_restoreContainer"), false);
            foreach (var name in new[] { "_successLabel", "_buttonCancelInSuccess" })
                screen.transform.Find(name).SetParent(screen.transform.Find("_successContainer"), false);
            Gamepad(screen);
        }

        // A message the person closes: registration complete, the server's message after login.
        static void Closable(GameObject screen, Type type)
        {
            screen.AddComponent(type);
            Child(screen, "closeButton", typeof(UIButton), typeof(ActionButton)).GetComponent<ActionButton>().action = ActionButton.ActionType.PopScreen;
        }

        // The address waiting for confirmation and a button that opens its mail site.
        static void ConfirmMail(GameObject screen)
        {
            var confirm = screen.AddComponent<GSConfirmMailScreen>();
            Set(confirm, "_userEmailTexts", new System.Collections.Generic.List<UILabel> { Child(screen, "email", typeof(UILabel)).GetComponent<UILabel>() });
            Set(confirm, "_openMailButtons", new System.Collections.Generic.List<UIButton> { Child(screen, "openMail", typeof(UIButton)).GetComponent<UIButton>() });
        }

        // The question (restore from the cloud or keep this device's) and its two confirmations.
        static void SaveConflict(GameObject screen)
        {
            var conflict = screen.AddComponent<SaveDataConflictScreen>();
            Engine.FillPlaceholders(screen);
            Group(screen, "question", conflict.saveConflictQuestion, SaveDataConflictScreen.State.Question);
            Group(screen, "restore", conflict.saveFromCloud, SaveDataConflictScreen.State.ConfirmationRestore);
            Group(screen, "overwrite", conflict.saveFromDevice, SaveDataConflictScreen.State.ConfirmationOverwrite);
        }

        static void Group(GameObject screen, string name, SaveDataConflictScreen.StateGroup group, SaveDataConflictScreen.State state)
        {
            group.state = state;
            group.group = Child(screen, name);
            group.yes = Child(group.group, "yes", typeof(UIButton)).GetComponent<UIButton>();
            group.no = Child(group.group, "no", typeof(UIButton)).GetComponent<UIButton>();
        }

        // Three layouts of keys named after what they type: lower-case letters with digits, upper-case
        // letters, and symbols; each with shift or back to the letters, backspace, space, arrows and enter.
        static void Keyboard(GameObject screen)
        {
            var keyboard = screen.AddComponent<GSOnScreenKeyboard>();
            Engine.FillPlaceholders(screen);
            const string lower = "abcdefghijklmnopqrstuvwxyz0123456789@.-_";
            Keys(screen.transform.Find("keyboardAlphabetLowerCase").gameObject, lower, GSOnScreenKeyboardKey.Code.SwitchToSymbols);
            Keys(screen.transform.Find("keyboardAlphabetUpperCase").gameObject, lower.ToUpperInvariant(), GSOnScreenKeyboardKey.Code.SwitchToSymbols);
            Keys(screen.transform.Find("keyboardSymbols").gameObject, "!#$%&'*+/=?^`{|}~", GSOnScreenKeyboardKey.Code.SwitchToAlphabet);
        }

        static void Keys(GameObject layout, string labels, GSOnScreenKeyboardKey.Code switchKey)
        {
            foreach (char c in labels)
                Key(layout, c.ToString(), GSOnScreenKeyboardKey.Code.FromLabel).AddComponent<UILabel>().text = c.ToString();
            foreach (var code in new[] { GSOnScreenKeyboardKey.Code.Shift, switchKey, GSOnScreenKeyboardKey.Code.Backspace, GSOnScreenKeyboardKey.Code.Space,
                GSOnScreenKeyboardKey.Code.ArrowLeft, GSOnScreenKeyboardKey.Code.ArrowRight, GSOnScreenKeyboardKey.Code.Enter })
                Key(layout, code.ToString(), code);
        }

        static GameObject Key(GameObject layout, string name, GSOnScreenKeyboardKey.Code code)
        {
            var key = Child(layout, name, typeof(GSOnScreenKeyboardKey));
            Set(key.GetComponent<GSOnScreenKeyboardKey>(), "_code", code);
            return key;
        }
    }
}
