using System.Resources;
using System.Globalization;

namespace CybeZa.DynamicLoading.Алгоритм911724 {
    /// <summary>
    ///   Класс ресурса со строгой типизацией для поиска локализованных строк и т.д.
    /// </summary>
    // Этот класс был создан классом StronglyTypedResourceBuilder
    // с помощью такого средства, как ResGen или Visual Studio (LCG).
    // Чтобы добавить или удалить член, отредактируйте файл .ResX, а затем перезапустите ResGen
    // с параметром /str или перестройте проект VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "14.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class QueryStrings {
        
        /// <summary>
        /// Query1001 and Query1002 go through string.Format with the barcode field name. Any other
        /// braces in their text must be doubled or the formatting throws.
        /// </summary>
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal QueryStrings() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("CybeZa.DynamicLoading.Алгоритм911724.QueryStrings", typeof(QueryStrings).Assembly);
                }
                return resourceMan;
            }
        }
        
        internal static string Query1001 {
            get {
                return ResourceManager.GetString("Query1001", resourceCulture);
            }
        }
        
        internal static string Query1002 {
            get {
                return ResourceManager.GetString("Query1002", resourceCulture);
            }
        }
        
        internal static string Query1004 {
            get {
                return ResourceManager.GetString("Query1004", resourceCulture);
            }
        }
    }
}
