/*
 * Names twelve screen transitions with explicit values from zero to eleven, so each number always
 * maps to the same transition.
 */
using UnityEngine;
using UnityEngine.UI;

public enum Transitions { fadeInTransition = 0, fadeOutTransition = 1,
    slideInFromRightTransition = 2, slideInFromLeftTransition = 3,
    slideOutToRightTransition = 4, slideOutToLeftTransition = 5,
    slideUpTransition = 6, slideDownTransition = 7, flipHTransition = 8,
    flipVTransition = 9, scaleInTransition = 10, scaleOutTransition = 11, };
