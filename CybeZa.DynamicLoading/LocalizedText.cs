/// <summary>
/// Serves the add-on's localized caption, description, button labels, messages and file-id label,
/// each looked up by key in this assembly's "LocalizedText" resources through one shared
/// ResourceManager that is created lazily.
/// </summary>
[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
internal sealed class LocalizedText {
    
    private static global::System.Resources.ResourceManager resourceManager;
    
    /// <summary>
    /// This culture is passed to every lookup; while it is null, GetString uses the current
    /// thread's UI culture.
    /// </summary>
    private static global::System.Globalization.CultureInfo resourceCulture;
    
    internal LocalizedText() {
    }
    
    /// <summary>
    ///   Returns the cached ResourceManager instance used by this class.
    /// </summary>
    internal static global::System.Resources.ResourceManager ResourceManager {
        get {
            // The manager is built on first access and reused afterwards; if no resources exist
            // under this base name, GetString throws MissingManifestResourceException.
            if (object.ReferenceEquals(resourceManager, null)) {
                resourceManager = new global::System.Resources.ResourceManager("LocalizedText", typeof(LocalizedText).Assembly);
            }
            return resourceManager;
        }
    }
    
    internal static string AllFilesMatched {
        get {
            // GetString returns null when the key is absent from the resource set it finds.
            return ResourceManager.GetString("AllFilesMatched", resourceCulture);
        }
    }
    
    internal static string Caption {
        get {
            return ResourceManager.GetString("Caption", resourceCulture);
        }
    }
    
    internal static string CheckButton {
        get {
            return ResourceManager.GetString("CheckButton", resourceCulture);
        }
    }
    
    internal static string Description {
        get {
            return ResourceManager.GetString("Description", resourceCulture);
        }
    }
    
    internal static string FileId {
        get {
            return ResourceManager.GetString("FileId", resourceCulture);
        }
    }
    
    internal static string NonMatchedFiles {
        get {
            return ResourceManager.GetString("NonMatchedFiles", resourceCulture);
        }
    }
    
    internal static string UpdateButton {
        get {
            return ResourceManager.GetString("UpdateButton", resourceCulture);
        }
    }
}
