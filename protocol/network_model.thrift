// Save model: the player's profile, cars and cloud save, as the game scripts use them.
namespace csharp NetworkModel

include "analytics.thrift"

// One decal on a car; angle x90, scale/x/y x1000 packed into shorts, colour bytes as sbyte.
struct Decal {
  1: i16 shortDecalId,
  2: i16 angle,
  3: i16 scale,
  4: i16 x,
  5: i16 y,
  6: bool flipped,
  7: byte r,
  8: byte g,
  9: byte b
}

// Custom decal design of a car, one list per view.
struct DecalLayers {
  1: list<Decal> leftLayer,
  2: list<Decal> rightLayer,
  3: list<Decal> topLayer
}

// Paint preset a car was customised from; ctor (paintId, wheelPaintId, decalSetId, originalPresetId).
struct CustomPaintInfo {
  1: required i32 paintId,
  2: required i32 wheelPaintId,
  3: required i32 decalSetId,
  4: required i32 originalPresetId,
  5: bool needGenerateThumbnail
}

// Custom wheel paint of a car.
struct WheelPaint {
  1: i32 rimId
}

// Installed upgrades of a car: the race modification and the grade of each category's part
// (UpgradeData2.UpgradeGrade by UpgradeData2.UpgradeCategory).
struct Upgrades {
  1: bool raceMod,
  2: list<i32> parts
}

// Drag times of a car for one distance, one per time type.
struct DragTime {
  1: list<double> typeTime
}

// An owned car.
struct Car {
  1: string model,
  2: i32 paintId,
  3: double rating,
  4: Upgrades upgrades,
  5: list<DragTime> dragTimes,
  6: CustomPaintInfo customPresetInfo,
  7: DecalLayers customDecals,
  8: WheelPaint customWheelPaint
}

// Opponent card of a team/tournament race; all-args ctor. Fields 3, 4, 5, 7, 9, 10 are only passed
// as constants by the callers, so their names are not fixed by them.
struct TournamentOpponent {
  1: required string car,
  2: required string name,
  3: required bool isBot,
  4: required bool isFriend,
  5: required i32 wins,
  6: required double fakeRating,
  7: required Upgrades upgrades,
  8: required i32 paintId,
  9: required i32 level,
  10: required i32 score,
  11: required i32 carClass
}

// Per-level race statistics, keyed by level name in Profile.stats.
struct LevelStats {
  1: string levelName,
  2: bool isWon,
  3: i32 winCount,
  4: double moneySpended
}

// Per-tournament progress, keyed by tournament name in Profile.tournaments.
struct TournamentStats {
  1: i32 wins
}

// Payloads of a bought virtual good; ctor (id, payloads).
struct VirtualGood {
  1: required string id,
  2: required list<string> payloads
}

// Championship state kept in the profile.
struct ChampionshipResultInfo {
  1: binary champID,
  2: i32 currentAnnounceDay,
  3: bool isShowedAnnounceBeforeChampionship,
  4: list<i32> rankInPercentList,
  5: i32 ironCrates,
  6: i32 platinumCrates
}

// Daily race state.
struct DailyRaceInfo {
  1: bool activated
}

// Online ladder state.
struct OnlineLadderInfo {
  1: i32 possibleDailyReward
}

// Workshop progress; present once the workshop has started.
struct WorkshopInfo {
}

// Progress flags and counters.
struct ProgressEvents {
  1: list<i32> tutorial,
  2: i32 lastTutorEvent,
  3: ChampionshipResultInfo champResult,
  4: bool isRecieveGSBonus,
  5: bool kristiCarOwned,
  6: i32 sessions,
  7: double ingameTime,
  8: i32 purchaseNumber,
  9: map<string, VirtualGood> virtualGoods,
  10: map<string, bool> careerProCollectedRewards,
  11: DailyRaceInfo dailyRace,
  12: OnlineLadderInfo onlineLadder,
  13: WorkshopInfo workshop
}

// Daily quest rewards.
struct DailyQuest {
  1: i32 platinumCrates
}

// Career state.
struct CareerData {
  1: list<string> tipsShowed,
  2: map<string, i32> streetRaceStages,
  3: DailyQuest dailyQuest
}

// Account flags.
struct AccountInfo {
  1: bool connectToGooglePlus,
  2: bool firstTimeGooglePlayLoginTried,
  3: i32 currencyConversion,
  4: bool iLocked
}

// Save identity and format version.
struct VersionInfo {
  1: string uniqSaveId,
  2: string onlineUid,
  3: i32 saverVersion
}

// Support request state (RequestTime in DateTime ticks).
struct ServiceData {
  1: string requestId,
  2: i64 requestTime,
  3: bool profileCheck,
  4: bool adIdRegistred
}

// Sound options.
struct Options {
  1: bool musicEnabled,
  2: bool soundEnabled
}

// An upgrade card the player holds (car class, upgrade category, grade as their enum ints).
struct UpgradeCard {
  1: i32 carClass,
  2: i32 category,
  3: i32 grade
}

// Inventory.
struct Inventory {
  1: i32 additionalGasSlots,
  2: list<UpgradeCard> upgradeCards
}

// The player's profile.
struct Profile {
  1: list<Car> cars,
  2: string currentCar,
  3: ProgressEvents progressEvents,
  4: CareerData careerData,
  5: map<string, LevelStats> stats,
  6: map<string, TournamentStats> tournaments,
  7: AccountInfo account,
  8: VersionInfo version,
  9: ServiceData serviceData,
  10: Options options,
  11: Inventory inventory,
  12: analytics.ProfileAnalytics analytics,
  13: i32 langSelected,
  14: string timeStamp
}

// Cloud save; ctor (deviceId, commonMoney, premiumMoney, profile).
struct GoogleSave {
  1: required string deviceId,
  2: required double commonMoney,
  3: required double premiumMoney,
  4: required Profile profile,
  5: double premiumMoney_bought,
  6: double commonMoney_bought
}

// Older cloud save format (integer balances); read when GoogleSave fails to read.
struct GoogleSaveLegacy {
  1: required string deviceId,
  2: required i32 commonMoney,
  3: required i32 premiumMoney,
  4: required Profile profile
}
