// Stand-in for the game's server: accounts, sessions, saves, mailboxes and sent e-mails, held in memory.
using System;
using System.Collections.Generic;
using com.selsario.services;

namespace ServerStandIn
{
    public class Account
    {
        public string Login;
        public string PassHash;     // the salted hash the client sends, stored as given
        public string NickName;
        public string Uuid;
        public bool EmailConfirmed;
        public string TempLogin;    // the login it had before an e-mail login was confirmed
        public string TempPassHash;
        public BanInfo Ban;
        public byte[] Save;
        public readonly List<Message> Mail = new List<Message>();
    }

    // A login session: the account and the login the client used, so a ping can tell it about a confirmed e-mail login.
    public class Session
    {
        public Account Account;
        public string Login;
    }

    // An e-mail login waiting for its confirmation link.
    public class PendingConfirm
    {
        public Account Account;
        public string Login, PassHash, NickName;
    }

    // Every member is used under lock (accounts).
    public class Accounts
    {
        public readonly Dictionary<string, Account> ByLogin = new Dictionary<string, Account>();
        public readonly Dictionary<string, Account> ByTempLogin = new Dictionary<string, Account>();
        public readonly Dictionary<string, Account> ByUuid = new Dictionary<string, Account>();
        public readonly Dictionary<string, Session> ByToken = new Dictionary<string, Session>();
        public readonly Dictionary<string, string> Reserved = new Dictionary<string, string>();  // user name -> pass hash
        public readonly Dictionary<string, PendingConfirm> Confirms = new Dictionary<string, PendingConfirm>();  // code -> pending
        public readonly List<string> SentMail = new List<string>();

        public static long NowMs()
        {
            return (long)(DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds;
        }

        // BanTerm is in seconds, -1 for ever.
        public static bool IsBanned(Account account)
        {
            return account.Ban != null && (account.Ban.BanTerm < 0 || account.Ban.BanDate + account.Ban.BanTerm * 1000 > NowMs());
        }

        public Account ByAccessToken(string token)
        {
            Session session;
            return token != null && ByToken.TryGetValue(token, out session) ? session.Account : null;
        }

        // A mail receiver by login, UUID or nick name.
        public Account FindUser(string name)
        {
            Account account;
            if (string.IsNullOrEmpty(name)) return null;
            if (ByLogin.TryGetValue(name, out account) || ByUuid.TryGetValue(name, out account)) return account;
            foreach (Account a in ByUuid.Values)
                if (a.NickName == name) return a;
            return null;
        }

        public void SendMail(string to, string text)
        {
            SentMail.Add(to + ": " + text);
            Console.WriteLine("mail to " + to + ": " + text);
        }
    }
}
