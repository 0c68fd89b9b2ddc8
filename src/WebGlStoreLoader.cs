/*
 * Implements the WebGL store loader by running server calls as coroutines: fetching purchase URLs,
 * refreshing market item details, and endlessly polling for paid purchases not yet delivered. The
 * poll loop sleeps in a WebGlStoreSleep whose length comes from CurrentCircleUpdateDelay. SetDelay
 * can cut that sleep short. Switching to ImmediateDelay starts a timer coroutine that falls back
 * to LongDelay after a configured length. The last constructed loader becomes the static Instance.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using com.cyrevex.dragracing.protocol.store;
using Soomla.Store;
using UnityEngine;

public class WebGlStoreLoader : IStoreWebGlLoader
{
	public WebGlStoreLoader(SoomlaStoreWebGlLoaderCircleUpdateDelay updateDelay = SoomlaStoreWebGlLoaderCircleUpdateDelay.LongDelay)
	{
		WebGlStoreLoader.Instance = this;
		CurrentCircleUpdateDelay = updateDelay;
	}

	public static IStoreWebGlLoader Instance { get; private set; }

	private string _serverAddr
	{
		get
		{
			return WebGlServerSettings.Instance.ServerAddr;
		}
	}

	public void GetStoreUrl(string productId, string payload, Action<SoomlaStoreWebGlLoaderResultBase<string>> onResult)
	{
		CoroutineStarter.StartCoroutine(GetStoreUrlAsync(productId, payload, onResult));
	}

	public SoomlaStoreWebGlLoaderCircleUpdateDelay CurrentCircleUpdateDelay { get; private set; }
    private DateTime _dateTimeToReturnCircleLongDelay;

    private Coroutine _returnToLongDelayAfterTimeOutRoutine;

    private WebGlStoreSleep _webGlStoreSleep;

    /// <summary>
    /// A request for the current delay is ignored. Switching to ImmediateDelay sets a deadline
    /// ForceUpdateLengthSeconds from now (60 gives one minute) and restarts the fallback timer. Any
    /// change ends the current sleep, so the poll loop runs again at once with the new delay.
    /// </summary>
    public void SetDelay(SoomlaStoreWebGlLoaderCircleUpdateDelay updateDelay)
    {
        if (CurrentCircleUpdateDelay == updateDelay)
        {
            return;
        }

        CurrentCircleUpdateDelay = updateDelay;
        if (updateDelay == SoomlaStoreWebGlLoaderCircleUpdateDelay.ImmediateDelay)
        {
            this._dateTimeToReturnCircleLongDelay = DateTime.Now + TimeSpan.FromSeconds((double)WebGlServerSettings.Instance.ForceUpdateLengthSeconds);
            if (this._returnToLongDelayAfterTimeOutRoutine != null)
            {
                CoroutineStarter.StopCoroutine(this._returnToLongDelayAfterTimeOutRoutine);
            }
            this._returnToLongDelayAfterTimeOutRoutine = CoroutineStarter.StartCoroutine(this.ReturnToLongDelayAfterTimOut());
        }
        if (this._webGlStoreSleep != null)
        {
            this._webGlStoreSleep.Stop();
        }
    }



    public void StartCycleLoadingNotGrabbedItems(Action<SoomlaStoreWebGlLoaderResultBase<WebGlPurchasedItemInfo>> onResult)
	{
		CoroutineStarter.StartCoroutine(this.CycleLoadingNotGrabbedItemsAsync(onResult));
	}

	/// <summary>
	/// The loop has no exit. It waits in half-second steps for a connection UUID, asks for waited
	/// purchases, and reports each item whose own status is SUCCESS through onResult, then sleeps.
	/// Null or failed responses report nothing.
	/// </summary>
	private IEnumerator CycleLoadingNotGrabbedItemsAsync(Action<SoomlaStoreWebGlLoaderResultBase<WebGlPurchasedItemInfo>> onResult)
	{
		while (true)
		{

			while (string.IsNullOrEmpty(JcConnectionHelper.JcUUID))
			{
				yield return new WaitForSeconds(0.5f);
			}
			yield return WebGLStoreRequest.GetWebGlWaitedPurchasesRequest(_serverAddr, JcConnectionHelper.JcUUID, delegate(WebGlStoreGetWaitedPurchasesResponse response)
			{
				if (response == null)
				{
					return;
				}
				if (response.Status == WebGlStoreStatus.SUCCESS)
				{
					foreach (WebGlStoreItemInfoWithStatus webGlStoreItemInfoWithStatus in response.ItemsStoreInfoList)
					{
						if (webGlStoreItemInfoWithStatus.Status != WebGlStoreStatus.SUCCESS)
						{
							continue;
						}
						WebGlPurchasedItemInfo arg = default(WebGlPurchasedItemInfo);
						arg.productId = webGlStoreItemInfoWithStatus.ItemStoreInfo.ItemStoreId;
						arg.payload = webGlStoreItemInfoWithStatus.Payload;
						onResult(new SoomlaStoreWebGlLoaderResultBase<WebGlPurchasedItemInfo>
						{
							Data = arg,
							ErrorMessage = null
						});
					}
				}
			});
			this._webGlStoreSleep = new WebGlStoreSleep(WebGlServerSettings.Instance.GetDelaySecondsByDelayType(this.CurrentCircleUpdateDelay));
			yield return this._webGlStoreSleep;
		}
	}
    private const string UnknownErrorMsg = "unknown error";
    private IEnumerator GetStoreUrlAsync(string productId, string payload, Action<SoomlaStoreWebGlLoaderResultBase<string>> onResult)
	{
		// onResult receives either the purchase URL or an error message. The message is the status
		// name when the server fails, or a fixed text when no response came back.
		yield return WebGLStoreRequest.GetWebGlPurchaseUrlRequest(_serverAddr, JcConnectionHelper.JcUUID, productId, payload, delegate(WebGlStoreGetPurchaseUrlResponse response)
		{
			if (response == null)
			{
				onResult(new SoomlaStoreWebGlLoaderResultBase<string>
				{
					Data = null,
					ErrorMessage = UnknownErrorMsg
				});
				return;
			}
			if (response.Status != WebGlStoreStatus.SUCCESS)
			{
				onResult(new SoomlaStoreWebGlLoaderResultBase<string>
				{
					Data = null,
					ErrorMessage = response.Status.ToString()
				});
				return;
			}
			onResult(new SoomlaStoreWebGlLoaderResultBase<string>
			{
				Data = response.PurchaseUrl,
				ErrorMessage = null
			});
		});
		yield break;
	}

	/// <summary>
	/// Checks the clock each frame until the deadline, then restores LongDelay. That also ends the
	/// current poll sleep, so one poll runs right away.
	/// </summary>
	private IEnumerator ReturnToLongDelayAfterTimOut()
	{
		while (DateTime.Now < this._dateTimeToReturnCircleLongDelay)
		{
			yield return null;
		}
		this.SetDelay(SoomlaStoreWebGlLoaderCircleUpdateDelay.LongDelay);
		this._returnToLongDelayAfterTimeOutRoutine = null;
		yield break;
	}

    public void RefreshMarketItemsDeatils(Action<IEnumerable<MarketItem>> onResult)
    {
        CoroutineStarter.StartCoroutine(this.RefreshMarketItemsDeatilsAsync(onResult));
    }

    private IEnumerator RefreshMarketItemsDeatilsAsync(Action<IEnumerable<MarketItem>> onResult)
	{
		yield return WebGLStoreRequest.GetWebGlMarketItemListRequest(this._serverAddr, delegate(WebGlStoreMarketGetItemListResponse result)
		{
			if (result == null || result.Status != WebGlStoreStatus.SUCCESS)
			{
				// A failure is reported to onResult as null rather than as an empty list.
				ActionExtensions.SafetyInvoke<IEnumerable<MarketItem>>(onResult, null);
				return;
			}
			List<MarketItem> list = new List<MarketItem>();
			using (List<WebGlStoreMarketItem>.Enumerator enumerator = result.MarketItemList.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					WebGlStoreMarketItem webItem = enumerator.Current;
					MarketItem marketItem = new MarketItem(webItem.ProductId, webItem.Price)
					{
						MarketCurrencyCode = webItem.MarketCurrencyCode,
						MarketDescription = Regex.Unescape(webItem.MarketDescription),
						MarketPriceAndCurrency = Regex.Unescape(webItem.MarketPriceAndCurrency),
						MarketPriceMicros = webItem.MarketPriceMicros,
						MarketTitle = Regex.Unescape(webItem.MarketTitle)
					};
					list.Add(marketItem);
				}
			}
			ActionExtensions.SafetyInvoke<IEnumerable<MarketItem>>(onResult, list);
		});
		yield break;
	}
	public void OpenUrl(string url)
	{
		// Opens the URL in a new tab only after the player confirms on ConfirmPayScreen; declining
		// opens nothing.
		ConfirmPayScreen paydConfirmPopup = ScreenController.instance.PushPopup<ConfirmPayScreen>();
		paydConfirmPopup.OnResult = delegate(bool result)
		{
			if (!result)
			{
				return;
			}
            Urlnative.OpenUrlNative.OpenUrlNativeInNewTab(url);
            paydConfirmPopup.OnResult = null;
		};
	}
}
