// Types shared by the game's protocols.
namespace csharp com.cyrevex.dragracing.protocol.common

// Car class; the client maps value n to its own class 10 + n.
enum CarClass {
    Chapter1 = 1,
    Chapter2 = 2,
    Chapter3 = 3,
    Chapter4 = 4,
    Chapter5 = 5,
    Chapter6 = 6
}
