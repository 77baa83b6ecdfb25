/*
 * A single-player selector that adds nothing to its base button.
 */
using UnityEngine;

public class VD_PlayerModeSingle : VD_PlayerMode {

}
