/*
 * Shows why and when a player was banned and for how long, filling three labels from a BanInfo in
 * Setup. The switch-account button calls the static OnSwitchUserClick hook, which is shared by all
 * instances.
 */
using System;
using com.selsario.services;
using UnityEngine;

internal class GSBannedScreen : IScreen
{
    [SerializeField]
    private UIButton _buttonSwitchAccount;

    [SerializeField]
    private UILabel _banReasonLabel;
    [SerializeField]
    private UILabel _banDateLabel;
    [SerializeField]
    private UILabel _banTermLabel;

    public static Action OnRetryClick;
    public static Action OnSwitchUserClick;

    private void Start()
    {
        _buttonSwitchAccount.AddOnClick(ButtonSwitchAccountClick);
    }

    private void ButtonSwitchAccountClick()
    {
        if (OnSwitchUserClick != null)
        {
            OnSwitchUserClick();
        }
    }

    public void Setup(BanInfo banInfo)
    {
        if (banInfo != null)
        {
            _banReasonLabel.text = banInfo.BanDescription;
            // BanDate is read as milliseconds since the Unix epoch, in UTC.
            var date = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

            _banDateLabel.text = date.AddMilliseconds(banInfo.BanDate).ToString();

            long term = banInfo.BanTerm;

            var termInWords = "Срок: ";

            // A term of -1 is shown as a permanent ban.
            if (term == -1)
            {
                termInWords += "НАВСЕГДА";
            }
            else
            {
                // BanTerm in seconds is split into days, hours, minutes and seconds, and each part
                // is shown only if non-zero; e.g. 90061 gives "1д 1ч 1м 1с", and 0 leaves just the
                // prefix.
                var minutes = term / 60 % 60;
                var hours = term / 3600 % 24;
                var days = term / 86400;
                var seconds = term % 60;

                termInWords += days == 0 ? string.Empty : days + "д ";
                termInWords += hours == 0 ? string.Empty : hours + "ч ";
                termInWords += minutes == 0 ? string.Empty : minutes + "м ";
                termInWords += seconds == 0 ? string.Empty : seconds + "с";
            }

            _banTermLabel.text = termInWords;
        }
    }
}
