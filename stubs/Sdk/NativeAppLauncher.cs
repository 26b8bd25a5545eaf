// Stand-in for the device's app launcher: no other app is installed here, so a launch never happens.
public static class NativeAppLauncher
{
	public static bool Launch(string scheme)
	{
		return false;
	}
}
