/// <summary>
/// Maps a base float value to a modified float for an enhancement count.
/// </summary>
public interface IEnhanceCountModifier
{
    float ModifierProperty(float _baseValue);
}
