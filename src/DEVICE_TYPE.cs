/// <summary>
/// Lists two device kinds; with no explicit values XBOX is 0 and NS is 1, so XBOX is the default.
/// </summary>
public enum DEVICE_TYPE
{
    XBOX,
    NS,
}
