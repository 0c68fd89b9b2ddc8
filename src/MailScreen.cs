/*
 * Pages through the player's mail one message at a time. Message ids are fetched from the mail
 * service in batches of _mailLoadStep and appended to _mailIds as navigation reaches past them.
 * The shown message is then fetched in full, displayed, and marked read after a short delay.
 * Navigation buttons are disabled while loading, a spinner appears only if loading outlasts a
 * delay, and any failed request hands control to the reconnect flow.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using com.selsario.services;
using UnityEngine;
using System.Linq;
using Debug = UnityEngine.Debug;
using Math = System.Math;
using Random = UnityEngine.Random;

public class MailScreen : IScreen
{
    private const int StartEmailIndex = 0;

    [SerializeField, Header("Mail")]
    private UILabel _bodyLabel;
    [SerializeField]
    private UILabel _headerLabel;
    [SerializeField]
    private UILabel _dateLabel;
    [SerializeField]
    private GameObject _noMailsMessageContaier;

    [SerializeField, Header("Navigation")]
    private UIButton _nextButton;
    [SerializeField]
    private UIButton _prevButton;
    [SerializeField]
    private GameObject _loadingCircleContainer;
    [SerializeField]
    private UILabel _pageLabel;

    /// <summary>
    /// _offset is the next id position to request, capped at the server's total count.
    /// </summary>
    private int _offset;
    private int _totalEmailsCount;
    private int _currentEmailIndex;
    private IEnumerable<string> _mailIds;
    private Coroutine _showLoadingCircleAfterDelayRoutine;
    private Coroutine _markAsReadRoutine;

    [SerializeField]
    private int _mailLoadStep = 100;
    [SerializeField]
    private float _mailMarkedAsReadeAfterSeconds = 0.3f;
    [SerializeField]
    private float _delayBeforeShowLoadingCircleSeconds = 0.35f;

    [Header("Templates")]
    [SerializeField]
    private string DateTextTemplate = "{0}:{1}, {2}";
    [SerializeField]
    private string PageTextTemplate = "{0}/{1}";

    private void Awake()
    {
        ObjectExtensions.AddOnClick(_nextButton, new EventDelegate(OnNextButtonClick));
        ObjectExtensions.AddOnClick(_prevButton, new EventDelegate(OnPrevButtonClikc));
    }

    private void OnNextButtonClick()
    {
        // Throws at the last message, for example index 4 of 5; SetLoading disables the button
        // there.
        if (_currentEmailIndex >= _totalEmailsCount - 1)
        {
            throw new ArgumentOutOfRangeException();
        }
        StartCoroutine(LoadMail(_currentEmailIndex + 1));
    }

    private void OnPrevButtonClikc()
    {
        if (_currentEmailIndex <= 0)
        {
            throw new ArgumentOutOfRangeException();
        }
        StartCoroutine(LoadMail(_currentEmailIndex - 1));
    }

    /// <summary>
    /// Every enable restarts from the first message with empty state.
    /// </summary>
    private void OnEnable()
    {
        _mailIds = new List<string>();
        _totalEmailsCount = 0;
        _currentEmailIndex = 1;
        _offset = 0;
        SetEmptyMail();
        SetPageNumber(0, 0);
        StartCoroutine(InitAsync());
    }

    private IEnumerator InitAsync()
    {
        _noMailsMessageContaier.SetActive(false);
        yield return LoadMail(StartEmailIndex, true);
    }

    private IEnumerator LoadMail(int index, bool forceLoadIds = false)
    {
        SetLoading(true);

        int loadedIdsCount = _mailIds.Count();

        // Fetches another batch when the target index lies within the total but past the loaded
        // ids, or on the forced first load. Example: with step 100, total 250, 100 ids loaded and
        // index 100, the check 100 < 101 holds, so ids are requested from offset 100 and the
        // offset becomes 200.
        if ((_totalEmailsCount > index && loadedIdsCount < index + 1) || forceLoadIds)
        {
            GetIdsResponse idsResponse = null;
            yield return JcMailServiceHelper.GetIds(_mailLoadStep, _offset, result => idsResponse = result);

            // A missing or unsuccessful response abandons the load and reloads the connection
            // scene with a disconnect popup.
            if (idsResponse == null || idsResponse.Result != MailServiceResult.Success)
            {
                GSServerConnectionSceneManager.ShowDisconectError();
                yield break;
            }

            _offset = Mathf.Clamp(_offset + _mailLoadStep, 0, (int) idsResponse.Count);
            _totalEmailsCount = (int) idsResponse.Count;
            // Concat builds a lazy chain, so Count and ElementAt walk every appended batch on each
            // call.
            _mailIds = _mailIds.Concat(idsResponse.Ids);
        }

        // With no mail the page shows 1/1 next to the no-mail message.
        if (_totalEmailsCount == 0)
        {
            _noMailsMessageContaier.SetActive(true);
            SetEmptyMail();
            SetPageNumber(1, 1);
            SetLoading(false);
            yield break;
        }

        string id = _mailIds.ElementAt(index);
        GetMessageFullResponse response = null;
        yield return JcMailServiceHelper.GetMessageFull(id, result => response = result);

        if (response == null || response.Result != MailServiceResult.Success)
        {
            GSServerConnectionSceneManager.ShowDisconectError();
            yield break;
        }

        _currentEmailIndex = index;
        SetMailMessage(response.Message);
        SetPageNumber(_currentEmailIndex + 1, _totalEmailsCount);
        // Cancels the pending mark-as-read of the previous message, so only a message left on
        // screen for the full delay is marked.
        if (_markAsReadRoutine != null)
            StopCoroutine(_markAsReadRoutine);
        _markAsReadRoutine = StartCoroutine(MarkMailAsReadedAfterDelayAsync(id));
        SetLoading(false);
    }

    private IEnumerator MarkMailAsReadedAfterDelayAsync(string mailId)
    {
        yield return new WaitForSeconds(_mailMarkedAsReadeAfterSeconds);
        yield return JcMailServiceHelper.MarkAsRead(mailId, null);
        JcMailServiceHelper.Refresh();
    }

    private void SetLoading(bool isLoading)
    {
        // Next is enabled only below the last index and previous only above 0, and both are off
        // during loading.
        _nextButton.enabled = !isLoading && _currentEmailIndex < _totalEmailsCount - 1;
        _prevButton.enabled = !isLoading && _currentEmailIndex > 0;

        if (isLoading)
        {
            // Only one delay timer runs at a time; finishing a load cancels it and hides the
            // spinner.
            if (_showLoadingCircleAfterDelayRoutine == null)
            {
                _showLoadingCircleAfterDelayRoutine = StartCoroutine(ShowLoadingCircleAfterDelay());
            }
        }
        else
        {
            if (_showLoadingCircleAfterDelayRoutine != null)
            {
                StopCoroutine(_showLoadingCircleAfterDelayRoutine);
                _showLoadingCircleAfterDelayRoutine = null;
            }

            _loadingCircleContainer.SetActive(false);
        }
    }

    private IEnumerator ShowLoadingCircleAfterDelay()
    {
        yield return new WaitForSeconds(_delayBeforeShowLoadingCircleSeconds);
        _loadingCircleContainer.SetActive(true);
        // Clearing the handle lets the next load start a fresh timer.
        _showLoadingCircleAfterDelayRoutine = null;
    }

    private void SetMailMessage(Message message)
    {
        DateTime dateTime = DateTime.MinValue;

        try
        {
            // If the first conversion throws ArgumentOutOfRangeException, the stamp is converted
            // the other way instead.
            dateTime = DoubleExtensions.UnixTimeStampToDateTime(message.DateTimeStamp);
        }
        catch (ArgumentOutOfRangeException)
        {
            dateTime = DoubleExtensions.JavaTimeStampToDateTime(message.DateTimeStamp);
        }

        SetMail(dateTime, message.Header, message.Body);
    }

    private void SetEmptyMail()
    {
        _bodyLabel.text = string.Empty;
        _dateLabel.text = string.Empty;
        _headerLabel.text = string.Empty;
    }

    private void SetMail(DateTime dateTime, string header, string body)
    {
        _dateLabel.text = DateTimeToText(dateTime);
        _headerLabel.text = header;
        _bodyLabel.text = body;
    }

    private string DateTimeToText(DateTime dateTime)
    {
        var localDateTime = dateTime.ToLocalTime();
        // Hour and minute are unpadded integers, so 9:05 local time renders as "9:5, " followed by
        // the short date with the default template.
        return string.Format(DateTextTemplate, localDateTime.Hour, localDateTime.Minute,
            localDateTime.Date.ToShortDateString());
    }

    private void SetPageNumber(int number, int total)
    {
        // Zero or below clears the label; for example, 3 and 12 give "3/12".
        if (number > 0)
        {
            _pageLabel.text = string.Format(PageTextTemplate, number, total);
        }
        else
        {
            _pageLabel.text = string.Empty;
        }
    }

    private void OnDisable()
    {
        // Drops the spinner handle so a later enable does not see a stale timer and skip starting
        // one.
        _showLoadingCircleAfterDelayRoutine = null;
    }
}
