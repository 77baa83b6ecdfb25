/*
 * Wraps a Unity TouchScreenKeyboard for typing text. Show opens the keyboard and records an
 * optional length cap. UpdateKeyboardInput is polled to copy the keyboard text into a cached
 * string, stripping newline characters and enforcing the cap, and GetInput returns that cached
 * string. isActive is set by Show and cleared by Hide or once the keyboard reports done. Show must
 * run before UpdateKeyboardInput or FinishedReadingInput, because both read the keyboard without a
 * null check.
 */
using UnityEngine;
using System;

public class VD_KeyboardInput
{
    TouchScreenKeyboard iphoneKeyboard;
    /// <summary>
    /// Cleaned copy of the keyboard text. It is only replaced by UpdateKeyboardInput and cleared by
    /// Reset.
    /// </summary>
    string keyboardInput;

    VD_InputManager inputManager;
    VD_MenuManager menuManager;

    int maxNumberOfCharacters;
    bool isMaxNumberOfCharactersActivated;

    bool isActive;

    public VD_KeyboardInput () {
    }

    public void Initialize (VD_InputManager im, VD_MenuManager mm)
    {
        inputManager = im;
        menuManager = mm;

        isActive = false;
    }

    public void Reset ()
    {
        // Both the cached string and the on-screen text are cleared, so the next
        // UpdateKeyboardInput starts empty instead of re-reading old text.
        keyboardInput = string.Empty;
        if (iphoneKeyboard != null)
        {
            iphoneKeyboard.text = string.Empty;
        }
    }

    public bool IsActive ()
    {
        return isActive;
    }

	public void Show (bool maxNumberOfCharactersActivated, int maxNumber)
	{
        isMaxNumberOfCharactersActivated = maxNumberOfCharactersActivated;
        maxNumberOfCharacters = maxNumber;

        // Opens with empty initial text and the default layout, with the autocorrection,
        // multiline, secure and alert flags off and "Profile Name" as placeholder.
        iphoneKeyboard = TouchScreenKeyboard.Open (string.Empty,
                                                   TouchScreenKeyboardType.Default,
                                                   false,
                                                   false,
                                                   false,
                                                   false,
                                                   "Profile Name");
        isActive = true;
    }
	
	public void Hide ()
	{
        if (iphoneKeyboard != null)
        {
            iphoneKeyboard.active = false;
        }
        isActive = false;
    }
	
    public string GetInput ()
    {
        return keyboardInput;
    }

    public bool FinishedReadingInput ()
    {
        return iphoneKeyboard.done;
    }

    public bool WasCancelled ()
    {
        if (iphoneKeyboard == null)
        {
            return false;
        }
        else
        {
            return iphoneKeyboard.wasCanceled;
        }
    }

	public void UpdateKeyboardInput ()
	{
        string keyboardText = iphoneKeyboard.text;
        string newKeyboardInput = string.Empty;

        //Remove new line character if the keyboard is pushed using the "Ok" instead of the "Done"
        for (int i = 0; i < keyboardText.Length; i++)
        {
            string inputCharacter = keyboardText.Substring(i, 1);
            // Compares one character at a time against Environment.NewLine.
            if (inputCharacter != Environment.NewLine)
            {
                newKeyboardInput += inputCharacter;
            }
        }

        keyboardInput = newKeyboardInput;
        CheckMaxNumberOfCharacters();

        // isActive stays true while the user types and turns false on the first update after the
        // keyboard reports done.
        isActive = !FinishedReadingInput();
    }

    /// <summary>
    /// Example: with a cap of 8 and input "ABCDEFGHIJ", the input becomes "ABCDEFGH". Writing it
    /// back to the keyboard keeps the displayed text in step, so the extra characters are not read
    /// again on the next update.
    /// </summary>
    public void CheckMaxNumberOfCharacters ()
    {
        if (isMaxNumberOfCharactersActivated)
        {
            if (keyboardInput.Length > maxNumberOfCharacters)
            {
                keyboardInput = keyboardInput.Substring(0, maxNumberOfCharacters);
                iphoneKeyboard.text = keyboardInput;
            }
        }
    }

    
}
