// Login, save and mail services and the support envelope.
namespace csharp com.selsario.services

// Result of login, registration and user-name calls.
enum LoginServiceResult {
    Success = 0,
    Fail = 1,
    ConnectionError = 2,
    VersionExpired = 3,
    NotCorrectUserNameOrPassword = 4,
    DublicateUserName = 5,
    BANNED = 6,
    UseConfirmedLogin = 7
}

// Result of a ping.
enum PingResult {
    SUCCESS = 0,
    FAIL = 1,
    BANNED = 2,
    USE_CONFIRM_LOGIN = 3
}

// Result of save service calls.
enum SaveServiceResult {
    Success = 0,
    Fail = 1,
    ConnectionError = 2
}

// Result of mail service calls.
enum MailServiceResult {
    Success = 0,
    Fail = 1,
    ConnectionError = 2
}

// Operation carried by a MessageWrap.
enum ServiceOpp {
    SupportRequest = 0,
    StatusCheck = 1,
    SolutionCheck = 2
}

// Ban details: date in Unix milliseconds, term in seconds (-1 = forever).
struct BanInfo {
    1: string BanDescription,
    2: i64 BanDate,
    3: i64 BanTerm
}

// Message shown once after login.
struct InGamePopup {
    1: string Header,
    2: string Body
}

// First commit (LoginServiceResponse.cs).
struct LoginServiceResponse {
    1: required LoginServiceResult LoginResult,
    2: required bool IsEmailConfirmed,
    3: string AccessToken,
    4: i64 ServerTimeStamp,
    5: string NickName,
    6: string UUID,
    7: string ConfirmedLogin,
    8: BanInfo banInfo,
    9: InGamePopup inGamePopup
}

// First commit (PingResponse.cs).
struct PingResponse {
    1: required PingResult result,
    2: string confirmedLogin,
    3: string confirmedNickName,
    4: BanInfo banInfo
}

// First commit (PullSaveResponse.cs).
struct PullSaveResponse {
    1: required SaveServiceResult Result,
    2: binary SaveData
}

// Hash of the last pushed save.
struct GetMD5Response {
    1: required SaveServiceResult Result,
    2: string MD5
}

// First commit (Message.cs).
struct Message {
    1: required string Id,
    2: string Header,
    3: string Body,
    4: i64 DateTimeStamp,
    5: bool IsReaded
}

// First commit (MessageTo.cs).
struct MessageTo {
    1: required Message Message,
    2: required string MessageReciverUserName
}

// First commit (MessageToResult.cs).
struct MessageToResult {
    1: required MailServiceResult Result,
    2: string MessageId
}

// First commit (MarkAsReadRequest.cs).
struct MarkAsReadRequest {
    1: required string AccessToken,
    2: required string MessageId
}

// First commit (MarkAsReadResponse.cs).
struct MarkAsReadResponse {
    1: required MailServiceResult Result
}

struct GetUnreadCountRequest {
    1: required string AccessToken
}

struct GetUnreadCountResponse {
    1: required MailServiceResult Result,
    2: i64 Count
}

// One page of message ids; Count is the mailbox total.
struct GetIdsRequest {
    1: required string AccessToken,
    2: required i32 Offset,
    3: required i64 Count
}

struct GetIdsResponse {
    1: required MailServiceResult Result,
    2: i64 Count,
    3: list<string> Ids
}

struct RemoveRequest {
    1: required string AccessToken,
    2: required string MessageId
}

struct RemoveResponse {
    1: required MailServiceResult Result
}

struct GetMessageFullRequest {
    1: required string AccessToken,
    2: required string MessageId
}

struct GetMessageFullResponse {
    1: required MailServiceResult Result,
    2: Message Message
}

struct SendToRequest {
    1: required string AccessToken,
    2: required list<MessageTo> MessageToList
}

struct SendToResponse {
    1: required MailServiceResult Result,
    2: list<MessageToResult> MessageToResultList
}

// Session AES key and IV sent with a solution check.
struct SessionId {
    1: required binary key,
    2: required binary iv
}

// The player's serialized save and identity, sent with support requests.
struct UserProfile {
    1: required binary save,
    2: string deviceId,
    3: string name,
    4: string socialId
}

// Championship part of a support request (no field used by the client).
struct SupportChampionship {
}

// First commit (MessageWrap.cs).
struct MessageWrap {
    1: required binary uid,
    2: required ServiceOpp opp,
    3: string requestUid,
    4: SessionId session,
    5: UserProfile profile,
    6: i32 env,
    7: SupportChampionship supportChampionship
}

// Login over TCP (binary protocol; PingV2 pings the connection's session) or HTTP (JSON).
service LoginService {
    LoginServiceResponse Login(1: string userName, 2: string password, 3: i64 clientVersion),
    LoginServiceResponse Registration(1: string userName, 2: string password, 3: i64 clientVersion, 4: string nickName),
    LoginServiceResponse ChangeUserNameOrPassword(1: string newUserName, 2: string newPassword, 3: string lastPassword, 4: string nickName, 5: string accessToken),
    LoginServiceResponse ReserveUserName(1: string userName, 2: string password),
    LoginServiceResponse ReleaseUserName(1: string userName, 2: string password),
    PingResponse PingV2(),
    bool PingHTTP(1: string accessToken),
    PingResponse PingHTTPV2(1: string accessToken)
}

// Cloud save.
service SaveService {
    SaveServiceResult PushSaveData(1: binary saveData, 2: string accessToken),
    PullSaveResponse PullSaveData(1: string accessToken),
    GetMD5Response GetMD5LastSave(1: string accessToken)
}

// Mailbox.
service MailService {
    GetUnreadCountResponse GetUnreadCount(1: GetUnreadCountRequest request),
    GetIdsResponse GetIds(1: GetIdsRequest request),
    MarkAsReadResponse MarkAsRead(1: MarkAsReadRequest request),
    RemoveResponse Remove(1: RemoveRequest request),
    GetMessageFullResponse GetMessageFull(1: GetMessageFullRequest request),
    SendToResponse SendTo(1: SendToRequest request)
}
