// Stand-in for the two licence servers, which cannot be had here: the licence web service
// (/apilicencia/...) and the licence proxy (/getping, /getlicencia, /getinidata, /puesto/delete).
// It prints each request and refuses every one with 401 Unauthorized: it grants no licence.
using System;
using System.IO;
using System.Net;
using System.Threading;

namespace LicenceServer
{
    public class Program
    {
        public static void Main(string[] args)
        {
            string url = args.Length > 0 ? args[0] : "http://127.0.0.1:8080/";
            Iniciar(url);
            Console.WriteLine("Escuchando en " + url);
            Thread.Sleep(Timeout.Infinite);
        }

        public static HttpListener Iniciar(string url)
        {
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(url);
            listener.Start();
            new Thread(() =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext ctx;
                    try
                    {
                        ctx = listener.GetContext();
                    }
                    catch (Exception)
                    {
                        return;
                    }
                    string body = new StreamReader(ctx.Request.InputStream).ReadToEnd();
                    Console.WriteLine(ctx.Request.HttpMethod + " " + ctx.Request.Url.AbsolutePath + " " + body);
                    ctx.Response.StatusCode = (int)HttpStatusCode.Unauthorized;
                    ctx.Response.Close();
                }
            }) { IsBackground = true }.Start();
            return listener;
        }
    }
}
