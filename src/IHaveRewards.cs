using System.Collections.Generic;

/// <summary>
/// A map pin whose progress pays rewards; OnCollected is called once they are taken.
/// </summary>
public interface IHaveRewards
{
    List<Reward> rewards { get; }

    void OnCollected();
}
