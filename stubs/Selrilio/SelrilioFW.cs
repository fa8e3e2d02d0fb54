// Stand-in for the platform's SelrilioFW (host framework, not served by any registry):
// the algorithm base and the named parameter the algorithms take and return.
using Selrilio.Data;

namespace SelrilioFW
{
    public class Parameter
    {
        public Parameter(string name, object value) { Name = name; Value = value; }
        public string Name { get; }
        public object Value { get; }
    }

    public abstract class SelrilioAlgorithm
    {
        /// <summary>The window that started the algorithm (null when started by the host).</summary>
        public object ScriptOwner { get; set; }
        /// <summary>True when the algorithm was started from a find window.</summary>
        public bool IsFind { get; set; }

        public abstract void Configure();
        public abstract void Initialization();
        public abstract Parameter[] Run(params Parameter[] parameters);

        /// <summary>Makes the configuration ready: opens (at first use creates) the base.</summary>
        public void BuildConfiguration() { DbAPI.GetConnection(); }
    }
}
