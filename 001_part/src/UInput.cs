/*
 * Turns Unity joystick input into per-slot buttons and stick vectors for the InputPlatform
 * interface. On Start, and again whenever the number of joystick names Unity reports changes,
 * DetectControllers looks up each reported name in controllerConfigs. Each recognised joystick
 * gets a slot, and the slot's button and axis entries are built as Input Manager names made of a C
 * or J prefix, the joystick position and a B or A suffix. GetButton turns an action number into a
 * row of an action table and checks the listed button entries until one reads as pressed; GetAxis
 * reads the axis entries and negates those flagged negative. A per-slot layout picks the alternate
 * action table and the second stick pair, and each frame slot 0's stick movement updates an idle
 * timestamp.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UInput : MonoBehaviour, InputPlatform
{
    /// <summary>
    /// Number of slots built by the last detection, meaning joysticks whose name had a config;
    /// empty or unknown names are not counted.
    /// </summary>
    [NonSerialized]
    [HideInInspector]
    public static int numberOfConnectedControllers;
    /// <summary>
    /// Length of the raw joystick name list at the last detection. CheckControllersChanged compares
    /// the current length against this value to decide when to run detection again.
    /// </summary>
    public static int numberOfSystemControllers;

	public static int MAX_CONTROLLERS = 2;

	/// <summary>
	/// Suffixes for the XBOX360_ set. DetectControllers puts a C or J prefix and the joystick
	/// position in front of them, so XBOX360_PAD_Y on joystick 1 becomes J1A6, the name passed to
	/// Input.GetAxisRaw.
	/// </summary>
	const string
		XBOX360_A = "B0",
		XBOX360_B = "B1",
		XBOX360_X = "B2",
		XBOX360_Y = "B3",
		XBOX360_LB = "B4",
		XBOX360_RB = "B5",
		XBOX360_BACK = "B6",
		XBOX360_START = "B7",
		XBOX360_LTHUMB = "B8",
		XBOX360_RTHUMB = "B9",
		XBOX360_LSTICK_X = "A0",
		XBOX360_LSTICK_Y = "A1",
		XBOX360_RSTICK_X = "A3",
		XBOX360_RSTICK_Y = "A4",
		XBOX360_TRIGGER = "A2",
		XBOX360_PAD_X = "A5",
		XBOX360_PAD_Y = "A6";

	/// <summary>
	/// The XBOX360W_ set has a left and a right trigger axis, A9 and A10, in place of one shared
	/// trigger axis. Its right stick and pad axes also sit one number higher than in the XBOX360_
	/// set.
	/// </summary>
	const string
		XBOX360W_A = "B0",
		XBOX360W_B = "B1",
		XBOX360W_X = "B2",
		XBOX360W_Y = "B3",
		XBOX360W_LB = "B4",
		XBOX360W_RB = "B5",
		XBOX360W_BACK = "B6",
		XBOX360W_START = "B7",
		XBOX360W_LTHUMB = "B8",
		XBOX360W_RTHUMB = "B9",
		XBOX360W_LSTICK_X = "A0",
		XBOX360W_LSTICK_Y = "A1",
		XBOX360W_RSTICK_X = "A4",
		XBOX360W_RSTICK_Y = "A5",
		XBOX360W_PAD_X = "A6",
		XBOX360W_PAD_Y = "A7",
		XBOX360W_LTRIGGER = "A9",
		XBOX360W_RTRIGGER = "A10";


	/// <summary>
	/// The XBOXONE_ values equal the XBOX360_ values; the two XBOXONE keys in controllerConfigs are
	/// built from these.
	/// </summary>
	const string
		XBOXONE_A = "B0",
		XBOXONE_B = "B1",
		XBOXONE_X = "B2",
		XBOXONE_Y = "B3",
		XBOXONE_LB = "B4",
		XBOXONE_RB = "B5",
		XBOXONE_BACK = "B6",
		XBOXONE_START = "B7",
		XBOXONE_LTHUMB = "B8",
		XBOXONE_RTHUMB = "B9",
		XBOXONE_LSTICK_X = "A0",
		XBOXONE_LSTICK_Y = "A1",
		XBOXONE_RSTICK_X = "A3",
		XBOXONE_RSTICK_Y = "A4",
		XBOXONE_TRIGGER = "A2",
		XBOXONE_PAD_X = "A5",
		XBOXONE_PAD_Y = "A6";

	/// <summary>
	/// Like XBOX360W_, the XBOXONEW_ set has split triggers on A9 and A10 and the right stick on A4
	/// and A5.
	/// </summary>
	const string
		XBOXONEW_A = "B0",
		XBOXONEW_B = "B1",
		XBOXONEW_X = "B2",
		XBOXONEW_Y = "B3",
		XBOXONEW_LB = "B4",
		XBOXONEW_RB = "B5",
		XBOXONEW_BACK = "B6",
		XBOXONEW_START = "B7",
		XBOXONEW_LTHUMB = "B8",
		XBOXONEW_RTHUMB = "B9",
		XBOXONEW_LSTICK_X = "A0",
		XBOXONEW_LSTICK_Y = "A1",
		XBOXONEW_RSTICK_X = "A4",
		XBOXONEW_RSTICK_Y = "A5",
		XBOXONEW_PAD_X = "A6",
		XBOXONEW_PAD_Y = "A7",
		XBOXONEW_LTRIGGER = "A9",
		XBOXONEW_RTRIGGER = "A10";

	/// <summary>
	/// In the PS4_ set the triggers are two separate axes, A7 for the left trigger and A2 for the
	/// right.
	/// </summary>
	const string
		PS4_CROSS = "B0",
		PS4_CIRCLE = "B1",
		PS4_SQUARE = "B2",
		PS4_TRIANGLE = "B3",
		PS4_LB = "B4",
		PS4_RB = "B5",
		PS4_PAD = "B6",
		PS4_OPT = "B7",
		PS4_LTHUMB = "B8",
		PS4_RTHUMB = "B9",
		PS4_LSTICK_X = "A0",
		PS4_LSTICK_Y = "A1",
		PS4_RSTICK_X = "A3",
		PS4_RSTICK_Y = "A4",
		PS4_TRIGGER_L = "A7",
		PS4_TRIGGER_R = "A2",
		PS4_PAD_X = "A5",
		PS4_PAD_Y = "A6";

	/// <summary>
	/// The PSVITA_ set lists the directional pad as four buttons, B8 to B11, rather than as two
	/// axes.
	/// </summary>
	const string
		PSVITA_CROSS = "B0",
		PSVITA_CIRCLE = "B1",
		PSVITA_SQUARE = "B2",
		PSVITA_TRIANGLE = "B3",
		PSVITA_LB = "B4",
		PSVITA_RB = "B5",
		PSVITA_SELECT = "B6",
		PSVITA_START = "B7",
		PSVITA_PAD_UP = "B8",
		PSVITA_PAD_RIGHT = "B9",
		PSVITA_PAD_DOWN = "B10",
		PSVITA_PAD_LEFT = "B11",
		PSVITA_LSTICK_X = "A0",
		PSVITA_LSTICK_Y = "A1",
		PSVITA_RSTICK_X = "A3",
		PSVITA_RSTICK_Y = "A4",
		PSVITA_DISMISS = "";

	/// <summary>
	/// Known controllers, keyed by the exact name the joystick list reports. TryGetValue uses the
	/// default case-sensitive comparer, so keys that differ only in letter case each need an entry.
	/// Each button array has 24 entries in a fixed order, and the action tables refer to them by
	/// position: buttons and thumb clicks at 0-9, then at 10-23 pad, trigger, right stick and left
	/// stick directions, each direction a signed entry. Each axis array holds left X, left Y, right
	/// X and right Y, with both Y axes flagged -1 so GetAxis negates them.
	/// </summary>
	Dictionary<string, ControllerConfig> controllerConfigs = new Dictionary<string, ControllerConfig> () {
		{
			"Controller (XBOX 360 For Windows)",
			new ControllerConfig (0, "Controller (XBOX 360 For Windows)",
				new ControllerMapping[] { new ControllerMapping (XBOX360_A, 0), new ControllerMapping (XBOX360_B, 0), new ControllerMapping (XBOX360_X, 0), new ControllerMapping (XBOX360_Y, 0), new ControllerMapping (XBOX360_LB, 0), new ControllerMapping (XBOX360_RB, 0), new ControllerMapping (XBOX360_BACK, 0), new ControllerMapping (XBOX360_START, 0), new ControllerMapping (XBOX360_LTHUMB, 0), new ControllerMapping (XBOX360_RTHUMB, 0), new ControllerMapping (XBOX360_PAD_Y, 1), new ControllerMapping (XBOX360_PAD_X, 1), new ControllerMapping (XBOX360_PAD_Y, -1), new ControllerMapping (XBOX360_PAD_X, -1), new ControllerMapping (XBOX360_TRIGGER, -1), new ControllerMapping (XBOX360_TRIGGER, 1), new ControllerMapping (XBOX360_RSTICK_X, -1), new ControllerMapping (XBOX360_RSTICK_X, 1), new ControllerMapping (XBOX360_RSTICK_Y, 1), new ControllerMapping (XBOX360_RSTICK_Y, -1), new ControllerMapping (XBOX360_LSTICK_X, -1), new ControllerMapping (XBOX360_LSTICK_X, 1), new ControllerMapping (XBOX360_LSTICK_Y, 1), new ControllerMapping (XBOX360_LSTICK_Y, -1) },
				new ControllerMapping[] { new ControllerMapping (XBOX360_LSTICK_X, 0), new ControllerMapping (XBOX360_LSTICK_Y, -1), new ControllerMapping (XBOX360_RSTICK_X, 0), new ControllerMapping (XBOX360_RSTICK_Y, -1) }) },
		{
			"Controller (Xbox One For Windows)",
			new ControllerConfig (0, "Controller (Xbox One For Windows)",
				new ControllerMapping[] { new ControllerMapping (XBOXONE_A, 0), new ControllerMapping (XBOXONE_B, 0), new ControllerMapping (XBOXONE_X, 0), new ControllerMapping (XBOXONE_Y, 0), new ControllerMapping (XBOXONE_LB, 0), new ControllerMapping (XBOXONE_RB, 0), new ControllerMapping (XBOXONE_BACK, 0), new ControllerMapping (XBOXONE_START, 0), new ControllerMapping (XBOXONE_LTHUMB, 0), new ControllerMapping (XBOXONE_RTHUMB, 0), new ControllerMapping (XBOXONE_PAD_Y, 1), new ControllerMapping (XBOXONE_PAD_X, 1), new ControllerMapping (XBOXONE_PAD_Y, -1), new ControllerMapping (XBOXONE_PAD_X, -1), new ControllerMapping (XBOXONE_TRIGGER, -1), new ControllerMapping (XBOXONE_TRIGGER, 1), new ControllerMapping (XBOXONE_RSTICK_X, -1), new ControllerMapping (XBOXONE_RSTICK_X, 1), new ControllerMapping (XBOXONE_RSTICK_Y, 1), new ControllerMapping (XBOXONE_RSTICK_Y, -1), new ControllerMapping (XBOXONE_LSTICK_X, -1), new ControllerMapping (XBOXONE_LSTICK_X, 1), new ControllerMapping (XBOXONE_LSTICK_Y, 1), new ControllerMapping (XBOXONE_LSTICK_Y, -1) },
				new ControllerMapping[] { new ControllerMapping (XBOXONE_LSTICK_X, 0), new ControllerMapping (XBOXONE_LSTICK_Y, -1), new ControllerMapping (XBOXONE_RSTICK_X, 0), new ControllerMapping (XBOXONE_RSTICK_Y, -1) }) },
		{
			"Controller (XBOX One For Windows)",
			new ControllerConfig (0, "Controller (XBOX One For Windows)",
				new ControllerMapping[] { new ControllerMapping (XBOXONE_A, 0), new ControllerMapping (XBOXONE_B, 0), new ControllerMapping (XBOXONE_X, 0), new ControllerMapping (XBOXONE_Y, 0), new ControllerMapping (XBOXONE_LB, 0), new ControllerMapping (XBOXONE_RB, 0), new ControllerMapping (XBOXONE_BACK, 0), new ControllerMapping (XBOXONE_START, 0), new ControllerMapping (XBOXONE_LTHUMB, 0), new ControllerMapping (XBOXONE_RTHUMB, 0), new ControllerMapping (XBOXONE_PAD_Y, 1), new ControllerMapping (XBOXONE_PAD_X, 1), new ControllerMapping (XBOXONE_PAD_Y, -1), new ControllerMapping (XBOXONE_PAD_X, -1), new ControllerMapping (XBOXONE_TRIGGER, -1), new ControllerMapping (XBOXONE_TRIGGER, 1), new ControllerMapping (XBOXONE_RSTICK_X, -1), new ControllerMapping (XBOXONE_RSTICK_X, 1), new ControllerMapping (XBOXONE_RSTICK_Y, 1), new ControllerMapping (XBOXONE_RSTICK_Y, -1), new ControllerMapping (XBOXONE_LSTICK_X, -1), new ControllerMapping (XBOXONE_LSTICK_X, 1), new ControllerMapping (XBOXONE_LSTICK_Y, 1), new ControllerMapping (XBOXONE_LSTICK_Y, -1) },
				new ControllerMapping[] { new ControllerMapping (XBOXONE_LSTICK_X, 0), new ControllerMapping (XBOXONE_LSTICK_Y, -1), new ControllerMapping (XBOXONE_RSTICK_X, 0), new ControllerMapping (XBOXONE_RSTICK_Y, -1) }) },
		{
			"Logitech Dual Action",
			new ControllerConfig (0, "Logitech Dual Action",
				new ControllerMapping[] { new ControllerMapping (XBOX360_A, 0), new ControllerMapping (XBOX360_B, 0), new ControllerMapping (XBOX360_X, 0), new ControllerMapping (XBOX360_Y, 0), new ControllerMapping (XBOX360_LB, 0), new ControllerMapping (XBOX360_RB, 0), new ControllerMapping (XBOX360_BACK, 0), new ControllerMapping (XBOX360_START, 0), new ControllerMapping (XBOX360_LTHUMB, 0), new ControllerMapping (XBOX360_RTHUMB, 0), new ControllerMapping (XBOX360_PAD_Y, 1), new ControllerMapping (XBOX360_PAD_X, 1), new ControllerMapping (XBOX360_PAD_Y, -1), new ControllerMapping (XBOX360_PAD_X, -1), new ControllerMapping (XBOX360_TRIGGER, -1), new ControllerMapping (XBOX360_TRIGGER, 1), new ControllerMapping (XBOX360_RSTICK_X, -1), new ControllerMapping (XBOX360_RSTICK_X, 1), new ControllerMapping (XBOX360_RSTICK_Y, 1), new ControllerMapping (XBOX360_RSTICK_Y, -1), new ControllerMapping (XBOX360_LSTICK_X, -1), new ControllerMapping (XBOX360_LSTICK_X, 1), new ControllerMapping (XBOX360_LSTICK_Y, 1), new ControllerMapping (XBOX360_LSTICK_Y, -1) },
				new ControllerMapping[] { new ControllerMapping (XBOX360_LSTICK_X, 0), new ControllerMapping (XBOX360_LSTICK_Y, -1), new ControllerMapping (XBOX360_RSTICK_X, 0), new ControllerMapping (XBOX360_RSTICK_Y, -1) }) },
		{
			"XBOX 360 For Windows (Controller)",
			new ControllerConfig (0, "XBOX 360 For Windows (Controller)",
				new ControllerMapping[] { new ControllerMapping (XBOX360_A, 0), new ControllerMapping (XBOX360_B, 0), new ControllerMapping (XBOX360_X, 0), new ControllerMapping (XBOX360_Y, 0), new ControllerMapping (XBOX360_LB, 0), new ControllerMapping (XBOX360_RB, 0), new ControllerMapping (XBOX360_BACK, 0), new ControllerMapping (XBOX360_START, 0), new ControllerMapping (XBOX360_LTHUMB, 0), new ControllerMapping (XBOX360_RTHUMB, 0), new ControllerMapping (XBOX360_PAD_Y, 1), new ControllerMapping (XBOX360_PAD_X, 1), new ControllerMapping (XBOX360_PAD_Y, -1), new ControllerMapping (XBOX360_PAD_X, -1), new ControllerMapping (XBOX360_TRIGGER, -1), new ControllerMapping (XBOX360_TRIGGER, 1), new ControllerMapping (XBOX360_RSTICK_X, -1), new ControllerMapping (XBOX360_RSTICK_X, 1), new ControllerMapping (XBOX360_RSTICK_Y, 1), new ControllerMapping (XBOX360_RSTICK_Y, -1), new ControllerMapping (XBOX360_LSTICK_X, -1), new ControllerMapping (XBOX360_LSTICK_X, 1), new ControllerMapping (XBOX360_LSTICK_Y, 1), new ControllerMapping (XBOX360_LSTICK_Y, -1) },
				new ControllerMapping[] { new ControllerMapping (XBOX360_LSTICK_X, 0), new ControllerMapping (XBOX360_LSTICK_Y, -1), new ControllerMapping (XBOX360_RSTICK_X, 0), new ControllerMapping (XBOX360_RSTICK_Y, -1) }) },
		{
			"Controller (Xbox 360 Wireless Receiver for Windows)",
			new ControllerConfig (0, "Controller (Xbox 360 Wireless Receiver for Windows)",
				new ControllerMapping[] { new ControllerMapping (XBOX360_A, 0), new ControllerMapping (XBOX360_B, 0), new ControllerMapping (XBOX360_X, 0), new ControllerMapping (XBOX360_Y, 0), new ControllerMapping (XBOX360_LB, 0), new ControllerMapping (XBOX360_RB, 0), new ControllerMapping (XBOX360_BACK, 0), new ControllerMapping (XBOX360_START, 0), new ControllerMapping (XBOX360_LTHUMB, 0), new ControllerMapping (XBOX360_RTHUMB, 0), new ControllerMapping (XBOX360_PAD_Y, 1), new ControllerMapping (XBOX360_PAD_X, 1), new ControllerMapping (XBOX360_PAD_Y, -1), new ControllerMapping (XBOX360_PAD_X, -1), new ControllerMapping (XBOX360_TRIGGER, -1), new ControllerMapping (XBOX360_TRIGGER, 1), new ControllerMapping (XBOX360_RSTICK_X, -1), new ControllerMapping (XBOX360_RSTICK_X, 1), new ControllerMapping (XBOX360_RSTICK_Y, 1), new ControllerMapping (XBOX360_RSTICK_Y, -1), new ControllerMapping (XBOX360_LSTICK_X, -1), new ControllerMapping (XBOX360_LSTICK_X, 1), new ControllerMapping (XBOX360_LSTICK_Y, 1), new ControllerMapping (XBOX360_LSTICK_Y, -1) },
				new ControllerMapping[] { new ControllerMapping (XBOX360_LSTICK_X, 0), new ControllerMapping (XBOX360_LSTICK_Y, -1), new ControllerMapping (XBOX360_RSTICK_X, 0), new ControllerMapping (XBOX360_RSTICK_Y, -1) }) },
		{
			"2In1 USB Joystick",
			new ControllerConfig (0, "2In1 USB Joystick ",
				new ControllerMapping[] { new ControllerMapping (XBOX360_A, 0), new ControllerMapping (XBOX360_B, 0), new ControllerMapping (XBOX360_X, 0), new ControllerMapping (XBOX360_Y, 0), new ControllerMapping (XBOX360_LB, 0), new ControllerMapping (XBOX360_RB, 0), new ControllerMapping (XBOX360_BACK, 0), new ControllerMapping (XBOX360_START, 0), new ControllerMapping (XBOX360_LTHUMB, 0), new ControllerMapping (XBOX360_RTHUMB, 0), new ControllerMapping (XBOX360_PAD_Y, 1), new ControllerMapping (XBOX360_PAD_X, 1), new ControllerMapping (XBOX360_PAD_Y, -1), new ControllerMapping (XBOX360_PAD_X, -1), new ControllerMapping (XBOX360_TRIGGER, -1), new ControllerMapping (XBOX360_TRIGGER, 1), new ControllerMapping (XBOX360_RSTICK_X, -1), new ControllerMapping (XBOX360_RSTICK_X, 1), new ControllerMapping (XBOX360_RSTICK_Y, 1), new ControllerMapping (XBOX360_RSTICK_Y, -1), new ControllerMapping (XBOX360_LSTICK_X, -1), new ControllerMapping (XBOX360_LSTICK_X, 1), new ControllerMapping (XBOX360_LSTICK_Y, 1), new ControllerMapping (XBOX360_LSTICK_Y, -1) },
				new ControllerMapping[] { new ControllerMapping (XBOX360_LSTICK_X, 0), new ControllerMapping (XBOX360_LSTICK_Y, -1), new ControllerMapping (XBOX360_RSTICK_X, 0), new ControllerMapping (XBOX360_RSTICK_Y, -1) }) },
		{
			"Dummy",
			new ControllerConfig (0, "Dummy",
				new ControllerMapping[] { new ControllerMapping (XBOX360_A, 0), new ControllerMapping (XBOX360_B, 0), new ControllerMapping (XBOX360_X, 0), new ControllerMapping (XBOX360_Y, 0), new ControllerMapping (XBOX360_LB, 0), new ControllerMapping (XBOX360_RB, 0), new ControllerMapping (XBOX360_BACK, 0), new ControllerMapping (XBOX360_START, 0), new ControllerMapping (XBOX360_LTHUMB, 0), new ControllerMapping (XBOX360_RTHUMB, 0), new ControllerMapping (XBOX360_PAD_Y, 1), new ControllerMapping (XBOX360_PAD_X, 1), new ControllerMapping (XBOX360_PAD_Y, -1), new ControllerMapping (XBOX360_PAD_X, -1), new ControllerMapping (XBOX360_TRIGGER, -1), new ControllerMapping (XBOX360_TRIGGER, 1), new ControllerMapping (XBOX360_RSTICK_X, -1), new ControllerMapping (XBOX360_RSTICK_X, 1), new ControllerMapping (XBOX360_RSTICK_Y, 1), new ControllerMapping (XBOX360_RSTICK_Y, -1), new ControllerMapping (XBOX360_LSTICK_X, -1), new ControllerMapping (XBOX360_LSTICK_X, 1), new ControllerMapping (XBOX360_LSTICK_Y, 1), new ControllerMapping (XBOX360_LSTICK_Y, -1) },
				new ControllerMapping[] { new ControllerMapping (XBOX360_LSTICK_X, 0), new ControllerMapping (XBOX360_LSTICK_Y, -1), new ControllerMapping (XBOX360_RSTICK_X, 0), new ControllerMapping (XBOX360_RSTICK_Y, -1) }) },
		{
			"Touch",
			new ControllerConfig (0, "Touch",
				new ControllerMapping[] { new ControllerMapping (XBOX360_A, 0), new ControllerMapping (XBOX360_B, 0), new ControllerMapping (XBOX360_X, 0), new ControllerMapping (XBOX360_Y, 0), new ControllerMapping (XBOX360_LB, 0), new ControllerMapping (XBOX360_RB, 0), new ControllerMapping (XBOX360_BACK, 0), new ControllerMapping (XBOX360_START, 0), new ControllerMapping (XBOX360_LTHUMB, 0), new ControllerMapping (XBOX360_RTHUMB, 0), new ControllerMapping (XBOX360_PAD_Y, 1), new ControllerMapping (XBOX360_PAD_X, 1), new ControllerMapping (XBOX360_PAD_Y, -1), new ControllerMapping (XBOX360_PAD_X, -1), new ControllerMapping (XBOX360_TRIGGER, -1), new ControllerMapping (XBOX360_TRIGGER, 1), new ControllerMapping (XBOX360_RSTICK_X, -1), new ControllerMapping (XBOX360_RSTICK_X, 1), new ControllerMapping (XBOX360_RSTICK_Y, 1), new ControllerMapping (XBOX360_RSTICK_Y, -1), new ControllerMapping (XBOX360_LSTICK_X, -1), new ControllerMapping (XBOX360_LSTICK_X, 1), new ControllerMapping (XBOX360_LSTICK_Y, 1), new ControllerMapping (XBOX360_LSTICK_Y, -1) },
				new ControllerMapping[] { new ControllerMapping (XBOX360_LSTICK_X, 0), new ControllerMapping (XBOX360_LSTICK_Y, -1), new ControllerMapping (XBOX360_RSTICK_X, 0), new ControllerMapping (XBOX360_RSTICK_Y, -1) }) }
	};

    /// <summary>
    /// One controller model with two parts: button entries, which GetButton reads as buttons or
    /// half-axes, and four stick axes, which GetAxis reads. DetectControllers copies both arrays
    /// into per-slot lists whose names carry the joystick position.
    /// </summary>
    private class ControllerConfig {
		public int userId;
		public string name;
        public ControllerMapping[] buttonMapConfig;
        public ControllerMapping[] axisMapConfig;

		public ControllerConfig(int userId, string name, ControllerMapping[] buttonMapConfig, ControllerMapping[] axisMapConfig){
			this.userId = userId;
			this.name = name;
            this.buttonMapConfig = buttonMapConfig;
            this.axisMapConfig = axisMapConfig;
        }
    }

	/// <summary>
	/// Action table: row n serves action number n (InputActions cast to int), and its values are
	/// positions in a slot's 24 button entries. An action is on if any listed entry reads as
	/// pressed, so an empty row, such as rows 1 and 2, is always off. For example, row 13 is {10,
	/// 19}: it fires when pad Y is past +0.5 or right stick Y is below -0.5. alternateActionMapping
	/// differs only in rows 9, 10 and 11, which read left stick entries 21, 20 and 23 instead of
	/// right stick entries 17, 16 and 19.
	/// </summary>
	int[][]
		defaultActionMapping = {
			new int[] { 0, 4, 5, 12 },
			new int[] { },
			new int[] { },
			new int[] { 0 },
			new int[] { 1 },
			new int[] { 2 },
			new int[] { 3 },
			new int[] { 6 },
			new int[] { 7 },
			new int[] { 17 },
			new int[] { 16 },
			new int[] { 19 },
			new int[] { 2 },
			new int[] { 10, 19 },
			new int[] { 11, 17 },
			new int[] { 12, 18 },
			new int[] { 13, 16 },
			new int[] { 3 },
			new int[] { 9 },
			new int[] { 8 }
		},

		alternateActionMapping = {
			new int[] { 0, 4, 5, 12 },
			new int[] { },
			new int[] { },
			new int[] { 0 },
			new int[] { 1 },
			new int[] { 2 },
			new int[] { 3 },
			new int[] { 6 },
			new int[] { 7 },
			new int[] { 21 },
			new int[] { 20 },
			new int[] { 23 },
			new int[] { 2 },
			new int[] { 10, 19 },
			new int[] { 11, 17 },
			new int[] { 12, 18 },
			new int[] { 13, 16 },
			new int[] { 3 },
			new int[] { 9 },
			new int[] { 8 }
		};

    /// <summary>
    /// One input entry. inputName holds only the suffix in a config and the full C/J name in a
    /// slot's map. flags decides how GetButton reads it: 0 as a button, positive as an axis above
    /// +0.5, negative as an axis below -0.5. For axis entries a negative flag negates the value.
    /// </summary>
    private class ControllerMapping {
        public string inputName;
        public int flags;

        /// <summary>
        /// Used by DetectControllers to build the per-slot copies field by field.
        /// </summary>
        public ControllerMapping() {}
        public ControllerMapping(string inputName, int flags) {
            this.inputName = inputName;
            this.flags = flags;
        }
    }

	/// <summary>
	/// RightyNoStrafe and Lefty share their values with RightHanded and LeftHanded, so leftHanded
	/// is also true for Lefty.
	/// </summary>
	public enum ControllerLayout{
		RightHanded,
		LeftHanded,
		RightyNoStrafe = RightHanded,
		Lefty = LeftHanded
	}

	/// <summary>
	/// Per-slot setting. A LeftHanded layout switches both the stick pair that GetStick reads and
	/// the action table that GetButton uses.
	/// </summary>
	private class MappingModifiers {
		public ControllerLayout layout = ControllerLayout.RightHanded;

		public bool leftHanded { get { return layout == ControllerLayout.LeftHanded; } }
	}

	/// <summary>
	/// Returns null for an index at or past the slot count, for example index 1 when only one
	/// controller was recognised.
	/// </summary>
	public MenuInput GetMenuController(int index){
		if (index < menuInputs.Length) {
            return menuInputs[index];
		}
		return null;
	}

	/// <summary>
	/// One entry per recognised controller, replaced by each detection; it stays null until Start
	/// has run detection once.
	/// </summary>
	public MenuInput[] menuInputs { get; private set; }

    /// <summary>
    /// Per-slot entry lists indexed as [slot][entry], with entry numbers following the config
    /// arrays. GetButton reaches them through the action tables, and GetAxis reaches them by axis
    /// index 0-3.
    /// </summary>
    List<List<ControllerMapping>> buttonMap = new List<List<ControllerMapping>>(), axisMap = new List<List<ControllerMapping>>();
	/// <summary>
	/// Per-slot layout, kept alongside the maps. Every lookup checks Count first, so a slot with no
	/// entry behaves as right-handed.
	/// </summary>
	List<MappingModifiers> modifiers = new List<MappingModifiers>();

    /// <summary>
    /// Set by the first Awake. UInput objects created after that leave it unchanged.
    /// </summary>
    public static UInput _;
    public static UInput instance { get { return _; } }

    void Awake()
    {
        // A second UInput still runs its own Update and Start; it only does not replace the static
        // instance.
        if (_ != null) return;
        _ = this;
    }

    /// <summary>
    /// Optional markers for the stick lag test. Marker 1 follows slot 0's first axis pair and
    /// marker 2 follows slot 1's, whatever the layout.
    /// </summary>
    public RectTransform stickTest1;
    public RectTransform stickTest2;
    /// <summary>
    /// Slot 0 stick readings from the previous CheckIdle call, used to measure how much they moved
    /// in one frame.
    /// </summary>
    private Vec3 prevStick1 = Vec3.zero;
    private Vec3 prevStick2 = Vec3.zero;

    void Update()
    {
        // Rebuilds the slots before any input is read this frame, so later reads in this Update
        // use the new maps.
        if (CheckControllersChanged())
            DetectControllers();

        // While the test flag is on, each marker is shown and moved every frame. When the flag is
        // off, both markers are hidden every frame.
        if (Configuration.stickLagTest)
        {
            if (stickTest1 != null)
            {
                stickTest1.gameObject.SetActive(true);

                // Slot 0 axes 0 and 1 with no layout switch; the Y value already carries the sign
                // flip from its axis flag.
                Vector2 v = new Vec3(GetAxis(0, 0), 0, GetAxis(0, 1));
                // Scaling by half the screen size puts a full deflection of 1 half a screen from
                // the parent's origin. For example, on a 1920-wide screen that is 1920 / 2 = 960
                // units.
                v = Vector3.Scale(v, new Vector2(Screen.width / 2, Screen.height / 2));

                stickTest1.localPosition = v;
            }

            if (stickTest2 != null)
            {
                stickTest2.gameObject.SetActive(true);

                // Same for slot 1. GetAxis returns 0 when slot 1 was not built, so the marker
                // stays at the origin.
                Vector2 v = new Vec3(GetAxis(1, 0), 0, GetAxis(1, 1));
                v = Vector3.Scale(v, new Vector2(Screen.width / 2, Screen.height / 2));

                stickTest2.localPosition = v;
            }
        }
        else
        {
            if (stickTest1 != null)
            {
                stickTest1.gameObject.SetActive(false);
            }

            if (stickTest2 != null)
            {
                stickTest2.gameObject.SetActive(false);
            }
        }

        // Runs after any redetection, so it reads the current maps.
        CheckIdle();
    }


    void Start()
    {
        // First detection. Before it runs every map is empty, so GetAxis returns 0 and GetButton
        // returns false for every slot.
        DetectControllers();
    }

    void DetectControllers()
    {
        // Passes Unity's current joystick name list. A name's position in this list becomes the
        // joystick number inside the generated input names.
        DetectControllers(Input.GetJoystickNames());
    }

    void DetectControllers(string[] controllersNames)
    {
        // Taken from the real list even during playback, so CheckControllersChanged keeps
        // comparing against the real device count.
        numberOfSystemControllers = controllersNames.Length;

        int usedControllers = 0;
        int index = 0;
        // Maps slot number to position in the name list, skipping names that get no slot. For
        // example, an unknown name followed by "Touch" gives slot 0 -> position 1.
        Dictionary<int, int> controllerIndexes = new Dictionary<int, int>();


        // During playback the real names are replaced by a single "Dummy" entry. This gives
        // exactly one slot, on joystick position 0, whatever devices are attached.
        string[] fakeControllersNames = Configuration.Manager.startedAsPlayback ? new string[] { "Dummy" } : controllersNames;

        string logOutput = "Detected " + fakeControllersNames.Length + " joysticks.\n";

        foreach (string s in fakeControllersNames)
        {
            logOutput += index + ") ";
            // An empty name is logged as unknown and gets no slot.
            if (s != string.Empty)
            {
                logOutput += s + " - ";

                ControllerConfig c = FindControllerConfigByName(s);
                if (c != null)
                {
                    logOutput += " CONFIG FOUND - kept as controller #" + usedControllers;
                    // Recognised joysticks take consecutive slot numbers in list order, so a slot
                    // number can differ from its joystick's position.
                    controllerIndexes[usedControllers] = index;

                    ++usedControllers;
                }
                else
                {
                    logOutput += " NO CONFIG FOUND for controller " + s + " - discarded";
                }
            }
            else
            {
                logOutput += "Unknown - discarded";
            }

            ++index;
            logOutput += "\n";
        }

        {
            // Replaced with a new array sized to the recognised count. When nothing is recognised
            // the array is empty, and GetMenuController returns null for every non-negative index.
            menuInputs = new MenuInput[usedControllers];
            for (int i = 0; i < usedControllers; ++i)
            {
                // Each MenuInput wraps an InputController that holds this object and the slot
                // number i.
                menuInputs[i] = new MenuInput(new InputController(this, i));

                // This is the same lookup that the scan loop already passed, so a config is found
                // for every slot.
                ControllerConfig config = FindControllerConfigByName(fakeControllersNames[controllerIndexes[i]]);
                int mapIndex = 0;
                foreach (ControllerMapping m in config.buttonMapConfig)
                {
                    ControllerMapping newMapping = new ControllerMapping();
                    newMapping.flags = m.flags;
                    // Flag 0 entries get the C prefix and are read with Input.GetButton; flagged
                    // entries get J and are read as axes. For example, XBOX360_A on joystick 2
                    // becomes C2B0, and the +1 pad Y entry becomes J2A6.
                    newMapping.inputName = (newMapping.flags == 0 ? "C" : "J") + controllerIndexes[i] + m.inputName;
                    (buttonMap.GetAnyIndex(i)).AddAtAnyIndex(newMapping, mapIndex);
                    // Keeps the entry numbers the same as the positions in the config array, which
                    // is what the action tables index into.
                    ++mapIndex;
                }

                mapIndex = 0;
                foreach (ControllerMapping m in config.axisMapConfig)
                {
                    ControllerMapping newMapping = new ControllerMapping();
                    newMapping.flags = m.flags;
                    // Axis entries always use the J prefix; their flag affects only the sign
                    // GetAxis returns.
                    newMapping.inputName = "J" + controllerIndexes[i] + m.inputName;
                    (axisMap.GetAnyIndex(i)).AddAtAnyIndex(newMapping, mapIndex);
                    ++mapIndex;
                }

                // Passes a new MappingModifiers for slot i, whose layout starts as RightHanded.
                modifiers.AddAtAnyIndex(new MappingModifiers(), i);
            }

            Debug.Log(logOutput);

            // Set only after the maps for every slot have been built.
            numberOfConnectedControllers = usedControllers;
        }
    }

    public bool CheckControllersChanged()
    {
        // Compares only the number of names, so redetection follows a change in the joystick
        // count.
        return numberOfSystemControllers != Input.GetJoystickNames().Length;
    }

    /// <summary>
    /// Filled by StartPlayback with every float read from the recording file.
    /// </summary>
    public static List<float> inputRecorderData = new List<float>();
    void StartPlayback()
    {
        // Opens InputRecording.data relative to the working directory. It reads 4-byte
        // little-endian floats until the stream position reaches the stream length, and replaces
        // the list with them.
        System.IO.FileStream file = System.IO.File.OpenRead("InputRecording.data");
        System.IO.BinaryReader reader = new System.IO.BinaryReader(file);

        inputRecorderData = new List<float>();
        while (reader.BaseStream.Position != reader.BaseStream.Length)
        {
            inputRecorderData.Add(reader.ReadSingle());
        }

        reader.Close();
    }

    public float GetAxis(int controller, int index)
    {
        // Returns 0 for a slot that was not built; otherwise it reads the raw axis, negated when
        // the entry's flag is negative. For example, a raw left Y of 0.8 on index 1 gives -0.8.
        // The index is 0-3 in config order: left X, left Y, right X, right Y.
        return axisMap.Count <= controller ? 0f : (axisMap[controller][index].flags < 0 ? (-Input.GetAxisRaw(axisMap[controller][index].inputName)) : Input.GetAxisRaw(axisMap[controller][index].inputName));
    }

    Vec3 GetStick(int controller, int indexx, int indexy)
    {
        // Puts the first axis into x and the second into z, with y fixed at 0.
        return new Vec3(GetAxis(controller, indexx), 0, GetAxis(controller, indexy));
    }

    Vec3 InputPlatform.GetStick(int controller)
    {
		int
			stickx = 0,
			sticky = 1;
		// Left-handed slots read config axes 2 and 3 instead of 0 and 1. A slot that was not built
		// stays on 0 and 1, and GetAxis answers 0 for those.
		if (modifiers.Count > controller && modifiers [controller].leftHanded) {
			stickx = 2;
			sticky = 3;
		}
        return GetStick(controller, stickx, sticky);
    }

    public bool GetButton(int controller, int index, bool alternate)
    {
        // With no map for this slot, every action reads as not pressed.
        if (buttonMap.Count <= controller)
            return false;

        bool res = false;
        int i = 0;

        // Chooses the action table by layout. index must be a valid row of that table.
        int[][] map = alternate ? alternateActionMapping : defaultActionMapping;

        // Checks the row's entries in order and stops at the first pressed one. If none is
        // pressed, res keeps the last entry's false, and an empty row returns false.
        for (int j = 0; j < map[index].Length; ++j)
        {
            i = map[index][j];
            {
                // Positive flag: this half of the axis counts only past +0.5, so 0.6 is pressed
                // and 0.4 is not.
                if (buttonMap[controller][i].flags > 0)
                {
                    res = Input.GetAxisRaw(buttonMap[controller][i].inputName) > 0.5f;
                    if (res)
                        break;
                }
                else
                    if (buttonMap[controller][i].flags < 0)
                {
                    // Negative flag: the other half of the same axis, pressed below -0.5. Entries
                    // 14 and 15 read one shared trigger axis this way, one in each direction.
                    res = Input.GetAxisRaw(buttonMap[controller][i].inputName) < -0.5f;
                    if (res)
                        break;
                }
                else
                {
                    // Flag 0: a plain Input Manager button, named with the C prefix.
                    res = Input.GetButton(buttonMap[controller][i].inputName);
                    if (res)
                        break;
                }
            }
        }
        return res;
    }

    bool InputPlatform.GetButton(int controller, InputActions index)
    {
        // Left-handed slots use alternateActionMapping; slots with no modifier entry use the
        // default table.
        bool alt = modifiers.Count > controller && modifiers [controller].leftHanded;
        return GetButton(controller, (int)index, alt);
    }

    private ControllerConfig FindControllerConfigByName(string controllerName)
    {
        ControllerConfig config = null;
        // config stays null when no key matches exactly.
        controllerConfigs.TryGetValue(controllerName, out config);
        return config;
    }

	public void SetControllerLayout(int controllerIndex, ControllerLayout handiness){
		// Has no effect for a slot that detection did not build.
		if (modifiers.Count > controllerIndex) {
			modifiers [controllerIndex].layout = handiness;
		}
	}

	/// <summary>
	/// Platform.universalTime at the last large stick move on slot 0; it stays 0 until such a move
	/// is seen.
	/// </summary>
	public double lastStickMovementTime { get; private set; }

	void CheckIdle()
	{
		// Reads slot 0 axes 0-3 directly, so the layout does not affect idle detection.
		Vec3 currentStick1 = new Vec3(GetAxis(0, 0), 0, GetAxis(0, 1));
		Vec3 currentStick2 = new Vec3(GetAxis(0, 2), 0, GetAxis(0, 3));

		float stick1xdifference = Mathf.Abs(currentStick1.x - prevStick1.x);
		float stick1zdifference = Mathf.Abs(currentStick1.z - prevStick1.z);

		float stick2xdifference = Mathf.Abs(currentStick2.x - prevStick2.x);
		float stick2zdifference = Mathf.Abs(currentStick2.z - prevStick2.z);

		// Saved every frame, so the check compares one frame with the next rather than with a rest
		// position.
		prevStick1 = currentStick1;
		prevStick2 = currentStick2;

		// A change above 0.2 in one frame on any of the four axes counts as activity. For example,
		// X going from 0.1 to 0.4 (a change of 0.3) counts, while a slow push of 0.1 per frame
		// never does.
		float threshold = 0.2f;

		bool activated = false;
		activated = activated || stick1xdifference > threshold;
		activated = activated || stick1zdifference > threshold;
		activated = activated || stick2xdifference > threshold;
		activated = activated || stick2zdifference > threshold;

		if (activated) {
			lastStickMovementTime = Platform.universalTime;
		}
	}
}
