using System;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Ifc;

namespace HotelIfc.Tests
{
    static class TestSupport
    {
        public static readonly string Bin = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/') + "/";

        // a new PMS folder (CONFIG.FPW, dbf/, ifc/internet/spider/xml/) with the settings pointed at it
        public static string Pms()
        {
            string root = Path.Combine(Path.GetTempPath(), "hotelifc-" + Guid.NewGuid().ToString("N")) + "/";
            Directory.CreateDirectory(root + "dbf");
            Directory.CreateDirectory(root + "ifc/internet/spider/xml");
            File.WriteAllText(root + "CONFIG.FPW", "Default=" + root.TrimEnd('/') + "\r\n");
            IfcSettings.localPath = root;
            IfcSettings.ifcPath = root + "ifc/internet/spider/";
            IfcSettings.logFile = IfcSettings.ifcPath + "spider.Log";
            IfcSettings.ifcDLFolder = root;
            IfcSettings.dBaseIV = "F";
            IfcSettings.vfp = "T";
            return root;
        }

        // the code names <Default>\IFC\internet\ too; on Linux only one spelling of the folder may exist
        public static string UpperCaseIfcFolder()
        {
            string root = Pms();
            Directory.Delete(root + "ifc", true);
            IfcSettings.ifcPath = root + "IFC/internet/spider/";
            IfcSettings.logFile = IfcSettings.ifcPath + "spider.Log";
            Directory.CreateDirectory(IfcSettings.ifcPath);
            return root + "IFC/internet/";
        }

        // the first table of the XML, as DataSet.ReadXml infers it
        public static DataTable Table(string xml)
        {
            DataSet ds = new DataSet();
            ds.ReadXml(new StringReader(xml));
            return ds.Tables[0];
        }

        public static string Log()
        {
            return File.Exists(IfcSettings.logFile) ? File.ReadAllText(IfcSettings.logFile) : "";
        }

        public static int FreePort()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }
    }

    // the channel-manager stand-in, started as the README starts it, on a free loopback port
    sealed class ChannelManagerStandIn : IDisposable
    {
        public readonly string Url;
        private readonly Process process;

        public ChannelManagerStandIn(string dataFolder = "")
        {
            int port = TestSupport.FreePort();
            process = Process.Start(new ProcessStartInfo("mono", "\"" + TestSupport.Bin + "ChannelManager.exe\" " + port + " " + dataFolder)
            { UseShellExecute = false, RedirectStandardOutput = true });
            process.StandardOutput.ReadLine(); // it says so once it listens
            Url = "http://127.0.0.1:" + port + "/";
        }

        public void Dispose()
        {
            process.Kill();
            process.WaitForExit();
        }
    }
}
