/// <summary>
/// The project's Unity layer indices (not bit masks): cast to int and compared with or assigned
/// to GameObject.layer.
/// </summary>
public enum LayerBitMask
{
    Sidekick = 8,
    FinalBoss = 9
}
