/*
 * Declares an empty VD_Logic subclass that adds no behaviour of its own.
 */
using UnityEngine;

public class VD_ChallengeBackground : VD_Logic {
}
