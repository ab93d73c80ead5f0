/// <summary>
/// Lists four shared gear fields, numbered 0 to 3 in the declared order, so NAME is the default.
/// </summary>
public enum GEAR_COMMON_INFOR 
{ 
    NAME, 
    DESCRIPT, 
    MASS, 
    QUALITY 
}
