// Stand-in for the game's server: every service on 127.0.0.1, addresses read from the client's Resources settings.
using System;
using System.Collections.Generic;
using System.IO;
using com.cyrevex.dragracing.protocol.championship;
using com.cyrevex.dragracing.protocol.store;
using com.selsario.services;
using NetworkModel.Support;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ServerStandIn
{
    // Ports and URLs come from the client's assets (JCServices/*, WebGlServer/*, LogStoreServer/*), the rest from ServerStandIn.json.
    public class ServerSettings
    {
        public int loginPort, savePort, mailPort;
        public string loginHttpUrl, saveHttpUrl, mailHttpUrl, storeUrl, logStoreUrl;

        public long minClientVersion;
        public string championshipUrl;
        public InGamePopup inGamePopup;     // shown to the client after each login, if set
        public string supportAddr = "127.0.0.1";
        public int supportPort;
        public int championshipDays = 7;
        public int dayLengthSeconds = 86400;
        public int ticketsMax = 3;
        public int ticketIntervalSeconds = 3600;
        public int boosterBonusPercent = 25;
        public int lotteryCash;
        public List<ChampionshipPrize> prizes = new List<ChampionshipPrize>();
        public List<WebGlStoreMarketItem> marketItems = new List<WebGlStoreMarketItem>();

        public static ServerSettings Load(string resourcesDir)
        {
            ServerSettings s = JsonConvert.DeserializeObject<ServerSettings>(File.ReadAllText(Path.Combine(resourcesDir, "ServerStandIn.json")));
            JObject login = Asset(resourcesDir, "JCServices/JcLoginServiceSettings");
            JObject save = Asset(resourcesDir, "JCServices/JcSaveServiceSettings");
            JObject mail = Asset(resourcesDir, "JCServices/JcMailServiceSettings");
            s.loginPort = (int)login["productionServerPort"];
            s.savePort = (int)save["productionServerPort"];
            s.mailPort = (int)mail["productionServerPort"];
            s.loginHttpUrl = (string)login["productionServerHTTPUrl"];
            s.saveHttpUrl = (string)save["productionServerHTTPUrl"];
            s.mailHttpUrl = (string)mail["productionServerHTTPUrl"];
            s.storeUrl = (string)Asset(resourcesDir, "WebGlServer/WebGlServerSettingss")["productionAddr"];
            s.logStoreUrl = (string)Asset(resourcesDir, "LogStoreServer/LogStoreServerSettingss")["productionAddr"];
            return s;
        }

        static JObject Asset(string resourcesDir, string path)
        {
            return JObject.Parse(File.ReadAllText(Path.Combine(resourcesDir, path + ".json")));
        }
    }

    public class GameServer
    {
        public readonly Accounts Accounts = new Accounts();
        public ServerSettings Settings { get; private set; }
        ChampionshipHandler championship;
        StoreHandler store;
        SupportHandler support;
        readonly List<TcpHost> tcpHosts = new List<TcpHost>();
        HttpHost http;

        public void Start(string resourcesDir)
        {
            Start(ServerSettings.Load(resourcesDir));
        }

        public void Start(ServerSettings settings)
        {
            Settings = settings;
            championship = new ChampionshipHandler(settings, Accounts);
            store = new StoreHandler(settings);
            support = new SupportHandler();
            SaveHandler save = new SaveHandler(Accounts);
            MailHandler mail = new MailHandler(Accounts);

            tcpHosts.Add(new TcpHost(settings.loginPort, TcpHost.Thrift(() => new LoginService.Processor(new LoginHandler(Accounts, settings.minClientVersion, settings.inGamePopup)))));
            tcpHosts.Add(new TcpHost(settings.savePort, TcpHost.Thrift(() => new SaveService.Processor(save))));
            tcpHosts.Add(new TcpHost(settings.mailPort, TcpHost.Thrift(() => new MailService.Processor(mail))));
            tcpHosts.Add(new TcpHost(settings.supportPort, support.Serve));

            http = new HttpHost();
            http.AddService(settings.loginHttpUrl, () => new LoginService.Processor(new LoginHandler(Accounts, settings.minClientVersion, settings.inGamePopup)));
            http.AddService(settings.saveHttpUrl, () => new SaveService.Processor(save));
            http.AddService(settings.mailHttpUrl, () => new MailService.Processor(mail));
            http.AddService(settings.championshipUrl, () => new ChampionshipService.Processor(championship));
            http.AddService(settings.storeUrl, () => new StoreService.Processor(store));
            http.AddService(settings.logStoreUrl, () => new StoreService.Processor(store));
            http.AddPage(new Uri(new Uri(settings.championshipUrl), "/confirm").ToString(), query => championship.Confirm(query["code"]));
            http.AddPage(store.PayUrl, query => store.PayPage(query["id"]));

            foreach (TcpHost host in tcpHosts)
                host.Start();
            http.Start();
        }

        public void Stop()
        {
            foreach (TcpHost host in tcpHosts)
                host.Stop();
            tcpHosts.Clear();
            if (http != null) http.Stop();
            http = null;
        }

        // One line per service, as the program prints them.
        public IEnumerable<string> Describe()
        {
            yield return "login tcp 127.0.0.1:" + Settings.loginPort;
            yield return "save tcp 127.0.0.1:" + Settings.savePort;
            yield return "mail tcp 127.0.0.1:" + Settings.mailPort;
            yield return "support tcp 127.0.0.1:" + Settings.supportPort;
            yield return "login http " + Settings.loginHttpUrl;
            yield return "save http " + Settings.saveHttpUrl;
            yield return "mail http " + Settings.mailHttpUrl;
            yield return "championship http " + Settings.championshipUrl;
            yield return "store http " + Settings.storeUrl;
            yield return "logstore http " + Settings.logStoreUrl;
        }

        // What an operator or a test does by hand: payments, bans, grants, dealer codes, support answers.
        public void MarkPaid(string userUuid, string productId)
        {
            store.MarkPaid(userUuid, productId);
        }

        public bool Ban(string login, string description, long termSeconds)
        {
            lock (Accounts)
            {
                Account account;
                if (!Accounts.ByLogin.TryGetValue(login, out account)) return false;
                account.Ban = new BanInfo { BanDescription = description, BanDate = Accounts.NowMs(), BanTerm = termSeconds };
                return true;
            }
        }

        public void RegisterDeviceCode(string code)
        {
            championship.RegisterDeviceCode(code);
        }

        public void AddResource(string userUuid, ResourceType type, int count, string comment)
        {
            championship.AddResource(userUuid, type, count, comment);
        }

        // A message in the mailbox of the user named by login, UUID or nick name; false when there is no such user.
        public bool PostMail(string to, string header, string body)
        {
            lock (Accounts)
            {
                Account account = Accounts.FindUser(to);
                if (account == null) return false;
                account.Mail.Add(new Message(Guid.NewGuid().ToString("N")) { Header = header, Body = body, DateTimeStamp = Accounts.NowMs() / 1000, IsReaded = false });
                return true;
            }
        }

        public bool SetSolution(string requestUid, Solution solution)
        {
            return support.SetSolution(requestUid, solution);
        }
    }
}
