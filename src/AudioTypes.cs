/// <summary>
/// Sound cues are numbered implicitly from zero in declaration order, so inserting one shifts every
/// later value.
/// </summary>
public enum AudioTypes
{
    Explosion,
    HappySuccess,
    MenuButtonDown,
    MenuButtonUp,
    MenuScroll,
    Popup,
    RopeFling,
    RubyCollect,
    Tick,
    Tock,
    LevelUp,
    DailyClaim,
    DailyCarUnlock,
    UnlockCar,
    RubyBonus,
    Error,
    SlideOpen,
    LightningShock,
    VIPActivate,
    GameEnd
}
