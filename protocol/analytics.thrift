// Spend and payment statistics kept in the player's profile.
namespace csharp com.selsario.analytics

// Amount spent for one spend type.
struct SpendInfo {
    1: required i32 SpendType,
    2: required i32 Amount
}

// Payment counters; dates in Unix milliseconds.
struct BasePaymentInfo {
    1: i64 Pay_date,
    2: i32 Pay_number,
    3: double Pay_amount,
    4: i64 First_pay_date,
    5: i32 First_pay_session,
    6: i32 First_pay_ingametime,
    7: string First_pay_screen,
    8: string First_pay_product
}

// Currency received in game and bought.
struct CurrencyTotal {
    1: i32 Received,
    2: i32 Bought
}

// Spend lists and totals per currency.
struct ExtProfile {
    1: list<SpendInfo> Spend_premium,
    2: list<SpendInfo> Spend_common,
    3: CurrencyTotal Total_premium,
    4: CurrencyTotal Total_common
}

// The profile's analytics part (NetworkModel.Profile.Analytics).
struct ProfileAnalytics {
    1: ExtProfile ExtProfile,
    2: BasePaymentInfo PaymentBase
}
