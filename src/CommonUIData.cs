/// <summary>
/// Groups a name with five description strings and no numeric stats, so it carries text only.
/// </summary>
public struct CommonUIData
{
    public string Name;
    public string Description;
    public string AbilityDescription;
    public string AbilityDescriptionUp1;
    public string AbilityDescriptionUp2;
    public string PerPointAbUpDesc;
}
