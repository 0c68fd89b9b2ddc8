/*
 * Shows the email most recently queued for confirmation and lets the player open that address's
 * mail site. OnEnable fills every email label. Any open-mail button builds a web address from the
 * domain and opens it in a new tab, except on the TV version or when clicks are blocked. Popping
 * the screen puts the race's slow-motion setting back to 1 when a race exists.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using Urlnative;

public class GSConfirmMailScreen : IScreen
{
    [SerializeField]
    private List<UIButton> _openMailButtons;
    [SerializeField]
    private List<UILabel> _userEmailTexts;
    private static readonly Regex _emailDomainRegex = new Regex("(?<=@)(.*)$");
    private bool _isCanSubmitClick = true;

    private void Awake()
    {
        for (int i = 0; i < _openMailButtons.Count; i++)
        {
            _openMailButtons[i].AddOnPressed(new EventDelegate(OnOpenMailButtonClick));
        }
    }

    private void OnEnable()
    {
        for (int i = 0; i < _userEmailTexts.Count; i++)
        {
            _userEmailTexts[i].text = JcConnectionHelper.JcLogin.GetLastAddedLoginToCofirm();
        }
    }

    private void OnOpenMailButtonClick()
    {
        if (Settings.TvVersion || !_isCanSubmitClick)
        {
            return;
        }

        string mail = JcConnectionHelper.JcLogin.GetLastAddedLoginToCofirm();
        // The domain is prefixed with a scheme and a www host.
        string openUrl = string.Format("http://www.{0}", _emailDomainRegex.Match(mail).Value);
        UIButton.current = null;
        OpenUrlNative.OpenUrlNativeInNewTab(openUrl);
    }

    public override void OnPop()
    {
        if (Race.Instance)
            SloMoManager.Set(Race.Instance, 1f, true);
        base.OnPop();
    }
}
