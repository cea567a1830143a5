/// <summary>
/// Internal tween commands Activate, Stop, Pause and Play, numbered 0 to 3.
/// </summary>
internal enum TweenFloatyManipulatorType
{
    Activate,
    Stop,
    Pause,
    Play
}
