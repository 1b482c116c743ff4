/// <summary>
/// Runs a platform update from a given download URL.
/// </summary>
public interface IPlatformUpdate
{
	void DoPlatformUpdate(string downLoadURL);
}
