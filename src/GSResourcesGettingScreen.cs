/*
 * Shows the comment of a received resource set that the caller passes in.
 */
using com.cyrevex.dragracing.protocol.championship;
using UnityEngine;

public class GSResourcesGettingScreen : IScreen
{
    [SerializeField] UILabel _commentLabel;

    public void SetResourcesInfo(AddingResource resources)
    {
        _commentLabel.text = resources.Comment;
    }
}
