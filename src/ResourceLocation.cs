/// <summary>
/// Where a <see cref="ResourcePath"/> points: the built-in Resources or a downloaded asset bundle.
/// </summary>
public enum ResourceLocation
{
    Resources,
    AssetBundle
}
