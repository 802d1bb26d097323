/// <summary>
/// Settings shared by every scene.
/// </summary>
public static class GlobalDefine
{
    /// <summary>
    /// Sound switch set by the app (RepMusicPlay "musicon"): 1 on, 0 off. It is also used as the
    /// voice volume. Starts on.
    /// </summary>
    public static int mAudioPower = 1;
}
