namespace BrireBex.Core.Entity;

/// <summary>
/// Marker for a drive provider; generic drive classes are typed on it.
/// </summary>
public interface IDriveType
{
}
