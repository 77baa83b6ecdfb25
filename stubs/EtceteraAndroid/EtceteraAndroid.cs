// Stand-in for the Android alert and review plug-in (EtceteraAndroid): no Android dialogs here.
// showAlert keeps the dialog that is open so that the start can show it and press one of its
// buttons; askForReview keeps the review request.
public class EtceteraAndroid
{
#region Properties
	public static string alertTitle;
	public static string alertMessage;
	public static string[] alertButtons;
	public static string reviewTitle;
	public static string reviewMessage;
#endregion

#region Commands
	public static void setAlertDialogTheme(int theme)
	{
	}

	public static void showAlert(string title, string message, string positiveButton)
	{
		showAlert(title, message, positiveButton, null);
	}

	public static void showAlert(string title, string message, string negativeButton, string positiveButton)
	{
		alertTitle = title;
		alertMessage = message;
		alertButtons = positiveButton == null ? new string[] { negativeButton } : new string[] { negativeButton, positiveButton };
	}

	/// <summary>
	/// Presses a button of the open dialog, which closes it and tells its listeners the button's text.
	/// </summary>
	public static void PressAlertButton(string button)
	{
		alertTitle = null;
		alertMessage = null;
		alertButtons = null;
		EtceteraAndroidManager.RaiseAlertButtonClicked(button);
	}

	public static void askForReviewSetButtonTitles(string remindMeLater, string dontAskAgain, string rateIt)
	{
	}

	public static void askForReview(int launchesUntilPrompt, int hoursUntilFirstPrompt, int hoursBetweenPrompts, string title, string message, bool isAmazonAppStore)
	{
		reviewTitle = title;
		reviewMessage = message;
	}
#endregion
}
