// The one short example that does the hosts' part: `Host.exe 911724` creates
// CybeZa.DynamicLoading.Algorithm911724 as the terminal client does (null caller, empty Hashtable),
// calls Execute() and Dispose(); `Host.exe SettingsFileCreator` creates the platform algorithm of
// that class name and calls Configure(), Initialization() and Run().
using System;
using System.Collections;
using System.Linq;
using System.Windows.Forms;

public static class Program
{
    [STAThread]
    public static int Main(string[] args)
    {
        if (args.Length != 1)
        {
            Console.Error.WriteLine("usage: Host.exe 911724 | AlgorithmDocStateAlg | AlgorithmDocStateProp | SettingsFileCreator");
            return 2;
        }
        try
        {
            Run(args[0]);
            // Windows a job leaves open (the platform's find window) stay until the user closes them.
            while (Application.OpenForms.Count > 0)
                Application.Run(Application.OpenForms[0]);
            return 0;
        }
        catch (Exception e)
        {
            Console.Error.WriteLine(e);
            return 1;
        }
    }

    public static void Run(string name)
    {
        Application.EnableVisualStyles();
        var cybeZa = typeof(CybeZa.DynamicLoading.Algorithm911701).Assembly.GetType("CybeZa.DynamicLoading.Algorithm" + name);
        if (cybeZa != null)
        {
            var algorithm = (CybeZa.Core.OnlineAlgorithm)Activator.CreateInstance(cybeZa, new object[] { null, new Hashtable() });
            try { algorithm.Execute(); }
            finally { algorithm.Dispose(); }
            return;
        }
        var selrilio = typeof(Selrilio.Weather.SettingsFileCreator).Assembly.GetTypes().FirstOrDefault(t => t.Name == name && typeof(SelrilioFW.SelrilioAlgorithm).IsAssignableFrom(t));
        if (selrilio == null)
            throw new ArgumentException("No algorithm " + name);
        var platformAlgorithm = (SelrilioFW.SelrilioAlgorithm)Activator.CreateInstance(selrilio);
        platformAlgorithm.Configure();
        platformAlgorithm.Initialization();
        platformAlgorithm.Run();
    }
}
