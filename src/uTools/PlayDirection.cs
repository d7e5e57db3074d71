/*
 * Reverse and Forward are -1 and 1; Toggle, being zero, is the default.
 */
namespace uTools
{
	public enum PlayDirection {
		Reverse = -0x01,
		Toggle = 0x00,
		Forward = 0x01,
	}
}
