using System.Diagnostics;

/// <summary>
///   A strongly-typed resource class, for looking up localized strings, etc.
/// </summary>
[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
internal sealed partial class Resources2 {
    private static global::System.Resources.ResourceManager s_resourceMan;

    private static global::System.Globalization.CultureInfo s_resourceCulture;

    [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode", Justification = "Resource ")]
    internal Resources2() {
    }
}
