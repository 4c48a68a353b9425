/// <summary>
/// The steps a boss phase is made of (see Boss.cs).
/// </summary>
public enum ActionType
{
    FlyByPath,
    FlyByPathAndShoot4,
    FlyByPathAndShoot4Fast,
    SmallWait,
    Attack01,
    Attack02,
    NextPhase
}
