using UnityEngine;

public class GSMessageOnLogin : IScreen
{    
    [SerializeField] UILabel _headerLabel;
    [SerializeField] UILabel _bodyLabel;

    public void Start()
    {
        // The text is read once in Start and is not updated while the screen stays open.
        _headerLabel.text = JcConnectionHelper.InGamePopup.Header;
        _bodyLabel.text = JcConnectionHelper.InGamePopup.Body;
    }

    public override void OnPop()
    {
        // The race was stopped while the message shows; it goes on at normal speed.
        if (Race.Instance)
            SloMoManager.Set(Race.Instance, 1f, true);
        base.OnPop();
    }
}
