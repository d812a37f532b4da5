/*
 * Kinds of UI control a binder can stand for; pickers use PickButton.
 */
namespace ApeCommon.Adapters
{
	public enum ControlType
	{
		Textbox,
		Slider,
		PickButton,
		CheckBox,
		Button,
		Label,
		Navigation,
		DropDown,
		Feature
	}
}
