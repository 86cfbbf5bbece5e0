/*
 * Holds static integers read across the program; none are const or readonly, so any code can
 * reassign them at runtime.
 */
using UnityEngine;

public class AudioConstants {

    /// <summary>
    /// These four have no initializer, so they hold 0 until some code assigns them.
    /// </summary>
    public static int NEGATIVE_START;
    public static int MALAPIT_KEEP_START;
    public static int GALINGAN_START;
    public static int GALINGAN_END;

    public static int TAKBO_START  = 5;
    public static int TAKBO_END = 5;

    public static int GO_START = 1;
    public static int GO_END = 1;

    public static int LETS_GO_START = 2;
    public static int LETS_GO_END = 2;

    public static int NEGATIVE_END = 3;
    public static int MALAPIT_KEEP_END = 1;
    public static int POSITIVE_START = 2;
    public static int POSITIVE_END = 6;
    public static int KAYA_START = 3;
    public static int KAYA_END = 3;

    /// <summary>
    /// Unlike the pairs above, these nine values are all distinct, running 0 through 8.
    /// </summary>
    public static int COUNTDOWN = 0;
    public static int JUMP_SFX = 1;
    public static int DOUBLE_JUMP_SFX = 2;
    public static int RUNNING_LOOP = 3;
    public static int BUTTON_PRESS = 4;
    public static int LEVELUP_GEM_SFX = 5;
    public static int STARS_SPREAD = 6;
    public static int BOOST_SFX = 7;
    public static int SHIELD_SFX = 8;
}
