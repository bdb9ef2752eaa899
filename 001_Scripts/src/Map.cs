/*
 * Wraps engine-side map calls in static methods and tracks the current map name in _current. Load
 * records the name itself, and LoadNextMap reads the name back from the engine after loading.
 * Reload and LoadMainMenu leave _current unchanged.
 */
using System.Linq;
using System.Runtime.CompilerServices;

public class Map
{
	#region Function Call from C++
	[MethodImpl(MethodImplOptions.InternalCall)]
	static extern string[] Internal_MapAllStrings();
	[MethodImpl(MethodImplOptions.InternalCall)]
	static extern string[] Internal_MapAllSceneStrings();
	[MethodImpl(MethodImplOptions.InternalCall)]
	static extern void Internal_MapLoad(string mapname);
	[MethodImpl(MethodImplOptions.InternalCall)]
	static extern void Internal_MapLoadMainMenu();
	[MethodImpl(MethodImplOptions.InternalCall)]
	static extern void Internal_MapQuit();
	[MethodImpl(MethodImplOptions.InternalCall)]
	static extern string Internal_Internal_GetCurrentMapName();
	#endregion

	public static string _current = null;

	public static void Load(string name)
	{
		_current = name;
		Internal_MapLoad(name);
	}
	public static void LoadNextMap()
	{
		// A single space is passed instead of a name, so _current comes from the engine afterwards
		// and not from the argument.
		Internal_MapLoad(" ");
		_current = GetCurrentMapName();
	}
	public static void LoadMainMenu()
	{
		// Applies the stored volume again before the menu loads.
		Audio.SetVolume(Audio.CurrentVolume);
		Internal_MapLoadMainMenu();
	}
	public static void Quit()
	{
		Internal_MapQuit();
	}
	public static string[] GetAllMapString()
	{
		return Internal_MapAllStrings();
	}
	public static string[] GetAllMapSceneString()
	{
		return Internal_MapAllSceneStrings();
	}
	public static void Reload()
	{
		Internal_MapLoad("-");
	}
	public static string GetCurrentMapName()
	{
		return Internal_Internal_GetCurrentMapName();
	}
}
