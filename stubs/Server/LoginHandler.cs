// Stand-in for the game's server: the login service (registration, login, sessions, ping, user-name changes).
using System;
using com.selsario.services;

namespace ServerStandIn
{
    // One per TCP connection (PingV2 pings the connection's session) or per HTTP request.
    public class LoginHandler : LoginService.Iface
    {
        readonly Accounts accounts;
        readonly long minClientVersion;
        readonly InGamePopup popup;
        Session session;

        public LoginHandler(Accounts accounts, long minClientVersion, InGamePopup popup)
        {
            this.accounts = accounts;
            this.minClientVersion = minClientVersion;
            this.popup = popup;
        }

        static LoginServiceResponse Answer(LoginServiceResult result)
        {
            return new LoginServiceResponse(result, false);
        }

        public LoginServiceResponse Login(string userName, string password, long clientVersion)
        {
            if (clientVersion < minClientVersion) return Answer(LoginServiceResult.VersionExpired);
            lock (accounts)
            {
                Account account;
                if (!accounts.ByLogin.TryGetValue(userName ?? "", out account))
                {
                    // A temporary login whose e-mail login was confirmed since: the client switches to that one.
                    if (accounts.ByTempLogin.TryGetValue(userName ?? "", out account) && account.TempPassHash == password)
                        return new LoginServiceResponse(LoginServiceResult.UseConfirmedLogin, true) { ConfirmedLogin = account.Login };
                    return Answer(LoginServiceResult.NotCorrectUserNameOrPassword);
                }
                if (account.PassHash != password) return Answer(LoginServiceResult.NotCorrectUserNameOrPassword);
                if (Accounts.IsBanned(account))
                    return new LoginServiceResponse(LoginServiceResult.BANNED, account.EmailConfirmed) { BanInfo = account.Ban };
                return Open(account);
            }
        }

        public LoginServiceResponse Registration(string userName, string password, long clientVersion, string nickName)
        {
            if (clientVersion < minClientVersion) return Answer(LoginServiceResult.VersionExpired);
            if (string.IsNullOrEmpty(userName) || string.IsNullOrEmpty(password)) return Answer(LoginServiceResult.Fail);
            lock (accounts)
            {
                if (!IsFree(userName, password)) return Answer(LoginServiceResult.DublicateUserName);
                Account account = new Account { Login = userName, PassHash = password, NickName = nickName, Uuid = Guid.NewGuid().ToString() };
                accounts.ByLogin[userName] = account;
                accounts.ByUuid[account.Uuid] = account;
                accounts.Reserved.Remove(userName);
                return Open(account);
            }
        }

        // The new name must be free or reserved with the new password (ReserveUserName) beforehand.
        public LoginServiceResponse ChangeUserNameOrPassword(string newUserName, string newPassword, string lastPassword, string nickName, string accessToken)
        {
            lock (accounts)
            {
                Session s;
                if (accessToken == null || !accounts.ByToken.TryGetValue(accessToken, out s)) return Answer(LoginServiceResult.Fail);
                Account account = s.Account;
                if (account.PassHash != lastPassword) return Answer(LoginServiceResult.NotCorrectUserNameOrPassword);
                if (!string.IsNullOrEmpty(newUserName) && newUserName != account.Login)
                {
                    if (!IsFree(newUserName, newPassword)) return Answer(LoginServiceResult.DublicateUserName);
                    accounts.ByLogin.Remove(account.Login);
                    accounts.Reserved.Remove(newUserName);
                    account.Login = newUserName;
                    accounts.ByLogin[newUserName] = account;
                }
                if (!string.IsNullOrEmpty(newPassword)) account.PassHash = newPassword;
                if (!string.IsNullOrEmpty(nickName)) account.NickName = nickName;
                s.Login = account.Login;
                return Success(account, accessToken);
            }
        }

        public LoginServiceResponse ReserveUserName(string userName, string password)
        {
            if (string.IsNullOrEmpty(userName)) return Answer(LoginServiceResult.Fail);
            lock (accounts)
            {
                Account owner;
                bool own = accounts.ByLogin.TryGetValue(userName, out owner) && session != null && session.Account == owner;
                if (!own && !IsFree(userName, password)) return Answer(LoginServiceResult.DublicateUserName);
                accounts.Reserved[userName] = password;
                return Answer(LoginServiceResult.Success);
            }
        }

        public LoginServiceResponse ReleaseUserName(string userName, string password)
        {
            lock (accounts)
            {
                string hash;
                if (userName == null || !accounts.Reserved.TryGetValue(userName, out hash) || hash != password)
                    return Answer(LoginServiceResult.Fail);
                accounts.Reserved.Remove(userName);
                return Answer(LoginServiceResult.Success);
            }
        }

        public PingResponse PingV2()
        {
            return Ping(session);
        }

        public bool PingHTTP(string accessToken)
        {
            return PingHTTPV2(accessToken).Result == PingResult.SUCCESS;
        }

        public PingResponse PingHTTPV2(string accessToken)
        {
            Session s;
            lock (accounts)
                accounts.ByToken.TryGetValue(accessToken ?? "", out s);
            return Ping(s);
        }

        PingResponse Ping(Session s)
        {
            lock (accounts)
            {
                if (s == null) return new PingResponse(PingResult.FAIL);
                Account account = s.Account;
                if (Accounts.IsBanned(account)) return new PingResponse(PingResult.BANNED) { BanInfo = account.Ban };
                if (account.EmailConfirmed && s.Login != account.Login)
                {
                    s.Login = account.Login;
                    return new PingResponse(PingResult.USE_CONFIRM_LOGIN) { ConfirmedLogin = account.Login, ConfirmedNickName = account.NickName };
                }
                return new PingResponse(PingResult.SUCCESS);
            }
        }

        bool IsFree(string userName, string password)
        {
            string hash;
            return !accounts.ByLogin.ContainsKey(userName) && !accounts.ByTempLogin.ContainsKey(userName)
                && (!accounts.Reserved.TryGetValue(userName, out hash) || hash == password);
        }

        LoginServiceResponse Open(Account account)
        {
            string token = Guid.NewGuid().ToString("N");
            session = new Session { Account = account, Login = account.Login };
            accounts.ByToken[token] = session;
            LoginServiceResponse response = Success(account, token);
            if (popup != null) response.InGamePopup = popup;
            return response;
        }

        static LoginServiceResponse Success(Account account, string token)
        {
            return new LoginServiceResponse(LoginServiceResult.Success, account.EmailConfirmed)
            {
                AccessToken = token,
                ServerTimeStamp = Accounts.NowMs(),
                NickName = account.NickName,
                UUID = account.Uuid
            };
        }
    }
}
