// Stand-in for the product's licence server: a tiny local HTTP server that refuses every
// activation. Start it with `dotnet run --project stubs/licence-server -- 8790` and point the
// program at it with LICENCE_SERVER_URL=http://127.0.0.1:8790/activate.
using System;
using System.IO;
using System.Net;
using System.Text;

int port = args.Length > 0 ? int.Parse(args[0]) : 8790;
var listener = new HttpListener();
listener.Prefixes.Add($"http://127.0.0.1:{port}/");
listener.Start();
Console.WriteLine($"licence server stand-in on http://127.0.0.1:{port}/activate: refusing every key");
while (true)
{
	HttpListenerContext context = listener.GetContext();
	string request = new StreamReader(context.Request.InputStream).ReadToEnd();
	Console.WriteLine($"{context.Request.HttpMethod} {context.Request.Url.AbsolutePath} {request}: refused");
	byte[] answer = Encoding.UTF8.GetBytes("REFUSED");
	context.Response.StatusCode = 403;
	context.Response.OutputStream.Write(answer, 0, answer.Length);
	context.Response.Close();
}
