using UnityEngine;

/// <summary>
/// The player's championship rank in the top info desk; hidden for unrated players.
/// </summary>
public class ChampionshipTopInfoDeskPlace : MonoBehaviour
{
    [SerializeField] private UILabel placeLabel;

    public void Repaint()
    {
        var champ = Championship.Instance;
        bool rated = champ != null && champ.isRated && champ.Status != null;
        placeLabel.gameObject.SetActive(rated);
        if (rated)
            placeLabel.text = champ.Status.Rank.ToString();
    }
}
