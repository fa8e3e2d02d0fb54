/*
 * Declares an internal, debugger-hidden class with static fields for a resource manager and a
 * culture, plus an empty internal constructor.
 */
using CybeZa.Common;
using System.Diagnostics;
using System.Globalization;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

[DebuggerNonUserCode]
internal sealed class ResourceHolder {
	private static ResourceManager resourceMan;
	private static CultureInfo resourceCulture;

	internal ResourceHolder() {
	}
}
