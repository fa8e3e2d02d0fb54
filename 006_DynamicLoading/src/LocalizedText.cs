/// <summary>
/// This attribute makes the debugger step over the class by default.
/// </summary>
[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
internal sealed class LocalizedText {
    
    private static global::System.Resources.ResourceManager resourceManager;
    
    private static global::System.Globalization.CultureInfo resourceCulture;
    
    internal LocalizedText() {
    }
}
