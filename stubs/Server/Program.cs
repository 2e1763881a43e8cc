// Stand-in for the brand's web server that the showroom app talks to; run as `mono Server.exe <port> [dataDir]`.
//
// The real server is not part of the project. This console program replaces it on this machine:
// it listens on http://127.0.0.1:<port>/ and answers every request the app makes (POST /api with
// a=rlistxml, sceneuse, cuslist, addcustomer, ordergetcode, orderadd, orderlist, orderinfo,
// orderdel, delproduct, modify, modifytel, uploadvr, and for the missing classes imagecode,
// sendcode, feedback and productview), plus the URLs its replies hand out: file downloads (/f/<title>), order images and
// paving (/order/<id>/...), the customer-address form and its polling URL (/addr?id=), the binding
// page (/bind?id=), VR panoramas (/vr?id=), product QR links (/qr?id=<productId>) and the SMS
// inbox of the stand-in phone (/sms?tel=).
// Its state lives in files under dataDir (default <cwd>/data/server); the first start copies the
// Seed folder that ships next to the exe (brand 20 data, help page, user demo001's products, scene
// catalogue), all made for this project. ServerHost.Start/Stop run it in-process for tests.
using System;
using System.IO;
using System.Threading;

namespace Server
{
    internal static class Program
    {
        static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 8090;
            string dataDir = args.Length > 1 ? args[1] : Path.Combine(Directory.GetCurrentDirectory(), "data", "server");
            ServerHost.Start(port, dataDir);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
