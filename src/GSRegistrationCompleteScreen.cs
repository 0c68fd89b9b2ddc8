/*
 * Shows the login as the mail address on push, and on pop sets any running race back to normal
 * speed.
 */
using UnityEngine;

public class GSRegistrationCompleteScreen : IScreen
{    
    [SerializeField] UILabel _mailLabel;
    
    public override void OnPush()
    {
        base.OnPush();       
        _mailLabel.text = JcConnectionHelper.JcLogin.Login;
    }

    public override void OnPop()
    {
        if (Race.Instance)
        {
            SloMoManager.Set(Race.Instance, 1f, true);
        }
        base.OnPop();
    }
}
