using System;
using System.IO;
using CRALLib;
using DalveRo;
using HostStandIn;

namespace HostExample
{
    /// <summary>
    /// Does the host editor's part for one document: loads and configures the connector, opens
    /// the document for edit, checks it back in and shuts the connector down.
    /// Usage: HostExample &lt;serverUrl&gt; &lt;documentUrl&gt;, for example
    /// HostExample http://127.0.0.1:8080/sites/dev http://127.0.0.1:8080/sites/dev/Docs/guide.xml
    /// </summary>
    public static class Program
    {
        private const int AdapterInstanceId = 1;

        [STAThread]
        public static int Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.Error.WriteLine("usage: HostExample <serverUrl> <documentUrl>");
                return 2;
            }
            string here = AppDomain.CurrentDomain.BaseDirectory;

            HostCore core = new HostCore();
            SimpleConnector connector = new SimpleConnector();
            connector.setCoreInstance(core);
            connector.setAdapterInstanceID(AdapterInstanceId);
            connector.setHostInfo(new HostInfo(here));
            connector.configure(args[0], here, File.ReadAllText(Path.Combine(here, "privateData.xml")));

            CRresourceLocator document = core.createCRresourceLocator(args[1], AdapterInstanceId);
            ResourceLocation location = (ResourceLocation)connector.prepareToOpenResource(document, true, true, (long)OpenForValues.EDIT_OR_VIEW);
            Console.WriteLine("Opened for edit: " + location.PlaceToRetrieve.resourceID);

            Console.WriteLine("Checked in: " + connector.doCheckIn(location.ResultingResource.resourceID, false));

            connector.shutDown();
            return 0;
        }
    }
}
