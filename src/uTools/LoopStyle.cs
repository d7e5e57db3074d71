/*
 * Three loop modes numbered 0 to 2; Once, being zero, is the default.
 */
namespace uTools
{
	public enum LoopStyle {
		Once = 0x00,
		Loop = 0x01,
		PingPong = 0x02,
	}
}
