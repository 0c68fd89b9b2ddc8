// Stand-in for the game's server: the championship service (championships on the server clock, races and scores, tickets, leaderboard, lottery, account helpers).
using System;
using System.Collections.Generic;
using System.Linq;
using com.cyrevex.dragracing.protocol.championship;
using com.cyrevex.dragracing.protocol.common;

namespace ServerStandIn
{
    // Championships run back to back from the moment the server started, each championshipDays days long.
    public class ChampionshipHandler : ChampionshipService.Iface
    {
        const double RaceKm = 0.402336;  // a quarter mile

        class Player
        {
            public string Uuid, Name;
            public int Score, Races;
            public int BoostPercent;
            public ChampionshipCarClass CarClass;
            public int CarRank;
            public List<BoosterType> Boosters = new List<BoosterType>();
        }

        class Race
        {
            public Player Player;
            public int Base;
            public bool Boosted;
            public ChampionshipRaceResponse Response;
        }

        class Champ
        {
            public int Index;
            public byte[] Id;
            public DateTime Start, End;
            public int Races;
            public readonly Dictionary<string, Player> Players = new Dictionary<string, Player>();
            public readonly Dictionary<string, Race> ByRequest = new Dictionary<string, Race>();
        }

        class Tickets
        {
            public int Count;
            public DateTime Next;
        }

        readonly ServerSettings settings;
        readonly Accounts accounts;
        readonly DateTime epoch = DateTime.UtcNow;
        // By length and index: championships of another length (settings changed while running) are another series.
        readonly Dictionary<KeyValuePair<TimeSpan, int>, Champ> champs = new Dictionary<KeyValuePair<TimeSpan, int>, Champ>();
        readonly Dictionary<string, Tickets> tickets = new Dictionary<string, Tickets>();
        readonly Dictionary<string, List<AddingResource>> resources = new Dictionary<string, List<AddingResource>>();
        readonly HashSet<string> deviceCodes = new HashSet<string>();
        readonly HashSet<string> activatedCodes = new HashSet<string>();
        int totalRaces;

        public ChampionshipHandler(ServerSettings settings, Accounts accounts)
        {
            this.settings = settings;
            this.accounts = accounts;
        }

        TimeSpan Length { get { return TimeSpan.FromSeconds((double)settings.dayLengthSeconds * settings.championshipDays); } }

        Champ Get(int index)
        {
            Champ champ;
            var key = new KeyValuePair<TimeSpan, int>(Length, index);
            if (!champs.TryGetValue(key, out champ))
            {
                champ = new Champ { Index = index, Id = Guid.NewGuid().ToByteArray(), Start = epoch + TimeSpan.FromTicks(Length.Ticks * index) };
                champ.End = champ.Start + Length;
                champs[key] = champ;
            }
            return champ;
        }

        Champ Current { get { return Get((int)((DateTime.UtcNow - epoch).Ticks / Length.Ticks)); } }

        Champ ById(byte[] id)
        {
            return id == null ? null : champs.Values.FirstOrDefault(c => c.Id.SequenceEqual(id));
        }

        // A finished championship; null before the first one or when nobody raced.
        Champ Past(int back)
        {
            Champ champ;
            return champs.TryGetValue(new KeyValuePair<TimeSpan, int>(Length, Current.Index - back), out champ) && champ.Players.Count > 0 ? champ : null;
        }

        static List<Player> Ranked(Champ champ)
        {
            return champ.Players.Values.OrderByDescending(p => p.Score).ThenBy(p => p.Name).ToList();
        }

        static int RankOf(Champ champ, string uuid)
        {
            return Ranked(champ).FindIndex(p => p.Uuid == uuid) + 1;
        }

        Player PlayerOf(Champ champ, PlayerId id)
        {
            if (id == null || string.IsNullOrEmpty(id.Uuid)) throw new ServiceException();
            Player player;
            if (!champ.Players.TryGetValue(id.Uuid, out player))
                champ.Players[id.Uuid] = player = new Player { Uuid = id.Uuid };
            if (!string.IsNullOrEmpty(id.Name)) player.Name = id.Name;
            return player;
        }

        int Day(Champ champ)
        {
            return (int)((DateTime.UtcNow - champ.Start).TotalSeconds / settings.dayLengthSeconds);
        }

        // Day i favours car class i mod 6 + 1.
        static CarClass BonusClass(int day)
        {
            return (CarClass)(day % 6 + 1);
        }

        // The prize of the first band (ascending RankInPercent) that holds the rank.
        ChampionshipPrize PrizeFor(int rank, int participants)
        {
            if (rank <= 0 || participants <= 0) return null;
            int percent = (rank * 100 + participants - 1) / participants;
            return settings.prizes.OrderBy(p => p.RankInPercent).FirstOrDefault(p => percent <= p.RankInPercent);
        }

        // The lottery draws one player, weighted by races, seeded by the championship.
        Player LotteryWinner(Champ champ)
        {
            if (champ.Races == 0) return null;
            int ticket = new Random(champ.Index).Next(champ.Races);
            foreach (Player p in champ.Players.Values.OrderBy(p => p.Uuid))
                if ((ticket -= p.Races) < 0) return p;
            return null;
        }

        ChampionshipResult ResultOf(Champ champ, string uuid)
        {
            if (champ == null || !champ.Players.ContainsKey(uuid)) return null;
            List<Player> ranked = Ranked(champ);
            int rank = RankOf(champ, uuid);
            Player lottery = LotteryWinner(champ);
            ChampionshipPrize found = PrizeFor(rank, ranked.Count);
            ChampionshipPrize prize = new ChampionshipPrize
            {
                RankInPercent = found == null ? 100 : found.RankInPercent,
                Cash = found == null ? 0 : found.Cash,
                Gold = found == null ? 0 : found.Gold,
                IronCrates = found == null ? 0 : found.IronCrates,
                PlatinumCrates = found == null ? 0 : found.PlatinumCrates,
                NextChampionshipScoreBoostInPercent = found == null ? 0 : found.NextChampionshipScoreBoostInPercent,
                IsLotteryWinner = lottery != null && lottery.Uuid == uuid
            };
            if (found != null && !string.IsNullOrEmpty(found.Car)) prize.Car = found.Car;
            List<ChampionshipWinner> byRace = new List<ChampionshipWinner>();
            for (int i = 0; i < ranked.Count && i < 3; i++)
            {
                ChampionshipPrize p = PrizeFor(i + 1, ranked.Count);
                byRace.Add(new ChampionshipWinner { Name = ranked[i].Name, Gold = p == null ? 0 : p.Gold });
            }
            List<ChampionshipWinner> byLottery = new List<ChampionshipWinner>();
            if (lottery != null) byLottery.Add(new ChampionshipWinner { Name = lottery.Name, Gold = settings.lotteryCash });
            return new ChampionshipResult
            {
                Id = champ.Id,
                Prize = prize,
                Participants = ranked.Count,
                Rank = rank,
                WinnersByRace = byRace,
                WinnersByLottery = byLottery,
                StartDate = (long)(champ.Start - new DateTime(1970, 1, 1)).TotalMilliseconds,
                EndDate = (long)(champ.End - new DateTime(1970, 1, 1)).TotalMilliseconds
            };
        }

        public ChampionshipStatusResponse status(ChampionshipStatusRequest request)
        {
            lock (this)
            {
                Champ champ = Current;
                string uuid = request.PlayerId == null ? null : request.PlayerId.Uuid;
                DateTime now = DateTime.UtcNow;
                int day = Day(champ);
                List<ChampionshipDay> days = new List<ChampionshipDay>();
                for (int i = 0; i < settings.championshipDays; i++)
                    days.Add(new ChampionshipDay { BonusCarClass = BonusClass(i), BonusCars = new List<string>() });
                ChampionshipStatus status = new ChampionshipStatus
                {
                    Id = champ.Id,
                    Day = day,
                    Days = days,
                    Prizes = settings.prizes,
                    // Rounded up, so a client's countdown ends no sooner than the day does.
                    DayEndsInSeconds = (int)Math.Ceiling((champ.Start.AddSeconds((double)settings.dayLengthSeconds * (day + 1)) - now).TotalSeconds),
                    ChampionshipEndsInSeconds = (int)Math.Ceiling((champ.End - now).TotalSeconds),
                    StartsInSeconds = 0,
                    // A player not in the table yet is past the participants: not rated.
                    Rank = uuid != null && champ.Players.ContainsKey(uuid) ? RankOf(champ, uuid) : champ.Players.Count + 1,
                    Score = uuid != null && champ.Players.ContainsKey(uuid) ? champ.Players[uuid].Score : 0,
                    Participants = champ.Players.Count
                };
                Champ last = Past(1);
                if (last != null) status.LastChampionshipId = last.Id;
                ChampionshipStatusResponse response = new ChampionshipStatusResponse { Status = status, IsHaveQueuedChampionships = true };
                ChampionshipResult lastResult = uuid == null ? null : ResultOf(last, uuid);
                ChampionshipResult lastLastResult = uuid == null ? null : ResultOf(Past(2), uuid);
                if (lastResult != null) response.LastResult = lastResult;
                if (lastLastResult != null) response.LastLastResult = lastLastResult;
                return response;
            }
        }

        // Score: 100 for a win, 20 for a loss, plus a tenth of the opponent's rating; half as much again in today's
        // bonus class; a purchased booster adds boosterBonusPercent, the boost of the last prize (from the new
        // stage on) its percent. The same RequestId gets the same answer.
        public ChampionshipRaceResponse race(ChampionshipRaceRequest request)
        {
            lock (this)
            {
                Champ champ = Current;
                if (request.ChampionshipId == null || !champ.Id.SequenceEqual(request.ChampionshipId)) throw new ServiceException();
                string key = request.RequestId == null ? Guid.NewGuid().ToString() : Convert.ToBase64String(request.RequestId);
                Race race;
                if (champ.ByRequest.TryGetValue(key, out race)) return race.Response;

                Player player = PlayerOf(champ, request.PlayerId);
                int oldRank = RankOf(champ, player.Uuid);
                int score = (request.IsRaceWin ? 100 : 20) + Math.Max(request.OpponentCarRating, 0) / 10;
                if ((int)request.CarClass - 10 == (int)BonusClass(Day(champ))) score += score / 2;
                int bonusPercent = request.PurchasedBooster ? settings.boosterBonusPercent : 0;
                int earned = score + score * (bonusPercent + player.BoostPercent) / 100;
                player.Score += earned;
                player.Races++;
                player.CarClass = request.CarClass;
                player.CarRank = request.CarRank;
                player.Boosters = request.Boosters ?? new List<BoosterType>();
                champ.Races++;
                totalRaces++;
                int rank = RankOf(champ, player.Uuid);
                race = new Race { Player = player, Base = score, Boosted = request.PurchasedBooster };
                race.Response = new ChampionshipRaceResponse
                {
                    Participants = champ.Players.Count,
                    Rank = rank,
                    RankEarned = (oldRank == 0 ? champ.Players.Count : oldRank) - rank,
                    ScoreTotal = player.Score,
                    ScoreEearnedWithBonus = earned,
                    BonusPurchasedBoosterInPercent = bonusPercent
                };
                champ.ByRequest[key] = race;
                return race.Response;
            }
        }

        // A VPBooster bought after the race adds boosterBonusPercent of that race's score, once.
        public ChampionshipBonusResponse bonus(ChampionshipBonusRequest request)
        {
            lock (this)
            {
                Champ champ = ById(request.ChampionshipId);
                Race race;
                if (champ == null || request.RequestId == null || !champ.ByRequest.TryGetValue(Convert.ToBase64String(request.RequestId), out race))
                    throw new ServiceException();
                if (!race.Boosted && request.Boosters != null && request.Boosters.Contains(BoosterType.VPBooster))
                {
                    race.Boosted = true;
                    race.Player.Score += race.Base * settings.boosterBonusPercent / 100;
                }
                return new ChampionshipBonusResponse
                {
                    Participants = champ.Players.Count,
                    Rank = RankOf(champ, race.Player.Uuid),
                    ScoreTotal = race.Player.Score,
                    BonusPurchasedBoosterInPercent = race.Boosted ? settings.boosterBonusPercent : 0
                };
            }
        }

        // The jackpot counts the distance of every race driven.
        public BigPrizeStatusResponse bigPrize()
        {
            lock (this)
                return new BigPrizeStatusResponse { TotalDistanceKm = totalRaces * RaceKm, IsEnable = true };
        }

        public LotteryResponse lottery(LotteryRequest request)
        {
            lock (this)
            {
                Champ champ = Current;
                Player player;
                if (request.PlayerId == null || request.PlayerId.Uuid == null || !champ.Players.TryGetValue(request.PlayerId.Uuid, out player))
                    player = new Player();
                return new LotteryResponse
                {
                    Rank = RankOf(champ, player.Uuid),
                    RaceCount = player.Races,
                    RaceTotalCount = champ.Races,
                    WinChance = champ.Races == 0 ? 0 : (double)player.Races / champ.Races,
                    RealCash = settings.lotteryCash
                };
            }
        }

        // Codes an operator registered, each activated once.
        public DeviceCodeActivationResponse activateDeviceCode(DeviceCodeActivationRequest request)
        {
            lock (this)
            {
                DeviceCodeActivationResult result;
                if (!deviceCodes.Contains(request.Code)) result = DeviceCodeActivationResult.CODE_NOT_EXIST;
                else if (!activatedCodes.Add(request.Code)) result = DeviceCodeActivationResult.CODE_ALLREADY_ACTIVATE;
                else result = DeviceCodeActivationResult.SUCCESS;
                return new DeviceCodeActivationResponse { Result = result };
            }
        }

        public GetExtraBonusOnStartResponse checkExtraBonus(GetExtraBonusOnStartRequest request)
        {
            return new GetExtraBonusOnStartResponse();
        }

        public void RegisterDeviceCode(string code)
        {
            lock (this)
                deviceCodes.Add(code);
        }

        // The player enters the running championship with the score boost of the last one's prize.
        public ChampionshipStartNewStageResponse startNewStage(ChampionshipStartNewStageRequest request)
        {
            lock (this)
            {
                Champ champ = Current;
                if (request.ChampionshipId == null || !champ.Id.SequenceEqual(request.ChampionshipId)) throw new ServiceException();
                Player player = PlayerOf(champ, request.PlayerId);
                ChampionshipResult last = ResultOf(Past(1), player.Uuid);
                player.BoostPercent = last == null ? 0 : last.Prize.NextChampionshipScoreBoostInPercent;
                return new ChampionshipStartNewStageResponse();
            }
        }

        public ChampionshipLeaderboardResponse leaderboard(ChampionshipLeaderboardRequest request)
        {
            lock (this)
            {
                Champ champ = ById(request.ChampionshipId);
                List<ChampionshipLeaderboardPlayerInfo> rows = new List<ChampionshipLeaderboardPlayerInfo>();
                if (champ != null)
                {
                    List<Player> ranked = Ranked(champ);
                    for (int i = Math.Max(request.Offset, 0); i < ranked.Count && rows.Count < request.Count; i++)
                        rows.Add(Row(ranked[i], i + 1));
                }
                return new ChampionshipLeaderboardResponse { PlayerInfoList = rows };
            }
        }

        public ChampionshipLeaderboardGetPlayerResponse leaderboardPlayer(ChampionshipLeaderboardGetPlayerRequest request)
        {
            lock (this)
            {
                // A player who has not raced in it gets a row without a place.
                Champ champ = ById(request.ChampionshipId);
                ChampionshipLeaderboardGetPlayerResponse response = new ChampionshipLeaderboardGetPlayerResponse();
                Player player;
                if (champ != null && request.PlayerId != null && request.PlayerId.Uuid != null)
                    response.PlayerInfo = champ.Players.TryGetValue(request.PlayerId.Uuid, out player)
                        ? Row(player, RankOf(champ, player.Uuid))
                        : Row(new Player { Name = request.PlayerId.Name }, 0);
                return response;
            }
        }

        static ChampionshipLeaderboardPlayerInfo Row(Player player, int rank)
        {
            return new ChampionshipLeaderboardPlayerInfo
            {
                NickName = player.Name,
                Rank = rank,
                VictoryPoints = player.Score,
                CarClass = player.CarClass,
                CarRank = player.CarRank,
                Boosters = player.Boosters
            };
        }

        // The restore mail goes to an account whose login is that e-mail.
        public PasswordRestoreResponse passwordRestore(PasswordRestoreRequest request)
        {
            lock (accounts)
            {
                if (string.IsNullOrEmpty(request.Email) || !accounts.ByLogin.ContainsKey(request.Email))
                    return new PasswordRestoreResponse { Result = PasswordRestoreResult.USER_IS_NOT_EXISTS };
                accounts.SendMail(request.Email, "password restore requested for " + request.Email);
                return new PasswordRestoreResponse { Result = PasswordRestoreResult.SUCCESS };
            }
        }

        // Mails a confirmation link (served under the championship address, /confirm); opening it moves the account to
        // the e-mail login, and the next ping or login tells the client.
        public SendLoginToConfirmResponse sendLoginToConfirm(SendLoginToConfirmRequest request)
        {
            lock (accounts)
            {
                Account account;
                if (request.TempLogin == null || string.IsNullOrEmpty(request.Login) || !accounts.ByLogin.TryGetValue(request.TempLogin, out account))
                    throw new ServiceException();
                if (accounts.ByLogin.ContainsKey(request.Login) || accounts.ByTempLogin.ContainsKey(request.Login))
                    return new SendLoginToConfirmResponse { Result = SendLoginToConfirmResult.ALREADY_REGISTERED };
                foreach (var pair in accounts.Confirms.Where(p => p.Value.Login == request.Login).ToList())
                {
                    if (pair.Value.Account != account) return new SendLoginToConfirmResponse { Result = SendLoginToConfirmResult.WAIT_CONFIRM };
                    accounts.Confirms.Remove(pair.Key);
                }
                string code = Guid.NewGuid().ToString("N");
                accounts.Confirms[code] = new PendingConfirm { Account = account, Login = request.Login, PassHash = request.LoginPassHash, NickName = request.UserName };
                accounts.SendMail(request.Login, "confirm at " + new Uri(new Uri(settings.championshipUrl), "/confirm?code=" + code));
                return new SendLoginToConfirmResponse { Result = SendLoginToConfirmResult.SUCCESS };
            }
        }

        // The page the confirmation link opens.
        public string Confirm(string code)
        {
            lock (accounts)
            {
                PendingConfirm pending;
                if (code == null || !accounts.Confirms.TryGetValue(code, out pending)) return "unknown confirmation code";
                accounts.Confirms.Remove(code);
                if (accounts.ByLogin.ContainsKey(pending.Login)) return pending.Login + " is already registered";
                Account account = pending.Account;
                accounts.ByLogin.Remove(account.Login);
                account.TempLogin = account.Login;
                account.TempPassHash = account.PassHash;
                accounts.ByTempLogin[account.TempLogin] = account;
                account.Login = pending.Login;
                account.PassHash = pending.PassHash;
                if (!string.IsNullOrEmpty(pending.NickName)) account.NickName = pending.NickName;
                account.EmailConfirmed = true;
                accounts.ByLogin[account.Login] = account;
                return pending.Login + " confirmed";
            }
        }

        // A free ticket every ticketIntervalSeconds up to ticketsMax; NextTicketTTL in milliseconds.
        Tickets TicketsOf(PlayerId id)
        {
            if (id == null || string.IsNullOrEmpty(id.Uuid)) throw new ServiceException();
            DateTime now = DateTime.UtcNow;
            TimeSpan interval = TimeSpan.FromSeconds(settings.ticketIntervalSeconds);
            Tickets t;
            if (!tickets.TryGetValue(id.Uuid, out t))
                tickets[id.Uuid] = t = new Tickets { Count = settings.ticketsMax, Next = now + interval };
            while (t.Count < settings.ticketsMax && t.Next <= now)
            {
                t.Count++;
                t.Next += interval;
            }
            if (t.Count >= settings.ticketsMax && t.Next <= now) t.Next = now + interval;
            return t;
        }

        long Ttl(Tickets t)
        {
            return Math.Max(0, (long)(t.Next - DateTime.UtcNow).TotalMilliseconds);
        }

        public ChampionshipTicketsStatusResponse championshipTicketsStatus(ChampionshipTicketsStatusRequest request)
        {
            lock (this)
            {
                Tickets t = TicketsOf(request.PlayerId);
                return new ChampionshipTicketsStatusResponse { RequestResult = true, TicketsCount = t.Count, NextTicketTTL = Ttl(t) };
            }
        }

        public EnterChampionshipResponse enterChampionship(EnterChampionshipRequest request)
        {
            lock (this)
            {
                Tickets t = TicketsOf(request.PlayerId);
                if (t.Count == 0) return new EnterChampionshipResponse { RequestResult = false, TicketsCount = 0, NextTicketTTL = Ttl(t) };
                if (t.Count >= settings.ticketsMax) t.Next = DateTime.UtcNow.AddSeconds(settings.ticketIntervalSeconds);
                t.Count--;
                return new EnterChampionshipResponse { RequestResult = true, TicketsCount = t.Count, NextTicketTTL = Ttl(t) };
            }
        }

        public AddTicketsToPlayerResponse addTicketsToPlayer(AddTicketsToPlayerRequest request)
        {
            lock (this)
            {
                if (request.TicketsToAdd < 0) return new AddTicketsToPlayerResponse { RequestResult = false };
                TicketsOf(request.PlayerId).Count += request.TicketsToAdd;
                return new AddTicketsToPlayerResponse { RequestResult = true };
            }
        }

        // Grants queued by AddResource, handed over once.
        public AddResourceToPlayerCheckResponse addResourceToPlayerCheck(AddResourceToPlayerCheckRequest request)
        {
            lock (this)
            {
                List<AddingResource> list;
                string uuid = request.PlayerId == null ? null : request.PlayerId.Uuid;
                if (uuid == null || !resources.TryGetValue(uuid, out list)) return new AddResourceToPlayerCheckResponse { ContainsResource = false };
                resources.Remove(uuid);
                return new AddResourceToPlayerCheckResponse { ContainsResource = true, ResourceList = list };
            }
        }

        public void AddResource(string uuid, ResourceType type, int count, string comment)
        {
            lock (this)
            {
                List<AddingResource> list;
                if (!resources.TryGetValue(uuid, out list)) resources[uuid] = list = new List<AddingResource>();
                list.Add(new AddingResource { ResourceType = type, Count = count, Comment = comment });
            }
        }
    }
}
