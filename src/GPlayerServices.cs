/*
 * Holds fixed identifier strings for five achievements and one leaderboard, so callers can refer
 * to them by name.
 */
using UnityEngine;

public static class GPlayerServices  {
    public const string achievement_ach1 = "ACHIEVEMENT_ID_1";
    public const string achievement_ach2 = "ACHIEVEMENT_ID_2";
    public const string achievement_ach3 = "ACHIEVEMENT_ID_3";
    public const string achievement_ach4 = "ACHIEVEMENT_ID_4";
    public const string achievement_ach5 = "ACHIEVEMENT_ID_5";
    public const string leaderboard_leaderboard = "LEADERBOARD_ID";
}
