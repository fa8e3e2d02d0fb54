/*
 * Looks up localized texts for the stock-move algorithm through a ResourceManager that is created
 * on first use from this class's assembly. Each property reads the entry whose key equals the
 * property's own name, passing resourceCulture as the culture.
 */
using System.Resources;
using System.Globalization;

/// <summary>
///   A strongly-typed resource class, for looking up localized strings, etc.
/// </summary>
[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
internal sealed class ResourceStrings {
    
    private static global::System.Resources.ResourceManager resourceMan;
    
    /// <summary>
    /// Nothing here assigns it, so it stays null and lookups use the current UI culture.
    /// </summary>
    private static global::System.Globalization.CultureInfo resourceCulture;
    
    [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
    internal ResourceStrings() {
    }
    
    /// <summary>
    ///   Returns the cached ResourceManager instance used by this class.
    /// </summary>
    internal static global::System.Resources.ResourceManager ResourceManager {
        get {
            if (object.ReferenceEquals(resourceMan, null)) {
                // The base name is "ResourceStrings" with no namespace, so the embedded resources
                // have to be under exactly that name in this assembly.
                resourceMan = new global::System.Resources.ResourceManager("ResourceStrings", typeof(ResourceStrings).Assembly);
            }
            return resourceMan;
        }
    }
    
    /// <summary>
    /// GetString returns null when the key is absent from the resources searched, so callers can
    /// receive null.
    /// </summary>
    internal static string AlgorithmName {
        get {
            return ResourceManager.GetString("AlgorithmName", resourceCulture);
        }
    }
    
    internal static string DocumentAccepted {
        get {
            return ResourceManager.GetString("DocumentAccepted", resourceCulture);
        }
    }
    
    internal static string Msg1008 {
        get {
            return ResourceManager.GetString("Msg1008", resourceCulture);
        }
    }
    
    internal static string Msg1009 {
        get {
            return ResourceManager.GetString("Msg1009", resourceCulture);
        }
    }
    
    internal static string Msg2001 {
        get {
            return ResourceManager.GetString("Msg2001", resourceCulture);
        }
    }
    
    internal static string Msg2003 {
        get {
            return ResourceManager.GetString("Msg2003", resourceCulture);
        }
    }
    
    internal static string Msg2004 {
        get {
            return ResourceManager.GetString("Msg2004", resourceCulture);
        }
    }
    
    internal static string Msg2006 {
        get {
            return ResourceManager.GetString("Msg2006", resourceCulture);
        }
    }
    
    internal static string Msg2142 {
        get {
            return ResourceManager.GetString("Msg2142", resourceCulture);
        }
    }
    
    /// <summary>
    /// The yes/no question that Algorithm911724 shows before it finishes a document.
    /// </summary>
    internal static string Msg381 {
        get {
            return ResourceManager.GetString("Msg381", resourceCulture);
        }
    }
}
