// Stand-in for the terminal client's framework (host of the CybeZa plug-ins): the common helpers
// (CybeZa.Common.Utils), the signed-in session (CybeZa.DataProcessor, a sign-in stand-in read from
// settings) and the hidden-string lookups (ResourceStore, DataCache, InternalResourceManager),
// which return their key as the text. Called members only.
using System;
using System.Collections;
using System.Windows.Forms;
using CybeZa.Common;
using CybeZa.Database.Adapters;

public static class ResourceStore
{
    public static string k(int key) { return key.ToString(); }
}

public static class DataCache
{
    public static string i(int key) { return key.ToString(); }
}

namespace CybeZa.Resources
{
    public class InternalResourceManager
    {
        private static readonly InternalResourceManager instance = new InternalResourceManager();
        public static InternalResourceManager GetInstance() { return instance; }
        public string DetectResourceString(string key) { return key; }
    }
}

namespace CybeZa
{
    /// <summary>The signed-in user and warehouse, the field names of the server's rows and the
    /// handling of a simple procedure call's result.</summary>
    public static class DataProcessor
    {
        public static int UserId { get { return Setting("CYBEZA_USER_ID", 1); } }
        public static int WarehouseId { get { return Setting("CYBEZA_WAREHOUSE_ID", 1); } }

        public const string StoragePlaceBarcodeFieldName = "barcode";
        public const string GoodsFullNameFieldName = "tfbtrgoodsfullname";
        public const string TransitGoodsTotalCountFieldName = "ttransitgoodstotalcount";
        public const string TransitGoodsReservedCountFieldName = "ttransitgoodsreservedcount";
        public const string TransitGoodsPlannedCountFieldName = "ttransitgoodsplannedcount";
        public const string TransitGoodsAvailableCountFieldName = "ttransitgoodsavailablecount";
        public const string StoragePlaceNameFieldName = "tstorageplacename";
        public const string ApplicationsCountFieldName = "tapplicationscount";
        public const string AreaClosedForFrostNamebFieldName = "tareaclosedforfrostname";

        private static int Setting(string name, int defaultValue)
        {
            int value;
            return int.TryParse(Environment.GetEnvironmentVariable(name), out value) ? value : defaultValue;
        }

        /// <summary>Shows the procedure's message (errors always, success only when asked) and
        /// returns whether the procedure succeeded. Without a message text an error gets the
        /// generic text unless genericErrorText is false.</summary>
        public static bool HandleSimpleSpCallResult(SpCallResult result, bool showSuccessMessage = false, bool genericErrorText = true)
        {
            string message = result == null ? null : result.Message;
            if (result == null || !result.IsExecuted)
            {
                if (!string.IsNullOrEmpty(message)) Utils.ShowErrorMessage(message);
                else if (genericErrorText) Utils.ShowErrorMessage("Операция не выполнена");
                return false;
            }
            if (showSuccessMessage && !string.IsNullOrEmpty(message))
                Utils.ShowInfoMessage(message);
            return true;
        }
    }
}

namespace CybeZa.Common
{
    public static class Utils
    {
        public static void DisposeObject(object value)
        {
            var disposable = value as IDisposable;
            if (disposable != null) disposable.Dispose();
        }

        /// <summary>Calls init, which assigns the field, when the field is still null.</summary>
        public static T GetLazyPropertyValue<T>(ref T field, Action init) where T : class
        {
            if (field == null) init();
            return field;
        }

        public static T GetLazyPropertyValue<T>(ref T field) where T : class, new()
        {
            return field ?? (field = new T());
        }

        public static void ShowErrorMessage(string text)
        {
            MessageBox.Show(text, "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        public static void ShowInfoMessage(string text)
        {
            MessageBox.Show(text, "Информация", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        public static DialogResult AskQuestion(string text)
        {
            return MessageBox.Show(text, "Вопрос", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
        }

        public static bool AskYesNo(string text)
        {
            return MessageBox.Show(text, "Вопрос", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes;
        }

        public static bool CheckHashtableValueType(Hashtable table, object key, Type type)
        {
            return table != null && table[key] != null && type.IsInstanceOfType(table[key]);
        }

        /// <summary>Whether bit number <paramref name="bit"/> (0 is the lowest) is set.</summary>
        public static bool IsBitSet(int value, int bit)
        {
            return (value & (1 << bit)) != 0;
        }

        public static int ToInt32(object value)
        {
            return value == null || value is DBNull ? 0 : Convert.ToInt32(value);
        }
    }
}

// Namespaces of the terminal client that the parts name in their usings but take nothing from.
namespace CybeZa.Log { internal static class Namespace { } }
namespace CybeZa.AddonClient.API { internal static class Namespace { } }
namespace CybeZa.Common.Enumerations { internal static class Namespace { } }
namespace CybeZa.Common.ParametersAdapters { internal static class Namespace { } }
namespace CybeZa.Utilities.AppliedForms { internal static class Namespace { } }
namespace CybeZa.Utilities.SaveActPreview { internal static class Namespace { } }
namespace CybeZa.Utilities.StandardDialog { internal static class Namespace { } }
