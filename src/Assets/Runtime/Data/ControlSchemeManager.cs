/*
 * Keeps the chosen control scheme and the side input speed in PlayerPrefs. The scheme name is read
 * through GetString, which stores DefaultDrag on first read. IsDrag caches whether that name
 * equals DefaultDrag; only the static constructor and SetScheme refresh it, so writing the key by
 * other means leaves it stale.
 */
using UnityEngine;
using Assets.Scripts.Player;
 
namespace Assets.Runtime.Data
{
public static class ControlSchemeManager 
{
	// Fields

	public const string SchemeNameKey		=	"ControlScheme";
	public const string DefaultDragKey		=	"DefaultDrag";
	public const string SideInputKey		=	"SideInput";

	public const string SideInputTypeKey	=	"SideInputType";
	public const string SideInputSpeedKey	=	"SideInputSpeed";

	public static bool IsDrag;

	static ControlSchemeManager()
	{
		IsDrag = true;
		IsDrag = IsDefaultDrag();
	}

	public static bool IsDefaultDrag()
	{
		return (GetString() == DefaultDragKey);
	}

	public static bool IsSideInput()
	{
		return (GetString() == SideInputKey);
	}

	public static void SetScheme(string scheme_name)
	{
		PlayerPrefs.SetString(SchemeNameKey, scheme_name);
		IsDrag = IsDefaultDrag();
	}

	public static void UpdateSideSpeedFromButton(string value_string)
	{
		float value;
		bool	res = float.TryParse(value_string, out value);
		// Text that does not parse as a float is ignored.
		if (res)
			UpdateSideSpeed (value);
	}

	public static void UpdateSideSpeed(float value)
	{
		PlayerPrefs.SetFloat(SideInputSpeedKey, value);
		// Applies the speed to the first PlayerInputButtons found in the scene, not only to
		// storage.
		Object.FindObjectOfType<PlayerInputButtons>().Speed = value;
	}

	public static float GetSideInputSpeed()
	{
		// Defaults to 0.5 on first read, written back so later reads agree.
		if (!PlayerPrefs.HasKey(SideInputSpeedKey))
		{
			PlayerPrefs.SetFloat(SideInputSpeedKey, 0.5f);
		}
		return PlayerPrefs.GetFloat(SideInputSpeedKey);
	}

	public static string GetString()
	{
		if(!PlayerPrefs.HasKey(SchemeNameKey))
		{
			PlayerPrefs.SetString(SchemeNameKey, DefaultDragKey);
		}
		return PlayerPrefs.GetString(SchemeNameKey);
	}
}
}
