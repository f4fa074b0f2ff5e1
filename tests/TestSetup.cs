using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using NUnit.Framework;

/// <summary>
/// Before any test: PlayerPrefs in a fresh temp folder, and the licence server stand-in started and set as
/// HTTP_PROXY (HttpClient reads the proxy once, at the first request of the run).
/// </summary>
[SetUpFixture]
public class TestSetup
{
    Process licenceServer;

    [OneTimeSetUp]
    public void Begin()
    {
        Environment.SetEnvironmentVariable("UNITY_PLAYERPREFS_DIR", Path.Combine(Path.GetTempPath(), "" + Guid.NewGuid()));

        var root = TestContext.CurrentContext.TestDirectory;
        while (File.Exists(root + "/Game.slnx") == false)
            root = Path.GetDirectoryName(root);
        var port = FreePort();
        licenceServer = Process.Start(new ProcessStartInfo("dotnet", $"run --project {root}/stubs/LicenceServer -- {port}") { RedirectStandardOutput = true });
        string line;
        while ((line = licenceServer.StandardOutput.ReadLine()) != null && line.Contains("listening") == false) { }
        Assert.IsNotNull(line);
        Environment.SetEnvironmentVariable("HTTP_PROXY", "http://127.0.0.1:" + port);
        Environment.SetEnvironmentVariable("NO_PROXY", "127.0.0.1");
    }

    [OneTimeTearDown]
    public void End() => licenceServer?.Kill(true);

    public static int FreePort()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }
}
