// Support service answers and the fixes (solutions) support sends back.
namespace csharp NetworkModel.Support

include "network_model.thrift"

// Answer to a support/status request; solution is the encrypted, compact-serialised Solution.
struct SupportRequestAnswer {
  1: string uid,
  2: binary solution
}

// A car to add to the profile.
struct CarFix {
  1: string model,
  2: bool race
}

// An upgrade card to add (class, category and grade as their int values).
struct UpgradeFix {
  1: i32 cls,
  2: i32 category,
  3: i32 grade
}

// One fix; each part applies when set.
struct SolutionAction {
  1: CarFix addCar,
  2: string delCar,
  3: UpgradeFix upgrade,
  4: i32 premiumDelta,
  5: i32 commonDelta,
  6: bool iLocked
}

// A solution for a support request: a whole save to restore, or a list of fixes.
struct Solution {
  1: string requestUid,
  2: bool forced,
  3: network_model.GoogleSave profile,
  4: list<SolutionAction> actions
}
