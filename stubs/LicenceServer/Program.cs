// Stand-in for the serial-code licence server that SerialValidation.cs asks (see README): a local HTTP proxy on 127.0.0.1 that refuses every code.
// Start: dotnet run --project stubs/LicenceServer -- [port, default 18080]; point clients at it with HTTP_PROXY=http://127.0.0.1:<port>.
using System.Net;
using System.Net.Sockets;
using System.Text;

var port = args.Length > 0 ? int.Parse(args[0]) : 18080;
var listener = new TcpListener(IPAddress.Loopback, port);
listener.Start();
Console.WriteLine($"Licence server stand-in listening on 127.0.0.1:{port}");

while (true)
{
    var client = await listener.AcceptTcpClientAsync();
    _ = Task.Run(() => Answer(client));
}

static async Task Answer(TcpClient client)
{
    using (client)
    {
        var stream = client.GetStream();
        var reader = new StreamReader(stream, Encoding.ASCII);
        var requestLine = await reader.ReadLineAsync();
        while (!string.IsNullOrEmpty(await reader.ReadLineAsync()))
        {
        }
        Console.WriteLine($"{requestLine} -> refused");
        var body = Encoding.UTF8.GetBytes("error|invalid serial code");
        var head = Encoding.ASCII.GetBytes(
            $"HTTP/1.1 200 OK\r\nContent-Type: text/plain\r\nContent-Length: {body.Length}\r\nConnection: close\r\n\r\n");
        await stream.WriteAsync(head);
        await stream.WriteAsync(body);
    }
}
