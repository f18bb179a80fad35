/*
 * Runs a small HTTP server on port 8080 while the component is enabled and sends a UDP broadcast
 * every two seconds so that devices on the network can find it. Requests go through a mux to a
 * plain-text test endpoint, a directory listing of the saved maps and an HTML index page. Update
 * pumps the server each frame, and OnDisable stops both the server and the broadcast.
 */
using UnityEngine;
using System.Collections;

public class GameHttpServer : MonoBehaviour
{
	Garvetra.HttpServer.IHttpServer httpServer = new Garvetra.HttpServer.HttpServer();
	Garvetra.UdpBroadcast.IUdpBroadcast udpBroadcast = new Garvetra.UdpBroadcast.UdpBroadcast(15000);
	
	IEnumerator BroadcastUdp()
	{
		var broadcastData = System.Text.Encoding.ASCII.GetBytes("TelnoVioBroadcast");
		// Broadcasts every 2 seconds while this component is enabled.
		while (true)
		{
			udpBroadcast.Send(broadcastData);
			yield return new WaitForSeconds(2);
		}
	}
	
	private void OnEnable()
	{
		var mux = new Garvetra.HttpServer.Mux.SimpleMux();
		mux.AddHandler("/test$", request =>
		{
			return new Garvetra.HttpServer.HttpResponse("test", 200, "text/plain");
		});
		mux.AddHandler("/maps", new Garvetra.HttpServer.Helpers.DirectoryServe(InGameLevelEditor.EditorLevelStorage.GetMapsPath(), "/maps"));
		mux.AddHandler("/$", request =>
		{
			return new Garvetra.HttpServer.HttpResponse("<h1>TelnoVio</h1><a href=\"/maps\">Maps</a>", 200, "text/html");
		});
		httpServer.ProcessClient = request =>
		{
			return mux.Handle(request);
		};
		// The mux is wired into ProcessClient before Start, so requests that arrive as soon as the
		// server listens are already routed.
		httpServer.Start(8080);
		StartCoroutine(BroadcastUdp());
	}
	
	private void OnDisable()
	{
		httpServer.Stop();
		StopAllCoroutines();
	}

	private void Update()
	{
		httpServer.Update();
	}
}
