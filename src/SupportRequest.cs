/*
 * Sends support and status-check requests about the player's profile to a TCP service, and
 * receives and applies the fixes ("solutions") the server returns. All outgoing requests share one
 * lazily created TcpRequest and carry an encrypted online uid. Replies arrive on coroutine
 * callbacks that update Settings.Instance.profile.ServiceData and save it. A solution check sends
 * a fresh session AES key and decrypts the reply with it. It then applies the solution, asks the
 * player to confirm it, or keeps it in solutionReceived until CheckSolution is called once the
 * garage exists.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using com.selsario.services;
using NetworkModel;
using NetworkModel.Support;
using Thrift.Protocol;
using Thrift.Transport;
using UnityEngine;

public class SupportRequest
{
    public static void OnSendRequestNoParams()
    {
        OnSendRequest(ServiceOpp.SupportRequest, 0, null);
    }

    /// <summary>
    /// Builds the request from the current profile: the compact-serialized network save plus the
    /// device, name and social ids. Without a callback, the reply goes to OnSupportRequestAnswer,
    /// which stores the returned request uid.
    /// </summary>
    public static void OnSendRequest(ServiceOpp oppType = ServiceOpp.SupportRequest, int env = 0, TcpRequest.OnResponse onResponse = null)
    {
        if (tcpRequest == null)
        {
            // Created on first use and then reused by all later requests, including those from
            // _CheckForSolution.
            tcpRequest = new TcpRequest(SessionInfo.Instance.ServiceAddr, SessionInfo.Instance.ServicePort);
        }
        byte[] sid = Protection.Instance.Encrypt(Settings.Instance.profile.Version.OnlineUid);
        MessageWrap messageWrap = new MessageWrap(sid, oppType);
        messageWrap.Profile = new UserProfile(TMemoryBuffer.SerializeCompact(Settings.Instance.CreateNetworkSave()));
        messageWrap.Profile.DeviceId = SocialHelper.instance.deviceId;
        messageWrap.Profile.Name = SocialHelper.instance.userName;
        messageWrap.Profile.SocialId = SessionInfo.Instance.SocialId();
        messageWrap.Env = env;
        // The lowest bit is always set on top of the caller's flags: env 0 is sent as 1, and env 2
        // (from ValidateChampionshipResult) is sent as 3.
        messageWrap.Env |= 1;
        CoroutineStarter.StartCoroutine(tcpRequest.DoRequest(messageWrap, true, false, (onResponse != null) ? onResponse : new TcpRequest.OnResponse(OnSupportRequestAnswer)));
    }

    public static void CheckForSolution()
    {
        CoroutineStarter.StartCoroutine(_CheckForSolution());
    }

    /// <summary>
    /// Waits until the session exists and starts a profile validation alongside. It asks the server
    /// for a solution only when a support request is pending or the profile was flagged for a
    /// check.
    /// </summary>
    private static IEnumerator _CheckForSolution()
    {
        while (SessionInfo.SafeInstance == null)
        {
            yield return null;
        }
        ServiceData sdata = Settings.Instance.profile.ServiceData;
        ValidateProfile();
        if (sdata.RequestId == null && !sdata.ProfileCheck)
        {
            yield break;
        }
        if (tcpRequest == null)
        {
            tcpRequest = new TcpRequest(SessionInfo.Instance.ServiceAddr, SessionInfo.Instance.ServicePort);
        }
        byte[] sid = Protection.Instance.Encrypt(Settings.Instance.profile.Version.OnlineUid);
        MessageWrap messageWrap = new MessageWrap(sid, ServiceOpp.SolutionCheck);
        // A fresh AES key and IV are made for each check and sent with the request. The callback
        // captures the same protection object, so the encrypted solution is decrypted with the key
        // it was made for.
        Protection.ProtectionInfo protection = Protection.Instance.GenerateSessionAes();
        messageWrap.Session = new SessionId(protection.aes_sec_key, protection.IV);
        messageWrap.RequestUid = sdata.RequestId;
        CoroutineStarter.StartCoroutine(tcpRequest.DoRequest(messageWrap, true, false, delegate (byte[] bytes)
        {
            OnSupportSolution(bytes, protection);
        }));
        yield break;
    }

    /// <summary>
    /// Each call bumps requestId and keeps its own value. After waiting for the session, the social
    /// helper and network reachability, only the newest waiter validates. Example: two calls take 1
    /// and 2; when the first wakes, requestId is 2, so it skips.
    /// </summary>
    private static IEnumerator WaitForInitComplete()
    {
        int current = ++requestId;
        while (SessionInfo.SafeInstance == null)
        {
            yield return null;
        }
        while (SocialHelper.instance == null)
        {
            yield return null;
        }
        while (Application.internetReachability == NetworkReachability.NotReachable)
        {
            yield return null;
        }
        if (current == requestId)
        {
            _ValidateProfile();
        }
        yield break;
    }

    public static void ValidateProfile()
    {
        CoroutineStarter.StartCoroutine(WaitForInitComplete());
    }

    /// <summary>
    /// Flags the profile for a server status check when it crosses a threshold: more than 2,000,000
    /// common or 20,000 premium money, more than 7 cars, or more than 2 blueprint-only cars. A
    /// profile already marked ProfileCheck is not sent again. Example: 8 cars with little money
    /// still triggers the check.
    /// </summary>
    private static void _ValidateProfile()
    {
        Profile profile = Settings.Instance.profile;
        if (profile.ServiceData.ProfileCheck)
        {
            return;
        }
        Money fund = Settings.Instance.fund;
        double common = fund.common;
        double premium = fund.premium;
        bool needsStatusCheck = false;
        if (common > 2000000.0 || premium > 20000.0)
        {
            needsStatusCheck = true;
        }
        else if (profile.Cars.Count > 7)
        {
            needsStatusCheck = true;
        }
        else if (BlueprintCars(profile.Cars) > 2)
        {
            needsStatusCheck = true;
        }
        if (needsStatusCheck)
        {
            OnSendRequest(ServiceOpp.StatusCheck, 0, OnValidateAnswer);
        }
    }

    /// <summary>
    /// A reply carrying a uid marks the profile as checked and saves it, so later _ValidateProfile
    /// calls return early. Parse failures are only logged.
    /// </summary>
    private static void OnValidateAnswer(byte[] data)
    {
        try
        {
            SupportRequestAnswer supportRequestAnswer = TMemoryBuffer.DeSerializeCompact<SupportRequestAnswer>(data);
            if (supportRequestAnswer.Uid != null)
            {
                Settings.Instance.profile.ServiceData.ProfileCheck = true;
                Settings.Instance.SaveProfile();
            }
        }
        catch (Exception exception)
        {
            Debug.LogException(exception);
        }
    }

    /// <summary>
    /// A placing with RankInPercent below 2, or any car prize, marks the profile as checked and
    /// sends a status check with env 2. Nothing happens once the prize is collected or when there
    /// is no prize.
    /// </summary>
    public static void ValidateChampionshipResult()
    {
        if (Championship.IsCollectedPrize)
        {
            return;
        }
        com.cyrevex.dragracing.protocol.championship.ChampionshipResult lastResult = Championship.Instance.LastResult;
        if (lastResult == null || lastResult.Prize == null)
        {
            return;
        }
        if (lastResult.Prize.RankInPercent < 2 || !string.IsNullOrEmpty(lastResult.Prize.Car))
        {
            Settings.Instance.profile.ServiceData.ProfileCheck = true;
            OnSendRequest(ServiceOpp.StatusCheck, 2, null);
        }
    }

    /// <summary>
    /// Counts cars whose model CarBlueprints reports as blueprint-only; a repeated model is counted
    /// each time it appears.
    /// </summary>
    private static int BlueprintCars(List<Car> cars)
    {
        int count = 0;
        for (int i = 0; i < cars.Count; i++)
        {
            if (CarBlueprints.BlueprintsOnlyCar(cars[i].Model))
            {
                count++;
            }
        }
        return count;
    }

    private static void OnSupportSolution(byte[] data, Protection.ProtectionInfo protection)
    {
        try
        {
            SupportRequestAnswer supportRequestAnswer = TMemoryBuffer.DeSerializeCompact<SupportRequestAnswer>(data);
            if (supportRequestAnswer.Solution == null)
            {
                return;
            }
            // The solution arrives encrypted inside the answer and is decrypted with this check's
            // session key.
            byte[] buffer = Protection.Decrypt(protection, supportRequestAnswer.Solution);
            Solution solution = TMemoryBuffer.DeSerializeCompact<Solution>(buffer);
            ServiceData serviceData = Settings.Instance.profile.ServiceData;
            // A solution for a different request clears the pending request id instead of being
            // applied.
            if (solution.RequestUid != serviceData.RequestId)
            {
                serviceData.RequestId = null;
            }
            else
            {
                // Any earlier parked solution is dropped. The new one is handled now if the garage
                // is initialized, otherwise it is kept for CheckSolution.
                solutionReceived = null;
                if (GarageInitializer.Instance != null)
                {
                    // Forced solutions apply without asking; others wait for the player on
                    // ConfirmSolutionScreen.
                    if (solution.Forced)
                    {
                        ApplySolution(solution);
                    }
                    else
                    {
                        ConfirmSolutionScreen.solution = solution;
                        ScreenController.instance.PushPopup<ConfirmSolutionScreen>();
                    }
                }
                else
                {
                    solutionReceived = solution;
                }
            }
        }
        catch (Exception exception)
        {
            Debug.LogException(exception);
        }
    }

    /// <summary>
    /// Consumes the solution parked by OnSupportSolution, at most once. It returns true only when a
    /// confirmation popup was pushed. A forced solution is applied and returns false, as does the
    /// case where nothing was parked.
    /// </summary>
    public static bool CheckSolution()
    {
        if (solutionReceived == null)
        {
            return false;
        }
        Solution solution = solutionReceived;
        solutionReceived = null;
        if (solution.Forced)
        {
            ApplySolution(solution);
        }
        else
        {
            ConfirmSolutionScreen.solution = solution;
            ScreenController.instance.PushPopup<ConfirmSolutionScreen>();
            return true;
        }
        return false;
    }

    /// <summary>
    /// Stores the uid returned by the server as the pending request id, together with the current
    /// unbiased time. It then refreshes the support button and saves.
    /// </summary>
    private static void OnSupportRequestAnswer(byte[] data)
    {
        try
        {
            SupportRequestAnswer supportRequestAnswer = TMemoryBuffer.DeSerializeCompact<SupportRequestAnswer>(data);
            if (supportRequestAnswer.Uid != null)
            {
                ServiceData serviceData = Settings.Instance.profile.ServiceData;
                serviceData.RequestId = supportRequestAnswer.Uid;
                serviceData.RequestTime = UnbiasedTime.Instance.Now().Ticks;
                SupportRequestButton.OnServiceData(serviceData);
                Settings.Instance.SaveProfile();
            }
        }
        catch (Exception exception)
        {
            Debug.LogException(exception);
        }
    }

    /// <summary>
    /// A full profile in the solution takes precedence and replaces money and profile wholesale.
    /// Otherwise each action is applied as a set of optional changes, and the profile is saved once
    /// at the end. The pending request id is cleared in both cases.
    /// </summary>
    public static void ApplySolution(Solution solution)
    {
        Settings.Instance.profile.ServiceData.RequestId = null;
        if (solution.Profile != null)
        {
            GoogleSave profile = solution.Profile;
            // Saving is off while the balances and profile are replaced, then turned back on
            // before the garage reloads.
            Settings.Instance.DisableSaving();
            ShopDescription.ClearObsoleteCurrencies();
            Money.ResetBalance((int)profile.PremiumMoney_bought, (int)profile.PremiumMoney, (int)profile.CommonMoney_bought, (int)profile.CommonMoney);
            Settings.Instance.SetProfile(profile.Profile, false);
            Settings.EnableSaving();
            ActionButton.LoadGarage();
        }
        else if (solution.Actions != null)
        {
            foreach (SolutionAction act in solution.Actions)
            {
                // Each helper checks its own field, so one action can add a car, delete a car,
                // grant an upgrade, change money and set the lock flag, in that order.
                AddCar(act);
                DelCar(act);
                AddUpgrade(act);
                UpdMoney(act);
                UpdExt(act);
            }
            Settings.Instance.SaveProfile();
        }
    }

    /// <summary>
    /// Adds the car only when it is not owned yet, using the first visual preset whose RaceOnly
    /// matches the action's Race flag. Race cars also get all blueprint parts filled.
    /// </summary>
    private static void AddCar(SolutionAction act)
    {
        if (act.AddCar == null)
        {
            return;
        }
        string model = act.AddCar.Model;
        if (!Settings.Instance.HasCar(model))
        {
            int presetId = 0;
            CarVisualSettings carVisualSettings = CarVisualSettings.LoadSettingsByCarName(model, true);
            bool isRaceMod = act.AddCar.Race;
            presetId = carVisualSettings.Presets.Find(delegate (CarVisualPreset p)
            {
                return p.RaceOnly == isRaceMod;
            }).Id;
            Settings.Instance.AddCar(model, presetId, UpgradeData2.UpgradeGrade.Nothing, false);
            if (isRaceMod)
            {
                CarBlueprints.FillAllBlueprintParts(model);
            }
        }
    }

    private static void DelCar(SolutionAction act)
    {
        if (act.DelCar == null)
        {
            return;
        }
        if (!Settings.Instance.HasCar(act.DelCar))
        {
            return;
        }
        // Removes every owned car with that model, not just one.
        Settings.Instance.profile.Cars.RemoveAll((Car a) =>
        {
            return a.Model == act.DelCar;
        });
    }

    private static void AddUpgrade(SolutionAction act)
    {
        if (act.Upgrade == null)
        {
            return;
        }
        UpgradeFix upgrade = act.Upgrade;
        // The wire integers are cast straight onto the car class, upgrade category and grade
        // enums.
        Settings.Instance.AddUpgradeCard((InfoCarData.CarClass)upgrade.Cls, (UpgradeData2.UpgradeCategory)upgrade.Category, (UpgradeData2.UpgradeGrade)upgrade.Grade);
    }

    private static void UpdMoney(SolutionAction act)
    {
        _UpdMoney(act.PremiumDelta, true);
        _UpdMoney(act.CommonDelta, false);
    }

    /// <summary>
    /// The sign picks the operation and the magnitude gives the amount; common money goes in the
    /// first Money argument and premium in the second. Example: a common delta of -500 builds
    /// Money(500, 0) and spends it as SupportSolution. A delta of zero does nothing.
    /// </summary>
    private static void _UpdMoney(int amount, bool prem)
    {
        if (amount == 0)
        {
            return;
        }
        Money money = (!prem) ? new Money((double)Mathf.Abs(amount), 0.0) : new Money(0.0, (double)Mathf.Abs(amount));
        if (amount > 0)
        {
            money.AddIt();
        }
        else if (amount < 0)
        {
            money.SpendIt(Money.SpendType.SupportSolution, null, 1);
        }
    }

    private static void UpdExt(SolutionAction act)
    {
        // ILocked is copied only when the message marks it as set, so an absent field does not
        // overwrite the account with a default.
        if (act.__isset.iLocked)
        {
            Settings.Instance.profile.Account.ILocked = act.ILocked;
        }
    }

    /// <summary>
    /// Shared connection, created lazily by OnSendRequest or _CheckForSolution.
    /// </summary>
    private static TcpRequest tcpRequest;

    /// <summary>
    /// Solution that arrived while no garage existed, waiting for CheckSolution.
    /// </summary>
    private static Solution solutionReceived;

    /// <summary>
    /// Counter that lets only the latest WaitForInitComplete run validation.
    /// </summary>
    private static int requestId;
}
