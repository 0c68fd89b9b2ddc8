/*
 * Runs the player program with --tv and walks from the garage to the account screen. It puts an
 * email into its input, opens the on-screen keyboard on that input, edits the text key by key and
 * reads it back with "show".
 */
using Xunit;

// The TV version: an input opens the on-screen keyboard, whose keys type into it.
public class KeyboardTests
{
    [Fact]
    public void OnTheTvTheKeyboardTypesIntoTheInputItWasOpenedFor()
    {
        TestServer.Start();
        using (var player = new PlayerRun("--tv"))
        {
            const string lower = "click UIRoot/GSOnScreenKeyboard/keyboardAlphabetLowerCase/", upper = "click UIRoot/GSOnScreenKeyboard/keyboardAlphabetUpperCase/";
            player.Do("wait 6", "scene Garage", "wait 2", "click UIRoot/CarInfoDesk/SaveProgress/btn",
                "click UIRoot/OptionsScreen/AccountGroupContainer/AccountTiedButtonCentre", "type UIRoot/GSChangeAccountScreen/EmailInputField r@mail.example");
            Assert.Contains("UIRoot/GSOnScreenKeyboard (top)", player.Do("click UIRoot/GSChangeAccountScreen/EmailInputField"));

            player.Do(lower + "ArrowLeft", lower + "ArrowLeft", lower + "ArrowLeft", lower + "ArrowLeft", lower + "Backspace", lower + "ArrowLeft", lower + "a",
                lower + "Shift", upper + "C", upper + "Shift", lower + "SwitchToSymbols", "click UIRoot/GSOnScreenKeyboard/keyboardSymbols/+", "click UIRoot/GSOnScreenKeyboard/keyboardSymbols/SwitchToAlphabet",
                lower + "1", lower + "Space", lower + "Backspace", lower + "Enter");
            string shown = player.Do("show");

            Assert.Contains("UIRoot/GSChangeAccountScreen/EmailInputField = \"r@mail.eaC+1xmple\"", shown);
        }
    }
}
