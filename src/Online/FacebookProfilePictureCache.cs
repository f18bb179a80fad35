/*
 * Profile pictures by URL, downloaded once and kept for the session. The engine stand-in does not
 * decode images, so a downloaded picture is a blank texture of the engine's.
 */
using System;
using System.Collections.Generic;
using BestHTTP;
using UniRx;
using UnityEngine;

namespace Online
{
public class FacebookProfilePictureCache : Garvetra.Unity.GarvetraBehaviourSingleton<FacebookProfilePictureCache>
{
	private static Dictionary<string, Texture2D> pictures = new Dictionary<string, Texture2D>();

	void Start()
	{
		hideInEditor();
	}

	/// <summary>The picture if it was downloaded already, else null.</summary>
	public static Texture2D GetPictureFromCache(string url)
	{
		Texture2D picture;
		if (url != null && pictures.TryGetValue(url, out picture))
		{
			return picture;
		}
		return null;
	}

	/// <summary>The cached picture, or downloads it; errors on a bad URL or a failed download.</summary>
	public static IObservable<Texture2D> GetPicture(string url)
	{
		return Observable.Create<Texture2D>(observer =>
		{
			Texture2D cached = GetPictureFromCache(url);
			if (cached != null)
			{
				observer.OnNext(cached);
				observer.OnCompleted();
				return null;
			}
			Uri uri;
			if (string.IsNullOrEmpty(url) || !Uri.TryCreate(url, UriKind.Absolute, out uri))
			{
				observer.OnError(new ArgumentException("No picture URL: " + url));
				return null;
			}
			new HTTPRequest(uri, HTTPMethods.Get, (request, response) =>
			{
				if (response == null || !response.IsSuccess)
				{
					observer.OnError(request.Exception ?? new Exception("Picture download failed: " + (response == null ? "no response" : response.StatusCode.ToString())));
					return;
				}
				Texture2D picture = new Texture2D(2, 2);
				picture.name = url;
				pictures[url] = picture;
				observer.OnNext(picture);
				observer.OnCompleted();
			}).Send();
			return null;
		});
	}
}
}
