/// <summary>
/// The game's sound-effect names: SoundMgr plays sfx[(int)name], so the inspector array follows this order.
/// </summary>
public enum SoundName
{
    BtnPress = 0,
    GetGoods,
    ReinforceSuccess,
    ReinforceFailed,
    SummonBoss,
    none
}
