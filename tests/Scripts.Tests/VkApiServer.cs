using System;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;

// Runs stubs/VkApi on a free port of 127.0.0.1, once for all tests, and points the VK hosts at it.
public static class VkApiServer
{
    static string sBaseUrl;

    public static string Start()
    {
        if (sBaseUrl != null) return sBaseUrl;
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        var port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        new Thread(() => VkApi.Program.Main(new[] { port.ToString() })) { IsBackground = true }.Start();
        var baseUrl = "http://127.0.0.1:" + port;
        Environment.SetEnvironmentVariable("UNITY_URL_MAP", "https://api.vk.com=" + baseUrl + ";https://oauth.vk.com=" + baseUrl);
        using (var client = new HttpClient())
        {
            for (int i = 0; i < 100; i++)
            {
                try { client.GetAsync(baseUrl + "/blank.html").Result.EnsureSuccessStatusCode(); break; }
                catch (AggregateException) { Thread.Sleep(50); }
            }
        }
        return sBaseUrl = baseUrl;
    }

    // what the login page answers: the line the user pastes into the login screen
    public static string Authorize(int userId = 101)
    {
        var url = Start() + "/authorize?client_id=1&redirect_uri=https://oauth.vk.com/blank.html&response_type=token&user_id=" + userId;
        using (var client = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false }))
            return client.GetAsync(url).Result.Content.ReadAsStringAsync().Result;
    }
}

public static class VkSdkReset
{
    // a fresh scene and a fresh VKSdk.instance, which picks its platform by Application.platform
    public static void Scene(UnityEngine.RuntimePlatform platform = UnityEngine.RuntimePlatform.LinuxPlayer)
    {
        UnityEngine.EngineRunner.Reset();
        UnityEngine.Application.platform = platform;
        typeof(UnityVKPluginNS.VKSdk).GetField("sInstance", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
    }
}
