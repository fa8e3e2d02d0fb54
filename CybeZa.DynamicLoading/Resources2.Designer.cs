#pragma warning disable 1591

/// <summary>
///   Класс строгой типизации для поиска локализованных строк и т.п.
/// </summary>
internal sealed partial class Resources2 {
    
    private static global::System.Resources.ResourceManager resourceMan;
    
    private static global::System.Globalization.CultureInfo resourceCulture;
    
    /// <summary>
    ///   Returns the cached ResourceManager instance used by this class.
    /// </summary>
    internal static global::System.Resources.ResourceManager ResourceManager {
        get {
            if (object.ReferenceEquals(resourceMan, null)) {
                resourceMan = new global::System.Resources.ResourceManager("Resources2", typeof(Resources2).Assembly);
            }
            return resourceMan;
        }
    }
    
    internal static string OperationMoved() {
        return ResourceManager.GetString("OperationMoved", resourceCulture);
    }
    
    internal static string OperationMovedInSecondPlace() {
        return ResourceManager.GetString("OperationMovedInSecondPlace", resourceCulture);
    }
    
    internal static string SelectStoragePlace() {
        return ResourceManager.GetString("SelectStoragePlace", resourceCulture);
    }
}
#pragma warning restore 1591
