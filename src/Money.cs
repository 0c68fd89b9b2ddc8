/*
 * Represents a price or balance in two currencies, common and premium, and moves it in and out of
 * the player's Soomla virtual currencies. Each total is held in an ObscuredDouble alongside a
 * separate in-game share. Equality, hashing and comparisons look only at the totals. Spending
 * first runs CanIbuyIt against Settings.Instance.fund. It then takes the premium and common
 * amounts from the bought and in-game currency items, refreshes the fund, saves the profile, and
 * reports achievements and analytics events. OnPremiumPurchase and OnCommonPurchase, together with
 * BeforePurchase, mark the next successful spend after a purchase so its extra events fire once.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

using UnityEngine;

using CodeStage.AntiCheat.ObscuredTypes;


[Serializable]
public class Money
{
	#region static

	public static NumberFormatInfo commonFormat;

	public static NumberFormatInfo premiumFormat;

	/// <summary>
	/// Both formats start as separate en-US copies with the currency symbol removed, so format C0
	/// yields grouped whole numbers, e.g. 1234567.6 becomes "1,234,568".
	/// </summary>
	static Money()
	{
		commonFormat  = new CultureInfo("en-US", false).NumberFormat;
		premiumFormat = new CultureInfo("en-US", false).NumberFormat;
		
		commonFormat.CurrencyDecimalSeparator  = ".";
		commonFormat.CurrencyGroupSeparator    = ",";
		commonFormat.CurrencySymbol            = string.Empty;
		premiumFormat.CurrencyDecimalSeparator = ".";
		premiumFormat.CurrencyGroupSeparator   = ",";
		premiumFormat.CurrencySymbol           = string.Empty;
	}

	/// <summary>
	/// NaN prints as "0" rather than going through formatting; with sign the text is prefixed, e.g.
	/// 1500 gives "$ 1,500".
	/// </summary>
	public static string ToStringCommon(double val, bool sign = true)
	{
		string strSign = sign ? "$ " : string.Empty;
		string strFund = double.IsNaN(val) ? "0" : val.ToString("C0", commonFormat);
		return strSign + strFund;
	}

	/// <summary>
	/// No prefix and no NaN check here; 2500.4 becomes "2,500".
	/// </summary>
	public static string ToStringPremium(double val)
	{
		return val.ToString("C0", premiumFormat);
	}

	#endregion

	#region
	
	public double                   tmp_common;
	public double                   tmp_premium;
	/// <summary>
	/// The totals include their in-game share; only the totals carry SerializeField, and the
	/// in-game shares are not marked for Unity serialization.
	/// </summary>
	[SerializeField]
	private ObscuredDouble          _common = 0;
	private ObscuredDouble          _common_ingame = 0;
	[SerializeField]
	private ObscuredDouble          _premium = 0;
	private ObscuredDouble          _premium_ingame = 0;

	public double common
	{
		get { return _common; }
		set { _common = value; }
	}

	/// <summary>
	/// Read-only; it is set only by the constructors and the + and * operators.
	/// </summary>
	public double common_ingame_part
	{
		get { return _common_ingame; }
	}

	public double premium
	{
		get { return _premium; }
		set { _premium = value; }
	}

	public double premium_ingame_part
	{
		get { return _premium_ingame; }
	}

	/// <summary>
	/// True only when both totals are exactly zero; negative or NaN totals count as something.
	/// </summary>
	public bool nothing
	{
		get
		{
			return common.Equals(0d) && premium.Equals(0d);
		}
	}

	#endregion
	
	#region ctor

	public Money()
	{
		
	}

	/// <summary>
	/// Treats the whole amount as in-game, so each in-game share equals its total.
	/// </summary>
	public Money(double commonValue, double premiumValue)
	{
		common  = commonValue;
		premium = premiumValue;
		_common_ingame = commonValue;
		_premium_ingame = premiumValue;
	}

	/// <summary>
	/// Totals are the sum of both parts, e.g. (100, 5, 20, 1) gives common 120 and premium 6, with
	/// in-game shares 20 and 1.
	/// </summary>
	public Money(double commonValue, double premiumValue, double commonValue_ingame, double premiumValue_ingame)
	{
		common = commonValue + commonValue_ingame;
		premium = premiumValue + premiumValue_ingame;
		_premium_ingame = premiumValue_ingame;
		_common_ingame = commonValue_ingame;
	}

	public Money(Money value)
	{
		common        = value.common;
		premium       = value.premium;
		_premium_ingame = value._premium_ingame;
		_common_ingame = value._common_ingame;
	}

	#endregion

	#region property

	/// <summary>
	/// Callers set this before a store purchase; the next OnPremiumPurchase or OnCommonPurchase
	/// copies it into the matching JustPurchased flag and clears it, and every EmitFlurryEvents
	/// call clears it too.
	/// </summary>
	public static bool BeforePurchase { get; set; }

	public static bool PremiumJustPurchased { get; private set; }

	public static bool CommonJustPurchased { get; private set; }

	#endregion

	#region object

	/// <summary>
	/// Delegates to the == operator, which compares totals only, so amounts that differ only in
	/// their in-game shares are equal.
	/// </summary>
	public override bool Equals(object obj)
	{
		return this == (obj as Money);
	}

	/// <summary>
	/// XOR of the two total hashes, consistent with == ignoring the in-game shares.
	/// </summary>
	public override int GetHashCode()
	{
		return premium.GetHashCode() ^ common.GetHashCode();
	}

	#endregion

	#region methods

    /// <summary>
    /// Pushes one spend event per currency with a positive total, marking Real when part of that
    /// spend came from the bought balance; when a JustPurchased flag is set, the follow-up events
    /// fire once and the flag is cleared.
    /// </summary>
    private void EmitFlurryEvents(SpendType spendType, int spendRealPrem, int spendRealComm)
    {
		if (common > 0)
		{
			GameEvents.Push(GameEvents.Event.SpendCash,
				new[]
					{
						"PurchaseType", spendType.ToString(),
						"Real", (spendRealComm <= 0) ? "False" : "True"
					});

			if (CommonJustPurchased)
			{
				CommonJustPurchased = false;
				GameEvents.Push(GameEvents.Event.SpendCashAfterPurchace,
					new[]
						{
							"PurchaseType", spendType.ToString()
						});
				GameEvents.Push(GameEvents.Event.SpendCashAfterPurchaceFT, true,
					new[]
						{
							"PurchaseType", spendType.ToString()
						});
			}
		}

		if (premium > 0)
		{
			GameEvents.Push(GameEvents.Event.SpendGold,
				new[]
                    {
                        "PurchaseType", spendType.ToString(),
                        "Real", (spendRealPrem <= 0)? "False":"True"
                    });

			if (PremiumJustPurchased)
			{
				PremiumJustPurchased = false;
				GameEvents.Push(GameEvents.Event.SpendGoldAfterPurchace,
					new[]
						{
							"PurchaseType", spendType.ToString()
						});
				GameEvents.Push(GameEvents.Event.SpendGoldAfterPurchaceFT, true,
					new[]
						{
							"PurchaseType", spendType.ToString()
						});
			}
		}

		BeforePurchase = false;
    }

    public bool CanIbuyIt()
    {
        return CanIbuyIt(this);
    }

	/// <summary>
	/// Adds amount to the entry for spendType in container, creating the entry if absent; a zero
	/// amount leaves the list untouched.
	/// </summary>
	private static void UpdateSpendStats(SpendType spendType, int amount, List<com.selsario.analytics.SpendInfo> container)
	{
		if (amount == 0)
			return;

		var si = container.Find(x => x.SpendType == (int)spendType);
		if (si != null)
		{
			si.Amount += amount;
		} else
		{
			container.Add(new com.selsario.analytics.SpendInfo((int)spendType, amount));
		}
	}

	/// <summary>
	/// Passes firstMsid through as the event count, with no suffix.
	/// </summary>
	public bool SpendIt(SpendType spendType, int firstMsid)
	{
		return SpendIt(spendType, null, firstMsid);
	}

	/// <summary>
	/// Records spend stats; on a successful spend it notifies achievements and both analytics
	/// paths, with event amounts truncated to int, e.g. 12.9 becomes 12. Returns false with no
	/// events when the fund is too small.
	/// </summary>
	public bool SpendIt(SpendType spendType, string eventSufix=null, int count=1)
	{
		int spendRealPrem;
		int spendRealComm;
		UpdateSpendStats(spendType, (int)premium, Settings.Instance.profile.Analytics.ExtProfile.Spend_premium);
		UpdateSpendStats(spendType, (int)common, Settings.Instance.profile.Analytics.ExtProfile.Spend_common);

		if (SpendIt(this, out spendRealPrem, out spendRealComm))
		{
			AllAchievements.OnSpendMoney(this, spendType);
			EmitFlurryEvents(spendType, spendRealPrem, spendRealComm);
			EmitGSEvents(spendType, eventSufix, (int)common, (int)premium, count);
		    return true;
		}
        return false;
	}

	/// <summary>
	/// Labels the event soft_money whenever common is positive, otherwise hard_money even if
	/// premium is also zero; the id is the spend type name plus "_" and the suffix when one is
	/// given, e.g. Car and "x" give "Car_x".
	/// </summary>
	private void EmitGSEvents(SpendType spendType, string eventSufix, int common, int premium, int ammount)
	{
		var dict = new Dictionary<string, string>();

		if (common > 0)
		{
			dict["type"] = "soft_money";
			dict["priceSoft"] = common.ToString();
		} else
		{
			dict["type"] = "hard_money";
			dict["priceHard"] = premium.ToString();
		}

		dict["ammount"] = ammount.ToString();

		var eventId = spendType.ToString();
		if (!string.IsNullOrEmpty(eventSufix))
			eventId += "_" + eventSufix;

		NorviDexGameEvents.LogEventRich(eventId, dict);
	}

	public bool AddIt()
	{
		return AddIt(this);
	}

	/// <summary>
	/// Shows only currencies with a positive total, joined by del when both are; zero or negative
	/// amounts give an empty string.
	/// </summary>
	public string ToString(string del = " ", bool sign = true)
	{
		if (common > 0 && premium > 0)
		{
			return string.Format("{0}{1}{2}", ToStringCommon(sign), del, ToStringPremium(sign));
		}
		if (common > 0)
		{
			return ToStringCommon(sign);
		}
		if (premium > 0)
		{
			return ToStringPremium(sign);
		}
		return string.Empty;
	}

	public string ToStringCommon(bool sign = true)
	{
		return ToStringCommon(common, sign);
	}

	public string ToStringPremium(bool sign = true)
	{
		return ToStringPremium(premium);
	}
	#endregion

	#region static stuff
	
	/// <summary>
	/// Component-wise check against the current fund: both currencies must cover the price.
	/// </summary>
	public static bool CanIbuyIt(Money price)
	{
		var fund = Settings.Instance.fund;
		return fund.common >= price.common && fund.premium >= price.premium;
	}

	[Serializable]
	public enum Type
	{
		Common,
		Premium
	}

	public enum SpendType
	{
		Fuel,
		Car,
		Booster,
		InstallParts,
		UpgradePack,
		SkipTournamentTimer,
		Tournament,
		TournamentRestart,
		FalseStartRelaunch,
		DesignExterior,
		RestoreUndeground,
		RestartUndeground,
		UndegroundPrize,
		RestartDailyRace,
		SpeedUpUpgrade,
		Blueprint,
		RestartOnlineLadder,
		BlackMarketPack1,
		AttempOnlineLadder,
		RefreshOnlineLadder,
		ChampionshipBooster,
		ChampionshipDayCar,
		BlackMarketPack10,
		OfferUpgradeCarLikeBestCar,
		SupportSolution,
		TournamentTTVTicketOne,
		TournamentTTVTicketPack,
		BoxParts,

		Unknown = 255
	}

	/// <summary>
	/// Premium is deducted before common; the out values report how much of each came from the
	/// bought balance and are both zero when the fund falls short. The fund is refreshed and the
	/// profile saved only after both deductions.
	/// </summary>
	private static bool SpendIt(Money price, out int spendRealPrem, out int spendRealComm)
	{
		if (!CanIbuyIt(price))
		{
			spendRealComm = 0;
			spendRealPrem = 0;
			return false;
		}

		spendRealPrem = spendIt((int)price.premium, "currency_premium10_bought", "currency_premium10");
		spendRealComm = spendIt((int)price.common, "currency_common_bought", "currency_common");

		Settings.Instance.UpdateAndGetFund();
		Settings.Instance.SaveProfile();
		return true;
	}

	/// <summary>
	/// Returns how much of toSpend the bought balance covers, e.g. balance 3 and toSpend 10 give 3,
	/// and the shortfall (here 7) is taken from the in-game currency; non-positive amounts do
	/// nothing and return 0.
	/// </summary>
	private static int spendIt(int toSpend, string bought_key, string ingame_key)
	{
		if (toSpend <= 0)
			return 0;

		var m_bought = (Soomla.Store.VirtualCurrency)Soomla.Store.StoreInfo.GetItemByItemId(bought_key);
		int real_bought = m_bought.GetBalance();
		int spentFromBought = Mathf.Min(real_bought, toSpend);
		if (spentFromBought > 0)
		{
			m_bought.Take(toSpend, false);
		}

		if (spentFromBought < toSpend)
		{
			var m_ingame = (Soomla.Store.VirtualCurrency)Soomla.Store.StoreInfo.GetItemByItemId(ingame_key);
			m_ingame.Take(toSpend - spentFromBought, false);
		}
		return spentFromBought;
	}

	/// <summary>
	/// Credits only the in-game currency items, truncating to int, and adds the same amounts to the
	/// Received totals; it returns true on every path.
	/// </summary>
	public static bool AddIt(Money price)
	{
		var m_premium = (Soomla.Store.VirtualCurrency)Soomla.Store.StoreInfo.GetItemByItemId("currency_premium10");
		var m_common = (Soomla.Store.VirtualCurrency)Soomla.Store.StoreInfo.GetItemByItemId("currency_common");

		m_premium.Give((int)price.premium, false);
		m_common.Give((int)price.common, false);

		Settings.Instance.profile.Analytics.ExtProfile.Total_premium.Received += (int)price.premium;
		Settings.Instance.profile.Analytics.ExtProfile.Total_common.Received += (int)price.common;

		Settings.Instance.UpdateAndGetFund();
		Settings.Instance.SaveProfile();

		return true;
	}

	/// <summary>
	/// Overwrites all four balances with the given values instead of adjusting them, then refreshes
	/// the fund and saves the profile.
	/// </summary>
	public static bool ResetBalance(int premium_bought, int premium_ingame, int common_bought, int common_ingame)
	{
		var m_premium_bought = (Soomla.Store.VirtualCurrency)Soomla.Store.StoreInfo.GetItemByItemId("currency_premium10_bought");
		var m_common_bought = (Soomla.Store.VirtualCurrency)Soomla.Store.StoreInfo.GetItemByItemId("currency_common_bought");
		
		var m_premium_ingame = (Soomla.Store.VirtualCurrency)Soomla.Store.StoreInfo.GetItemByItemId("currency_premium10");
		var m_common_ingame = (Soomla.Store.VirtualCurrency)Soomla.Store.StoreInfo.GetItemByItemId("currency_common");
		
		m_premium_bought.ResetBalance(premium_bought, false);
		m_common_bought.ResetBalance(common_bought, false);
		m_premium_ingame.ResetBalance(premium_ingame, false);
		m_common_ingame.ResetBalance(common_ingame, false);
		
		Settings.Instance.UpdateAndGetFund();
		Settings.Instance.SaveProfile();
		
		return true;
	}

	/// <summary>
	/// Counts bought premium and turns PremiumJustPurchased on only if BeforePurchase was set, then
	/// clears BeforePurchase.
	/// </summary>
	public static void OnPremiumPurchase(int amount)
	{
		Settings.Instance.profile.Analytics.ExtProfile.Total_premium.Bought += amount;
		PremiumJustPurchased = BeforePurchase;
		BeforePurchase = false;
	}

    public static void OnCommonPurchase(int amount)
    {
        Settings.Instance.profile.Analytics.ExtProfile.Total_common.Bought += amount;
		CommonJustPurchased = BeforePurchase;
        BeforePurchase = false;
    }

	#endregion

	#region operators
	
	/// <summary>
	/// The reference check covers two nulls, a single null is unequal, and otherwise only the
	/// totals are compared.
	/// </summary>
	public static bool operator ==(Money o1, Money o2)
	{
        if (System.Object.ReferenceEquals(o1, o2))
        {
            return true;
        }
	    if ((object) o1 == null || (object) o2 == null)
	    {
	        return false;
	    }
	    return o1.common.Equals(o2.common) && o1.premium.Equals(o2.premium);
	}

	public static bool operator !=(Money o1, Money o2)
	{
		return !(o1 == o2);
	}

	/// <summary>
	/// Totals and in-game shares are summed separately; the two-argument constructor first sets
	/// each share to its total, and the next lines overwrite it.
	/// </summary>
	public static Money operator +(Money m1, Money m2)
	{
		Money m         = new Money(m1.common + m2.common, m1.premium + m2.premium);
		m._common_ingame  = (m1.common_ingame_part + m2.common_ingame_part);
		m._premium_ingame = (m1.premium_ingame_part + m2.premium_ingame_part);
		return m;
	}

	/// <summary>
	/// Component-wise, so the order is partial: (10, 0) and (0, 10) are neither &gt;= nor &lt;=
	/// each other.
	/// </summary>
	public static bool operator >=(Money m1, Money m2)
	{
		return m1.common >= m2.common && m1.premium >= m2.premium;
	}

	public static bool operator <=(Money m1, Money m2)
	{
		return m1.common <= m2.common && m1.premium <= m2.premium;
	}

	/// <summary>
	/// Scales totals and in-game shares alike, e.g. (100, 4) * 1.5 gives (150, 6).
	/// </summary>
	public static Money operator *(Money m1, double mul)
	{
		Money m         = new Money(m1.common * mul, m1.premium * mul);
		m._common_ingame  = (m1.common_ingame_part * mul);
		m._premium_ingame = (m1.premium_ingame_part * mul);
		return m;
	}


	public static Money operator *(Money m1, float mul)
	{
		return m1 * (double)mul;
	}

	#endregion
}
