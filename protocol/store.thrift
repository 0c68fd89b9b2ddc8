// Store service: WebGL purchases and market items, and app-store purchase logs.
namespace csharp com.cyrevex.dragracing.protocol.store

// Status of a WebGL store call or of one purchased item.
enum WebGlStoreStatus {
    SUCCESS = 0,
    FAIL = 1
}

// Result of logging an app-store purchase.
enum LogPurchaseResult {
    SUCCESS = 0,
    FAIL = 1
}

struct WebGlStoreGetPurchaseUrlRequest {
    1: string UserUUID,
    2: string ItemStoreId,
    3: string Payload
}

struct WebGlStoreGetPurchaseUrlResponse {
    1: WebGlStoreStatus Status,
    2: string PurchaseUrl
}

// A store item id.
struct WebGlStoreItemInfo {
    1: string ItemStoreId
}

// A purchased item waiting to be given, with the payload of its purchase.
struct WebGlStoreItemInfoWithStatus {
    1: WebGlStoreStatus Status,
    2: WebGlStoreItemInfo ItemStoreInfo,
    3: string Payload
}

struct WebGlStoreGetWaitedPurchasesRequest {
    1: string UserUUID
}

struct WebGlStoreGetWaitedPurchasesResponse {
    1: WebGlStoreStatus Status,
    2: list<WebGlStoreItemInfoWithStatus> ItemsStoreInfoList
}

// A market item as the WebGL store sells it.
struct WebGlStoreMarketItem {
    1: string ProductId,
    2: double Price,
    3: string MarketCurrencyCode,
    4: string MarketDescription,
    5: string MarketPriceAndCurrency,
    6: i64 MarketPriceMicros,
    7: string MarketTitle
}

struct WebGlStoreMarketGetItemListRequest {
}

struct WebGlStoreMarketGetItemListResponse {
    1: WebGlStoreStatus Status,
    2: list<WebGlStoreMarketItem> MarketItemList
}

// Date is in Unix milliseconds.
struct LogGooglePlayPurchaseRequest {
    1: string AppBundle,
    2: i64 Date,
    3: string ProductId,
    4: string Uuid,
    5: string PurchaseToken
}

struct LogGooglePlayPurchaseResponse {
    1: LogPurchaseResult Result
}

struct LogIOSPurchaseRequest {
    1: string AppBundle,
    2: i64 Date,
    3: string ProductId,
    4: string Uuid,
    5: string ReceiptData
}

struct LogIOSPurchaseResponse {
    1: LogPurchaseResult Result
}

struct LogGameKitPurchaseRequest {
    1: string AppBundle,
    2: i64 Date,
    3: string ProductId,
    4: string Uuid,
    5: string Receipt
}

struct LogGameKitPurchaseResponse {
    1: LogPurchaseResult Result
}

service StoreService {
    WebGlStoreGetPurchaseUrlResponse getWebGlPurchaseUrl(1: WebGlStoreGetPurchaseUrlRequest request),
    WebGlStoreGetWaitedPurchasesResponse getWebGlWaitedPurchases(1: WebGlStoreGetWaitedPurchasesRequest request),
    WebGlStoreMarketGetItemListResponse getWebGlMarketItemList(1: WebGlStoreMarketGetItemListRequest request),
    LogGooglePlayPurchaseResponse logGooglePlayPurchase(1: LogGooglePlayPurchaseRequest request),
    LogIOSPurchaseResponse logIOSPurchase(1: LogIOSPurchaseRequest request),
    LogGameKitPurchaseResponse logGameKitPurchase(1: LogGameKitPurchaseRequest request)
}
