// Stand-in for the Android alert and review plug-in (EtceteraAndroid): the event a dialog's
// button raises.
using System;

public class EtceteraAndroidManager
{
	public static event Action<string> alertButtonClickedEvent;

#region Commands
	public static void ReInitialize()
	{
	}

	internal static void RaiseAlertButtonClicked(string button)
	{
		if (alertButtonClickedEvent != null) alertButtonClickedEvent(button);
	}
#endregion
}
