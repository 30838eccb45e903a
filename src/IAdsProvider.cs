/// <summary>
/// An ad network the game can show ads from (see <see cref="TapjoyAdapter"/>).
/// </summary>
public interface IAdsProvider
{
}
