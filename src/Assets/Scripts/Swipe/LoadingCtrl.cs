/// <summary>
/// ロード画面のゲージ.
/// </summary>
public static class LoadingCtrl
{
    /// <summary>
    /// Only SetGage can change this value.
    /// </summary>
    public static float Gage { get; private set; }

    public static void SetGage(float gage)
    {
        // Stored as given, without clamping.
        Gage = gage;
    }
}
