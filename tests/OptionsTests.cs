/*
 * The first test drives the player program through the garage's options screen, checks the stored
 * profile file, then checks the screen again after a restart on the same data folder. The second
 * builds the pause screen in-process and checks its toggles against Settings and the audio
 * listener volume.
 */
using System.IO;
using System.Linq;
using Thrift.Transport;
using UnityEngine;
using Xunit;

// Options as the person changes them, in the garage's options screen and the race's pause screen.
public class OptionsTests
{
    const string Settings = "UIRoot/OptionsScreen/settingsGroup/";

    [Fact]
    public void OptionsChangeTakesEffectAndSurvivesARestart()
    {
        TestServer.Start();
        using (var player = new PlayerRun())
        {
            // The same path to the options screen is replayed after the restart, this time
            // followed by "show".
            string[] options = { "wait 6", "scene Garage", "wait 2", "click UIRoot/CarInfoDesk/optionsButton" };
            player.Do(options);
            // The "wait 1" leaves time for the change to reach the profile file read next.
            player.Do("toggle " + Settings + "sound", "toggle " + Settings + "music", "click " + Settings + "imperial", "wait 1");
            var profile = TMemoryBuffer.DeSerialize<NetworkModel.Profile>(File.ReadAllBytes(Path.Combine(player.Data, "profile")));
            Assert.False(profile.Options.SoundEnabled);
            Assert.False(profile.Options.MusicEnabled);

            player.Restart();
            string shown = player.Do(options.Concat(new[] { "show" }).ToArray());

            Assert.Contains("sound = False", shown);
            Assert.Contains("music = False", shown);
            // Choosing imperial also clears metric, and both survive the restart.
            Assert.Contains("metric = False", shown);
            Assert.Contains("imperial = True", shown);
        }
    }

    // The race's pause screen shows the options as they are, and its toggles set them at once: sound off
    // mutes the game.
    [Fact]
    public void PauseScreenShowsTheOptionsAndItsSoundToggleMutesTheGame()
    {
        Engine.Reset();
        // A fresh data folder per run keeps one run's saved profile out of another.
        Engine.PersistentDataPath = Path.Combine(Path.GetTempPath(), "options-test-" + System.Guid.NewGuid().ToString("N"));
        TestServer.Start();
        Engine.PrefabBuilder = Player.Scenes.Prefab;
        global::Settings.Instance.levelData = new GameObject("level").AddComponent<LevelData>();
        // Music is switched off before the screen opens, so its toggle must show false while sound
        // shows true.
        global::Settings.Instance.musicEnabled = false;
        var ui = new GameObject("UIRoot").AddComponent<ScreenController>();
        Engine.Step();
        ui.PushScreen("PauseScreen");
        Engine.Step();
        var sound = ui.transform.Find("PauseScreen/SoundEnabled").gameObject;
        Assert.True(sound.GetComponent<UIToggle>().value);
        Assert.False(ui.transform.Find("PauseScreen/MusicEnabled").GetComponent<UIToggle>().value);

        // No Engine.Step follows the click, so the setting and the volume have to change inside
        // the OnClick handler itself.
        sound.SendMessage("OnClick");

        Assert.False(global::Settings.Instance.soundEnabled);
        Assert.Equal(0f, AudioListener.volume);
        sound.SendMessage("OnClick");
        Assert.Equal(1f, AudioListener.volume);
    }
}
