namespace Ixtelin.Evnelia.Services.WindowsSystem
{
    /// <summary>
    /// This enum must be kept in sync with GAMEPAD_VIRTUAL_BUTTON in .\IntegrationPoint\Windows\InputSimulation\InputSimulation.h
    /// </summary>
    public enum GamepadButton
    {
        A = 0,
        B = 1,
        X = 2,
        Y = 3,
        L1 = 4,
        R1 = 5,
        BACK = 6,
        START = 7,
        L3 = 8,
        R3 = 9,
        Up = 10,
        Right = 11,
        Down = 12,
        Left = 13,
        L2 = 14,
        R2 = 15,
        None = 16
    }

	public enum ScreenOrientation
	{
		Landscape = 0,
		Portrait,
		Landscape_flipped,
		Portrait_flipped
	};

	/// <summary>
	/// This enum must be kept in sync with GAMEPAD_VIRTUAL_BUTTON_SOURCE in .\IntegrationPoint\Windows\InputSimulation\InputSimulation.h
	/// </summary>
	public enum GamepadButtonSource
	{
		Origin = 0,
		LeftStick = 1,
		RightStick = 2
	};

	public enum GamepadState
	{
		Unknown = 0,
		Connected = 1,
		Disconnected = 2
	}
}
