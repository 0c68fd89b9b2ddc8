using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The tournament's list of opponents, one to choose.
/// </summary>
public class UndergroundOpponentList : ToggleSelector
{
    /// <summary>
    /// A racer's card: the car's name and its rating; its toggle chooses it.
    /// </summary>
    public class OpponentIcon : MonoBehaviour
    {
        public UILabel carName;
        public UILabel rating;
        public UIToggle toggle;

        NetworkModel.TournamentOpponent shown;

        public bool SameCar(NetworkModel.TournamentOpponent opponent)
        {
            return shown != null && shown.Car == opponent.Car && shown.PaintId == opponent.PaintId;
        }

        public void Setup(NetworkModel.TournamentOpponent opponent)
        {
            shown = opponent;
            carName.text = InfoCarData.instance.CarInfoByName(opponent.Car).fullName;
            rating.text = opponent.FakeRating.ToString("0.0", System.Globalization.CultureInfo.InvariantCulture);
        }
    }

    public List<OpponentIcon> icons = new List<OpponentIcon>();

    protected override void Awake()
    {
        toggles = icons.ConvertAll(icon => icon.toggle);
        base.Awake();
    }

    /// <summary>
    /// An icon for each opponent, the rest hidden; the first is chosen.
    /// </summary>
    public void Setup(List<NetworkModel.TournamentOpponent> opponents)
    {
        for (int i = 0; i < icons.Count; i++)
        {
            icons[i].gameObject.SetActive(i < opponents.Count);
            if (i < opponents.Count)
                icons[i].Setup(opponents[i]);
        }
        selected = 0;
    }
}
