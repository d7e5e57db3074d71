/*
 * Five pointer-event kinds numbered 0 to 4; OnPointerEnter, being zero, is the default.
 */
namespace uTools
{
	public enum Trigger {
		OnPointerEnter = 0x00,
		OnPointerDown = 0x01,
		OnPointerClick = 0x02,
		OnPointerUp = 0x03,
		OnPointerExit = 0x04,
	}
}
