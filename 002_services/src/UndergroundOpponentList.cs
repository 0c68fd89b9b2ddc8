using UnityEngine;

/// <summary>
/// The tournament's list of opponents.
/// </summary>
public class UndergroundOpponentList : MonoBehaviour
{
    /// <summary>
    /// A racer's card: the car's name and its rating.
    /// </summary>
    public class OpponentIcon : MonoBehaviour
    {
        public UILabel carName;
        public UILabel rating;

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
}
