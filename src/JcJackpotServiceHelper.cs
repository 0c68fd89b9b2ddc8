/*
 * Fetches the jackpot from the championship service once, using a Thrift compact-protocol client
 * over HTTP on a thread-pool thread. The coroutine checks a flag each frame until the worker
 * finishes, then stores the response and calls back on the coroutine's thread. IsLoading stays
 * true until a fetch succeeds. Jackpot reads bigPrize directly, so it throws before then.
 */
using System;
using System.Collections;
using System.Threading;
using com.cyrevex.dragracing.protocol.championship;
using Thrift.Transport;
using Thrift.Protocol;
using UnityEngine;

/// <summary>
/// The jackpot (big prize) as the championship service reports it after login: it grows with the
/// distance of every race driven.
/// </summary>
public static class JcJackpotServiceHelper
{
    // The championship service address, from the servers' settings asset.
    [Serializable]
    private class ServerSettings
    {
        public string championshipUrl;
    }

    private static BigPrizeStatusResponse bigPrize;

    public static bool IsLoading
    {
        get { return bigPrize == null; }
    }

    public static decimal Jackpot
    {
        get { return (decimal)bigPrize.TotalDistanceKm; }
    }

    public static IEnumerator Init(Action<bool> onResult)
    {
        // The service address is the championshipUrl field of the JSON in the ServerStandIn text
        // asset.
        string serverAddr = JsonUtility.FromJson<ServerSettings>(Resources.Load<TextAsset>("ServerStandIn").text).championshipUrl;
        BigPrizeStatusResponse response = null;
        string error = null;
        bool loading = true;

        ThreadPool.QueueUserWorkItem(threadContext =>
        {
            try
            {
                ChampionshipService.Client client = new ChampionshipService.Client(new TCompactProtocol(new THttpClient(new Uri(serverAddr))));
                // The blocking network call runs on the worker thread, away from the frame loop.
                response = client.bigPrize();
            }
            catch (Exception e)
            {
                error = "JcJackpotServiceHelper: " + e;
            }
            // Cleared after both success and failure, so the wait loop always ends.
            loading = false;
        });

        while (loading)
        {
            yield return null;
        }

        // A failed fetch logs the error and keeps any earlier result.
        if (response != null)
            bigPrize = response;
        else
            Debug.LogError(error);
        if (onResult != null)
            onResult(response != null);
    }
}
