// Stand-in for the game's server: the cloud save service (push, pull and MD5 of the last save per account).
using System;
using System.Security.Cryptography;
using com.selsario.services;

namespace ServerStandIn
{
    public class SaveHandler : SaveService.Iface
    {
        readonly Accounts accounts;

        public SaveHandler(Accounts accounts)
        {
            this.accounts = accounts;
        }

        public SaveServiceResult PushSaveData(byte[] saveData, string accessToken)
        {
            lock (accounts)
            {
                Account account = accounts.ByAccessToken(accessToken);
                if (account == null || saveData == null) return SaveServiceResult.Fail;
                account.Save = saveData;
                return SaveServiceResult.Success;
            }
        }

        // No save yet: Success with no data.
        public PullSaveResponse PullSaveData(string accessToken)
        {
            lock (accounts)
            {
                Account account = accounts.ByAccessToken(accessToken);
                if (account == null) return new PullSaveResponse(SaveServiceResult.Fail);
                PullSaveResponse response = new PullSaveResponse(SaveServiceResult.Success);
                if (account.Save != null) response.SaveData = account.Save;
                return response;
            }
        }

        // The client compares it with the base64 MD5 of the bytes it pushed.
        public GetMD5Response GetMD5LastSave(string accessToken)
        {
            lock (accounts)
            {
                Account account = accounts.ByAccessToken(accessToken);
                if (account == null) return new GetMD5Response(SaveServiceResult.Fail);
                GetMD5Response response = new GetMD5Response(SaveServiceResult.Success);
                if (account.Save != null)
                    using (MD5 md5 = MD5.Create())
                        response.MD5 = Convert.ToBase64String(md5.ComputeHash(account.Save));
                return response;
            }
        }
    }
}
