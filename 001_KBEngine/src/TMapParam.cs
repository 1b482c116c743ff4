/// <summary>
/// Index into KBEngine.Avatar.MapParamArray, the parameters of the illusory map.
/// </summary>
public enum TMapParam
{
    MapType = 0,
}
