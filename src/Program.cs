using System;
using System.IO;
using System.Windows.Forms;

namespace Mapa {

/// <summary>
/// "-gps" starts the GPS test screen; otherwise the map starts, and opens the project file given.
/// </summary>
static class Program {

	[STAThread]
	static void Main(string[] args) {
		if (args.Length > 0 && args[0] == "-gps") {
			Application.Run(new Unit1.Form1());
		}
		else {
			Unit2.Form2 F = new Unit2.Form2();
			if (args.Length > 0) {
				F.AutoOpenProject = true;
				F.AutoOpenProjectFile = Path.GetFullPath(args[0]);
			}
			Application.Run(F);
		}
	}
}

}
