/*
 * Starts the Cocoa application; Init must run before Main.
 */
using AppKit;

namespace MacMBoxExport
{
	static class MainClass
	{
		static void Main(string[] args)
		{
			NSApplication.Init();
			NSApplication.Main(args);
		}
	}
}
