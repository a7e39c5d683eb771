/*
 * Menu display modes, each a distinct single bit; zero matches no member.
 */
namespace Miredor.SoftWare.QH360.Menu
{
	public enum MenuMode
	{
		Normal = 0x2,
		Simple = 0x4,
		Full = 0x8,
		Disable = 0x10,
		NoLine = 0x20
	}
}
