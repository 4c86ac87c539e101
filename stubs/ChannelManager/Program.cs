// STAND-IN for the OTA channel manager that the hotel interface talks to over HTTP. It serves
// http://127.0.0.1:<port>/ from a data folder holding one XML file per hotel (<HotelCode>.xml: the
// account's RequestorID, the hotel's RatePlans and its HotelReservation entries).
// A POSTed OTA_HotelRatePlanRQ gets Success and the hotel's RatePlans, an OTA_ReadRQ gets Success
// and its HotelReservations; an unknown hotel or a wrong account gets Errors. A GET gets the file
// of the data folder at that path, or 404.
// Usage: mono ChannelManager.exe <port> [data folder]
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml.Linq;

namespace ChannelManager
{
    static class Program
    {
        static readonly XNamespace Ota = "http://www.opentravel.org/OTA/2003/05";

        static void Main(string[] args)
        {
            string data = args.Length > 1 ? args[1] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data");
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + args[0] + "/");
            listener.Start();
            Console.WriteLine("Channel manager stand-in on http://127.0.0.1:" + args[0] + "/");
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                try
                {
                    if (context.Request.HttpMethod == "POST")
                        Send(context, 200, Answer(new StreamReader(context.Request.InputStream).ReadToEnd(), data));
                    else
                    {
                        string file = Path.Combine(data, context.Request.Url.AbsolutePath.TrimStart('/'));
                        if (File.Exists(file))
                            Send(context, 200, File.ReadAllText(file));
                        else
                            Send(context, 404, "Not found");
                    }
                }
                catch (Exception e)
                {
                    Send(context, 500, e.Message);
                }
            }
        }

        static void Send(HttpListenerContext context, int status, string text)
        {
            byte[] body = Encoding.UTF8.GetBytes(text);
            context.Response.StatusCode = status;
            context.Response.ContentType = "text/xml; charset=utf-8";
            context.Response.ContentLength64 = body.Length;
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
        }

        // OTA_HotelRatePlanRQ -> OTA_HotelRatePlanRS, OTA_ReadRQ -> OTA_ReadRS
        static string Answer(string request, string data)
        {
            XElement rq = XDocument.Parse(request).Root;
            XElement rs = new XElement(Ota + (rq.Name.LocalName.Replace("RQ", "") + "RS"),
                new XAttribute("TimeStamp", DateTime.Now.ToString("s")), new XAttribute("Version", "1.000"));
            XElement requestor = rq.Descendants(Ota + "RequestorID").FirstOrDefault();
            string hotelCode = (string)rq.Descendants().Attributes("HotelCode").FirstOrDefault() ?? "";
            string file = Path.Combine(data, hotelCode + ".xml");
            XElement hotel = hotelCode != "" && File.Exists(file) ? XDocument.Load(file).Root : null;
            XElement account = hotel == null ? null : hotel.Element(Ota + "RequestorID");

            if (hotel == null)
                rs.Add(Error("Unknown hotel code: " + hotelCode));
            else if (requestor == null || (string)requestor.Attribute("ID") != (string)account.Attribute("ID")
                     || (string)requestor.Attribute("MessagePassword") != (string)account.Attribute("MessagePassword"))
                rs.Add(Error("Authentication failed: wrong RequestorID or MessagePassword"));
            else if (rq.Name.LocalName == "OTA_HotelRatePlanRQ")
                rs.Add(new XElement(Ota + "Success"), hotel.Element(Ota + "RatePlans"));
            else if (rq.Name.LocalName == "OTA_ReadRQ")
            {
                rs.Add(new XElement(Ota + "Success"));
                if (hotel.Elements(Ota + "HotelReservation").Any())
                    rs.Add(new XElement(Ota + "ReservationsList",
                        new XElement(Ota + "HotelReservations", hotel.Elements(Ota + "HotelReservation"))));
            }
            else
                rs.Add(Error("Unsupported message: " + rq.Name.LocalName));
            // SendRQandGetRS reads the top-level nodes, so the declaration stands on its own line.
            return "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\r\n" + rs.ToString() + "\r\n";
        }

        static XElement Error(string text)
        {
            return new XElement(Ota + "Errors", new XElement(Ota + "Error", new XAttribute("Type", "4"), text));
        }
    }
}
