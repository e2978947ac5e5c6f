namespace Ixtelin.Evnelia.View.Games
{
	/// <summary>
	/// Indicates element visual state
	/// </summary>
	public enum CommonVisualState
	{
		Normal,
		MouseOver,
		Pressed,
		Focused,
		Disable
	}
}
