global using eAbilityType = TorbeLor.eEffectType;
global using E_BattleType = BattleMgr.BattleType;

// Stand-ins for the game's own namespaces and classes that files only import (their sources are lost; nothing in them is used), plus the aliases the code names.
namespace IVData { internal class IVDataPlaceholder { } }
namespace EXPTableEnum { internal class EXPTableEnumPlaceholder { } }
namespace DataFormat { internal class DataFormatPlaceholder { } }
namespace Define { internal class DefinePlaceholder { } }
namespace InGame.DefineData { internal class InGameDefineDataPlaceholder { } }
namespace InGame.Data { internal class InGameDataPlaceholder { } }
namespace IntegralVersionAData { internal class IntegralVersionADataPlaceholder { } }
namespace IVServerEventFormat { internal class IVServerEventFormatPlaceholder { } }
namespace Brasanix { internal class BrasanixPlaceholder { } }
namespace Refactor.Enum { public enum EventType { } }

// BuffMgr reads DefineData.TorbeLor.dConst.RateMax: the same constants as TorbeLor.dConst.
namespace DefineData.TorbeLor { public class dConst : global::TorbeLor.dConst { } }

// Targets of `using static` (BattleMgr.Damage.cs).
public static class BattleFixed { }
public static class AnimeDefine { }
public static class UI_BattleLobby { }
public static class UserData { }
