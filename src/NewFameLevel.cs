/*
 * Level-up screen: when pushed it claims all pending fame rewards, shows the new fame level, the
 * summed premium reward and the fuel tank, plays a random sound if sound is on, and logs a
 * NewLevel event. The next button pops it.
 */
using System.Linq;
using UnityEngine;
using System.Collections.Generic;

public class NewFameLevel : IScreen
{
    [SerializeField] private UILabel newLevelLabel;
    [SerializeField] private UILabel premiumRewardLabel;
    [SerializeField] private UIButton nextButton;
    [SerializeField] private UILabel fullTankLabel;
    public List<AudioClip> sounds;

    void Awake()
    {
        nextButton.onClick.Add(new EventDelegate(() => ScreenController.instance.PopScreen()));
    }

    void PlaySounds()
    {
        if (sounds != null && sounds.Count > 0 && Settings.Instance.soundEnabled)
        {
            // Integer Random.Range excludes its upper bound, so any index of the list can be
            // picked.
            var clip = sounds[Random.Range(0, sounds.Count)];
            // One AudioSource, added on the first push and played again on later ones.
            var source = GetComponent<AudioSource>();
            if (!source)
                source = gameObject.AddComponent<AudioSource>();
            source.clip = clip;
            source.volume = 1.0f;
            source.pitch = 1.0f;
            source.Play();
        }
    }

    void AddReward()
    {
        var rewards = Fame.instance.TakeAllRewards();
        var r = Reward.GetSumReward(rewards);
        newLevelLabel.text = Fame.instance.level.ToString();
        premiumRewardLabel.text = r.premium.ToString();

        GasData gas = InfoCarData.instance.gasData;
        // The first number is never below the tank size: with 7 of 10 the label reads 10/10, and
        // with 12 of 10 it reads 12/10.
        var fuelAmount = Mathf.Max(gas.GetAmountInt(), gas.maxGasAmount);

        fullTankLabel.text = string.Format("{0}/{1}", fuelAmount, gas.maxGasAmount);
    }

    public override void OnPush()
    {
        AddReward();
        PlaySounds();
        NorviDexGameEvents.LogEvent("NewLevel", true);
    }
}
