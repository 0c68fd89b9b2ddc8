// Championship service: status, races, tickets, leaderboard, lottery and account helpers.
include "common.thrift"

namespace csharp com.cyrevex.dragracing.protocol.championship

// Booster ids; the client casts them to and from BoosterData.Type, so the values match it.
enum BoosterType {
  Nitromethane = 0,
  VPBooster = 1
}

// Car class of a championship race; the client casts it to and from InfoCarData.CarClass
// (common.CarClass N is client class N + 10).
enum ChampionshipCarClass {
  Chapter1 = 11,
  Chapter2 = 12,
  Chapter3 = 13,
  Chapter4 = 14,
  Chapter5 = 15,
  Chapter6 = 16
}

// Currency of a resource the server grants.
enum ResourceType {
  HARD = 0,
  SOFT = 1
}

enum DeviceCodeActivationResult {
  SUCCESS = 0,
  ERROR = 1,
  CODE_NOT_EXIST = 2,
  CODE_ALLREADY_ACTIVATE = 3
}

enum PasswordRestoreResult {
  SUCCESS = 0,
  USER_IS_NOT_EXISTS = 1
}

enum SendLoginToConfirmResult {
  SUCCESS = 0,
  ALREADY_REGISTERED = 1,
  WAIT_CONFIRM = 2
}

// Failure reported by the championship server.
exception ServiceException {
}

// Who is asking.
struct PlayerId {
  1: string uuid,
  2: string name
}

// One championship day: the class and cars that earn a bonus that day.
struct ChampionshipDay {
  1: common.CarClass bonusCarClass,
  2: list<string> bonusCars
}

// Prize for a rank band (RankInPercent) or the prize a finished championship gave the player.
struct ChampionshipPrize {
  1: i32 rankInPercent,
  2: string car,
  3: i32 ironCrates,
  4: i32 platinumCrates,
  5: i32 nextChampionshipScoreBoostInPercent,
  6: i32 cash,
  7: i32 gold,
  8: bool isLotteryWinner
}

// The running (or next) championship and the player's place in it.
struct ChampionshipStatus {
  1: binary id,
  2: i32 day,
  3: list<ChampionshipDay> days,
  4: string url,
  5: list<ChampionshipPrize> prizes,
  6: i32 dayEndsInSeconds,
  7: i32 championshipEndsInSeconds,
  8: i32 startsInSeconds,
  9: i32 rank,
  10: i32 score,
  11: i32 participants,
  12: binary lastChampionshipId
}

// A winner row of a finished championship.
struct ChampionshipWinner {
  1: string name,
  2: i32 gold
}

// A finished championship: the player's rank and prize, the winners; dates are Java timestamps (ms).
struct ChampionshipResult {
  1: binary id,
  2: ChampionshipPrize prize,
  3: i32 participants,
  4: i32 rank,
  5: list<ChampionshipWinner> winnersByRace,
  6: list<ChampionshipWinner> winnersByLottery,
  7: i64 startDate,
  8: i64 endDate
}

struct ChampionshipStatusRequest {
  1: PlayerId playerId
}

struct ChampionshipStatusResponse {
  1: ChampionshipStatus status,
  2: ChampionshipResult lastResult,
  3: ChampionshipResult lastLastResult,
  4: bool isHaveQueuedChampionships
}

// One race driven in the championship.
struct ChampionshipRaceRequest {
  1: binary requestId,
  2: binary championshipId,
  3: i32 championshipDay,
  4: PlayerId playerId,
  5: i32 raceNumber,
  6: i32 opponentCarRating,
  7: string carId,
  8: bool raceCar,
  9: ChampionshipCarClass carClass,
  10: i32 carRank,
  11: list<BoosterType> boosters,
  12: bool purchasedBooster,
  13: bool isRaceWin
}

struct ChampionshipRaceResponse {
  1: i32 participants,
  2: i32 rank,
  3: i32 rankEarned,
  4: i32 scoreTotal,
  5: i32 scoreEearnedWithBonus,
  6: i32 bonusPurchasedBoosterInPercent
}

// Boosters bought after the race with the same RequestId.
struct ChampionshipBonusRequest {
  1: binary requestId,
  2: PlayerId playerId,
  3: binary championshipId,
  4: list<BoosterType> boosters
}

struct ChampionshipBonusResponse {
  1: i32 participants,
  2: i32 rank,
  3: i32 scoreTotal,
  4: i32 bonusPurchasedBoosterInPercent
}

struct BigPrizeStatusResponse {
  1: double totalDistanceKm,
  2: bool isEnable
}

struct LotteryRequest {
  1: PlayerId playerId
}

// The player's lottery standing; WinChance is a fraction (0.0123 = 1.23%).
struct LotteryResponse {
  1: i32 rank,
  2: i32 raceCount,
  3: i32 raceTotalCount,
  4: double winChance,
  5: i32 realCash
}

struct DeviceCodeActivationRequest {
  1: required string code,
  2: required string userId
}

struct DeviceCodeActivationResponse {
  1: DeviceCodeActivationResult result
}

struct GetExtraBonusOnStartRequest {
  1: PlayerId playerId
}

struct GetExtraBonusOnStartResponse {
}

struct ChampionshipStartNewStageRequest {
  1: PlayerId playerId,
  2: binary championshipId
}

struct ChampionshipStartNewStageResponse {
}

// A leaderboard row.
struct ChampionshipLeaderboardPlayerInfo {
  1: string nickName,
  2: i32 rank,
  3: i32 victoryPoints,
  4: ChampionshipCarClass carClass,
  5: i32 carRank,
  6: list<BoosterType> boosters
}

struct ChampionshipLeaderboardRequest {
  1: binary championshipId,
  2: i32 offset,
  3: i32 count
}

struct ChampionshipLeaderboardResponse {
  1: list<ChampionshipLeaderboardPlayerInfo> playerInfoList
}

struct ChampionshipLeaderboardGetPlayerRequest {
  1: binary championshipId,
  2: PlayerId playerId
}

struct ChampionshipLeaderboardGetPlayerResponse {
  1: ChampionshipLeaderboardPlayerInfo playerInfo
}

struct PasswordRestoreRequest {
  1: string email
}

struct PasswordRestoreResponse {
  1: PasswordRestoreResult result
}

// Binds a temporary login to an e-mail login once the e-mail is confirmed.
struct SendLoginToConfirmRequest {
  1: string tempLogin,
  2: string login,
  3: string loginPassHash,
  4: string userName
}

struct SendLoginToConfirmResponse {
  1: SendLoginToConfirmResult result
}

struct ChampionshipTicketsStatusRequest {
  1: PlayerId playerId
}

// NextTicketTTL: milliseconds until the next free ticket.
struct ChampionshipTicketsStatusResponse {
  1: bool requestResult,
  2: i32 ticketsCount,
  3: i64 nextTicketTTL
}

struct EnterChampionshipRequest {
  1: PlayerId playerId
}

struct EnterChampionshipResponse {
  1: bool requestResult,
  2: i32 ticketsCount,
  3: i64 nextTicketTTL
}

struct AddTicketsToPlayerRequest {
  1: PlayerId playerId,
  2: i32 ticketsToAdd
}

struct AddTicketsToPlayerResponse {
  1: bool requestResult
}

struct AddResourceToPlayerCheckRequest {
  1: PlayerId playerId
}

// A grant of currency, with the text shown to the player.
struct AddingResource {
  1: ResourceType resourceType,
  2: i32 count,
  3: string comment
}

struct AddResourceToPlayerCheckResponse {
  1: bool containsResource,
  2: list<AddingResource> resourceList
}

service ChampionshipService {
  ChampionshipStatusResponse status(1: ChampionshipStatusRequest request) throws (1: ServiceException ex),
  ChampionshipRaceResponse race(1: ChampionshipRaceRequest request) throws (1: ServiceException ex),
  ChampionshipBonusResponse bonus(1: ChampionshipBonusRequest request) throws (1: ServiceException ex),
  BigPrizeStatusResponse bigPrize() throws (1: ServiceException ex),
  LotteryResponse lottery(1: LotteryRequest request) throws (1: ServiceException ex),
  DeviceCodeActivationResponse activateDeviceCode(1: DeviceCodeActivationRequest request) throws (1: ServiceException ex),
  GetExtraBonusOnStartResponse checkExtraBonus(1: GetExtraBonusOnStartRequest request) throws (1: ServiceException ex),
  ChampionshipStartNewStageResponse startNewStage(1: ChampionshipStartNewStageRequest request) throws (1: ServiceException ex),
  ChampionshipLeaderboardResponse leaderboard(1: ChampionshipLeaderboardRequest request) throws (1: ServiceException ex),
  ChampionshipLeaderboardGetPlayerResponse leaderboardPlayer(1: ChampionshipLeaderboardGetPlayerRequest request) throws (1: ServiceException ex),
  PasswordRestoreResponse passwordRestore(1: PasswordRestoreRequest request) throws (1: ServiceException ex),
  SendLoginToConfirmResponse sendLoginToConfirm(1: SendLoginToConfirmRequest request) throws (1: ServiceException ex),
  ChampionshipTicketsStatusResponse championshipTicketsStatus(1: ChampionshipTicketsStatusRequest request) throws (1: ServiceException ex),
  EnterChampionshipResponse enterChampionship(1: EnterChampionshipRequest request) throws (1: ServiceException ex),
  AddTicketsToPlayerResponse addTicketsToPlayer(1: AddTicketsToPlayerRequest request) throws (1: ServiceException ex),
  AddResourceToPlayerCheckResponse addResourceToPlayerCheck(1: AddResourceToPlayerCheckRequest request) throws (1: ServiceException ex)
}
