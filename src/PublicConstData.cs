/// <summary>
/// 公共常量：碰撞检测用的层级号
/// </summary>
public static class PublicConstData
{
    /// <summary>
    /// Each value has to match a layer index in the project's layer settings.
    /// </summary>
    public enum SearchLayerType
    {
        EnermyPro = 8,
        Player = 10,
        BasePoint = 19,
    }
}
