/*
 * A two-player selector that adds nothing to its base button.
 */
using UnityEngine;

public class VD_PlayerModeTwo : VD_PlayerMode {
	
}
