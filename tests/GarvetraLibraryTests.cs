/*
 * Tests the library parts that work without an engine scene: PersistentFileStore saving and
 * recovery, HttpServer with SimpleMux and DirectoryServe, UdpBroadcast, and the Translator with
 * its locale files. Store tests check state by opening a new PersistentFileStore on the same path,
 * so they read what reached disk rather than memory. Server tests take a free port, start the
 * server and call its Update in a loop while the client waits, and stop it in finally.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading.Tasks;
using Garvetra.DataStore;
using Garvetra.HttpServer;
using Garvetra.HttpServer.Helpers;
using Garvetra.HttpServer.Mux;
using Garvetra.Unity.Localization;
using Xunit;

public class GarvetraLibraryTests
{
    static string NewTempFolder()
    {
        // A new GUID-named folder, so tests never share a file.
        string dir = Path.Combine(Path.GetTempPath(), "garvetra-tests-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        return dir;
    }

    [Fact]
    public void PersistentFileStore_ValueSavedIsReadByANewStore()
    {
        string path = Path.Combine(NewTempFolder(), "store.bin");
        var store = new PersistentFileStore(path);
        store.SetValue("level", 7);
        store.SetValue("name", "Chubby");
        store.Save();

        var reread = new PersistentFileStore(path);
        Assert.Equal(7, reread.GetValue("level"));
        Assert.Equal("Chubby", reread.GetValue("name"));
        // Keys never set read as null.
        Assert.Null(reread.GetValue("missing"));
    }

    [Fact]
    public void PersistentFileStore_DamagedFileFallsBackToOldCopy()
    {
        string path = Path.Combine(NewTempFolder(), "store.bin");
        var store = new PersistentFileStore(path);
        store.SetValue("level", 1);
        store.Save();
        store.SetValue("level", 2);
        store.Save();
        // The second save keeps the first one in path + ".old".
        Assert.True(File.Exists(path + ".old"));

        // Overwrites the main file with bytes that are not the last save; the new store then falls
        // back to the old copy and reads 1.
        File.WriteAllBytes(path, new byte[] { 65, 72, 79, 89, 69, 78, 67, 1, 2, 3 });

        Assert.Equal(1, new PersistentFileStore(path).GetValue("level"));
    }

    [Fact]
    public void PersistentFileStore_DamagedFileWithoutOldCopyStartsEmpty()
    {
        string path = Path.Combine(NewTempFolder(), "store.bin");
        // A damaged file with no .old copy: the store starts empty instead of throwing.
        File.WriteAllBytes(path, new byte[] { 1, 2, 3 });

        var store = new PersistentFileStore(path);
        Assert.False(store.HasValue("level"));
    }

    [Fact]
    public void PersistentFileStore_ValueThatCannotBeSerializedLeavesTheLastGoodSave()
    {
        string path = Path.Combine(NewTempFolder(), "store.bin");
        var store = new PersistentFileStore(path);
        store.SetValue("level", 1);
        store.Save();
        store.SetValue("level", 2);
        // A MemoryStream value makes the save fail; the file keeps level 1 through two failed Save
        // calls and two SaveAsync calls, checked after 300 ms sleeps.
        store.SetValue("stream", new MemoryStream());
        store.Save();
        store.Save();
        Assert.Equal(1, new PersistentFileStore(path).GetValue("level"));

        store.SaveAsync();
        System.Threading.Thread.Sleep(300);
        store.SaveAsync();
        System.Threading.Thread.Sleep(300);
        Assert.Equal(1, new PersistentFileStore(path).GetValue("level"));
    }

    [Fact]
    public void PersistentFileStore_SaveAfterQueuedSaveAsyncsIsTheOneKept()
    {
        string path = Path.Combine(NewTempFolder(), "store.bin");
        var store = new PersistentFileStore(path);
        // Fifty SaveAsync calls are queued, then a synchronous Save of 100. After 500 ms, none of
        // the queued saves may have overwritten it.
        for (int i = 1; i <= 50; i++)
        {
            store.SetValue("level", i);
            store.SaveAsync();
        }
        store.SetValue("level", 100);
        store.Save();
        System.Threading.Thread.Sleep(500);
        Assert.Equal(100, new PersistentFileStore(path).GetValue("level"));
    }

    [Fact]
    public void PersistentFileStore_OnlyTheOldCopyLeftIsLoaded()
    {
        string path = Path.Combine(NewTempFolder(), "store.bin");
        var store = new PersistentFileStore(path);
        store.SetValue("level", 1);
        store.Save();
        // Only the .old copy is left, with no main file at path.
        File.Move(path, path + ".old");

        Assert.Equal(1, new PersistentFileStore(path).GetValue("level"));
    }

    /// <summary>
    /// Calls the server's Update every 5 ms for up to 20 seconds while the request runs, since
    /// nothing else drives the server here.
    /// </summary>
    static HttpResponseMessage Get(HttpServer server, HttpClient client, string url)
    {
        Task<HttpResponseMessage> request = client.GetAsync(url);
        var clock = Stopwatch.StartNew();
        // The server answers from Update, as GameHttpServer's Update would call it
        while (!request.IsCompleted && clock.Elapsed < TimeSpan.FromSeconds(20))
        {
            server.Update();
            System.Threading.Thread.Sleep(5);
        }
        Assert.True(request.IsCompleted, "no answer for " + url);
        return request.Result;
    }

    [Fact]
    public void HttpServer_AnswersThroughMuxAndDirectoryServe()
    {
        string maps = NewTempFolder();
        File.WriteAllText(Path.Combine(maps, "level1.json"), "{\"SizeX\":5}");
        var mux = new SimpleMux();
        mux.AddHandler("/test$", request => new HttpResponse("test", 200, "text/plain"));
        mux.AddHandler("/maps", new DirectoryServe(maps, "/maps"));
        // Serves a folder that is never created, so its listing is expected to be an empty 200
        // answer.
        mux.AddHandler("/empty", new DirectoryServe(Path.Combine(maps, "not-created"), "/empty"));

        // Port 0 lets the OS pick a free port, released again before the server binds it.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();

        var server = new HttpServer();
        server.ProcessClient = mux.Handle;
        server.Start(port);
        try
        {
            using (var client = new HttpClient())
            {
                // Connection: close on every request, so each Get uses a new connection.
                client.DefaultRequestHeaders.ConnectionClose = true;
                string root = "http://127.0.0.1:" + port;

                HttpResponseMessage test = Get(server, client, root + "/test");
                Assert.Equal(HttpStatusCode.OK, test.StatusCode);
                Assert.Equal("test", test.Content.ReadAsStringAsync().Result);

                HttpResponseMessage listing = Get(server, client, root + "/maps");
                Assert.Equal(HttpStatusCode.OK, listing.StatusCode);
                // Each listing entry links the file with its name and length; 11 is the byte count
                // of the content written above.
                Assert.Contains("<a href=\"/maps/level1.json\">level1.json - 11</a>", listing.Content.ReadAsStringAsync().Result);

                HttpResponseMessage file = Get(server, client, root + "/maps/level1.json");
                Assert.Equal(HttpStatusCode.OK, file.StatusCode);
                Assert.Equal("application/json", file.Content.Headers.ContentType.MediaType);
                Assert.Equal("{\"SizeX\":5}", file.Content.ReadAsStringAsync().Result);

                // A missing file under /maps and a path no handler matches both give 404.
                Assert.Equal(HttpStatusCode.NotFound, Get(server, client, root + "/maps/other.json").StatusCode);
                Assert.Equal(HttpStatusCode.NotFound, Get(server, client, root + "/nothing").StatusCode);

                HttpResponseMessage empty = Get(server, client, root + "/empty/");
                Assert.Equal(HttpStatusCode.OK, empty.StatusCode);
                Assert.Equal("", empty.Content.ReadAsStringAsync().Result);
            }
        }
        finally
        {
            server.Stop();
        }
    }

    [Fact]
    public void HttpServer_AClientResetMidRequestLeavesTheServerAnswering()
    {
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();

        var server = new HttpServer();
        server.ProcessClient = request => new HttpResponse("test", 200, "text/plain");
        server.Start(port);
        try
        {
            using (var dropped = new TcpClient())
            {
                dropped.Connect(IPAddress.Loopback, port);
                dropped.GetStream().Write(System.Text.Encoding.ASCII.GetBytes("GET /test HTTP/1.1\r\n"));
                // Sends only a request line; linger 0 makes disposing reset the connection, and
                // after 200 ms the server must still answer the next client.
                dropped.LingerState = new LingerOption(true, 0);
            }
            System.Threading.Thread.Sleep(200);
            using (var client = new HttpClient())
                Assert.Equal("test", Get(server, client, "http://127.0.0.1:" + port + "/test").Content.ReadAsStringAsync().Result);
        }
        finally
        {
            server.Stop();
        }
    }

    [Fact]
    public void UdpBroadcast_SendsToTheAddressFromTheSetting()
    {
        Environment.SetEnvironmentVariable(Garvetra.UdpBroadcast.UdpBroadcast.AddressSetting, "127.0.0.1");
        // The receiver takes a free port, and the broadcast is built to send to it.
        using (var receiver = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
        using (var broadcast = new Garvetra.UdpBroadcast.UdpBroadcast(((IPEndPoint)receiver.Client.LocalEndPoint).Port))
        {
            // Receive fails after 5 s instead of blocking forever.
            receiver.Client.ReceiveTimeout = 5000;
            broadcast.Send(System.Text.Encoding.ASCII.GetBytes("TelnoVioBroadcast"));
            IPEndPoint sender = null;
            Assert.Equal("TelnoVioBroadcast", System.Text.Encoding.ASCII.GetString(receiver.Receive(ref sender)));
        }
    }

    [Fact]
    public void Translator_GivesEnglishSwitchesLanguageAndReturnsUnknownKey()
    {
        Translator.Configuration = new LocalizationConfiguration();
        Translator translator = Translator.Instance;
        try
        {
            translator.SetLanguage("en");
            Assert.Equal("en", translator.CurrentLanguage);
            Assert.Equal("Fire burns! Do not roll into it.", Translator.T("GAMEMECHANICS_FIRE"));
            // The second argument is filled into the text as the level number.
            Assert.Equal("Level 12 is still locked. Finish the levels before it first.", Translator.T("LEVELSELECTION_LEVEL_LOCKED", "12"));

            bool changed = false;
            Action onChanged = () => changed = true;
            translator.OnLanguageChanged += onChanged;
            translator.SetLanguage("de");
            // The handler is removed right after the switch, so it does not outlive the test.
            translator.OnLanguageChanged -= onChanged;
            Assert.True(changed);
            Assert.Equal("de", translator.CurrentLanguage);
            Assert.Equal("Feuer brennt! Roll nicht hinein.", Translator.T("GAMEMECHANICS_FIRE"));
            Assert.Equal("10 Diamanten", "WOF_10_DIAMONDS".T());

            Assert.Equal("NO_SUCH_KEY", Translator.T("NO_SUCH_KEY"));
        }
        finally
        {
            // Restores English so later tests read English texts.
            translator.SetLanguage("en");
        }
    }

    [Fact]
    public void Translator_UnknownLanguageFallsBackToDefault()
    {
        Translator translator = Translator.Instance;
        Assert.False(Translator.HasLanguage("xx"));
        translator.SetLanguage("xx");
        // An unknown code selects the default language, en.
        Assert.Equal("en", translator.CurrentLanguage);
    }

    [Fact]
    public void SupportedLanguages_EveryListedLocaleHasADeviceLanguage()
    {
        var mapped = new HashSet<string>();
        // Every SystemLanguage value is tried; the locales they map to must together equal
        // SupportedLanguages.Languages, none missing and none extra.
        foreach (UnityEngine.SystemLanguage language in Enum.GetValues(typeof(UnityEngine.SystemLanguage)))
        {
            string locale = SupportedLanguages.ToLanguageString(language);
            if (locale != null)
            {
                mapped.Add(locale);
            }
        }
        Assert.Equal(new HashSet<string>(SupportedLanguages.Languages), mapped);
    }

    [Fact]
    public void Translations_EveryLocaleHasTheEnglishKeys()
    {
        var english = new List<string>(new TranslationLoader("en").Translations.Keys);
        english.Sort();
        var german = new List<string>(new TranslationLoader("de").Translations.Keys);
        german.Sort();
        // Keys are compared sorted, so their order in the files does not matter; German must have
        // exactly the English keys.
        Assert.Equal(english, german);
    }
}
