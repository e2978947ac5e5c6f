/*
 * Declares the sender-plus-arguments signature used for gamepad button events.
 */
namespace Ixtelin.Evnelia.Services.WindowsSystem
{
	public delegate void GamepadButtonEventHandler(object sender, GamepadButtonRoutedEventArgs e);
}
