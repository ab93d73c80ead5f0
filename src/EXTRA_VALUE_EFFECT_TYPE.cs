/// <summary>
/// Lists two effect kinds, PLUS and MUL; PLUS is 0, so an unset field holds PLUS.
/// </summary>
public enum EXTRA_VALUE_EFFECT_TYPE
{
    PLUS,
    MUL,
}
