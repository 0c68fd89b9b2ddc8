// Stand-in for the game's server: the mail service (mailbox per account, unread count, pages of ids, read, remove, send).
using System;
using System.Collections.Generic;
using com.selsario.services;

namespace ServerStandIn
{
    public class MailHandler : MailService.Iface
    {
        readonly Accounts accounts;

        public MailHandler(Accounts accounts)
        {
            this.accounts = accounts;
        }

        public GetUnreadCountResponse GetUnreadCount(GetUnreadCountRequest request)
        {
            lock (accounts)
            {
                Account account = accounts.ByAccessToken(request.AccessToken);
                if (account == null) return new GetUnreadCountResponse(MailServiceResult.Fail);
                return new GetUnreadCountResponse(MailServiceResult.Success) { Count = account.Mail.FindAll(m => !m.IsReaded).Count };
            }
        }

        // Newest first; Count is the mailbox total.
        public GetIdsResponse GetIds(GetIdsRequest request)
        {
            lock (accounts)
            {
                Account account = accounts.ByAccessToken(request.AccessToken);
                if (account == null) return new GetIdsResponse(MailServiceResult.Fail);
                List<string> ids = new List<string>();
                for (int i = account.Mail.Count - 1 - Math.Max(request.Offset, 0); i >= 0 && ids.Count < request.Count; i--)
                    ids.Add(account.Mail[i].Id);
                return new GetIdsResponse(MailServiceResult.Success) { Count = account.Mail.Count, Ids = ids };
            }
        }

        public MarkAsReadResponse MarkAsRead(MarkAsReadRequest request)
        {
            lock (accounts)
            {
                Message message = Find(request.AccessToken, request.MessageId);
                if (message == null) return new MarkAsReadResponse(MailServiceResult.Fail);
                message.IsReaded = true;
                return new MarkAsReadResponse(MailServiceResult.Success);
            }
        }

        public RemoveResponse Remove(RemoveRequest request)
        {
            lock (accounts)
            {
                Message message = Find(request.AccessToken, request.MessageId);
                if (message == null) return new RemoveResponse(MailServiceResult.Fail);
                accounts.ByAccessToken(request.AccessToken).Mail.Remove(message);
                return new RemoveResponse(MailServiceResult.Success);
            }
        }

        public GetMessageFullResponse GetMessageFull(GetMessageFullRequest request)
        {
            lock (accounts)
            {
                Message message = Find(request.AccessToken, request.MessageId);
                if (message == null) return new GetMessageFullResponse(MailServiceResult.Fail);
                return new GetMessageFullResponse(MailServiceResult.Success) { Message = message };
            }
        }

        // Each message goes to the user named by login, UUID or nick name; an unknown receiver fails that message only.
        public SendToResponse SendTo(SendToRequest request)
        {
            lock (accounts)
            {
                if (accounts.ByAccessToken(request.AccessToken) == null) return new SendToResponse(MailServiceResult.Fail);
                List<MessageToResult> results = new List<MessageToResult>();
                foreach (MessageTo to in request.MessageToList ?? new List<MessageTo>())
                {
                    Account receiver = accounts.FindUser(to.MessageReciverUserName);
                    if (receiver == null || to.Message == null)
                    {
                        results.Add(new MessageToResult(MailServiceResult.Fail));
                        continue;
                    }
                    Message message = new Message(Guid.NewGuid().ToString("N"))
                    {
                        Header = to.Message.Header,
                        Body = to.Message.Body,
                        DateTimeStamp = to.Message.__isset.DateTimeStamp ? to.Message.DateTimeStamp : Accounts.NowMs() / 1000,
                        IsReaded = false
                    };
                    receiver.Mail.Add(message);
                    results.Add(new MessageToResult(MailServiceResult.Success) { MessageId = message.Id });
                }
                return new SendToResponse(MailServiceResult.Success) { MessageToResultList = results };
            }
        }

        Message Find(string accessToken, string id)
        {
            Account account = accounts.ByAccessToken(accessToken);
            return account == null ? null : account.Mail.Find(m => m.Id == id);
        }
    }
}
