using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Sends page views to the analytics service. Each request's start, success or failure is reported
/// to the logger, GAEmptyLogger unless another one is set.
/// </summary>
public class Google
{
	private const string collectURL = "http://analytics.example/collect";

	public static Google analytics = new Google();

	private IGALogger logger_ = new GAEmptyLogger();
	private List<WWW> pending_ = new List<WWW>();

	public void logPageView(string page)
	{
		string url = collectURL + "?v=1&t=pageview&cid=" + PlayerPrefs.GetString("instanceid", string.Empty) + "&dp=" + WWW.EscapeURL(page);
		logger_.logStartRequest(url);
		pending_.Add(new WWW(url));
		reportFinishedRequests();
	}

	private void reportFinishedRequests()
	{
		foreach (WWW www in pending_.FindAll(w => w.isDone))
		{
			if (www.error == null)
				logger_.logSuccessfulRequest(www.url);
			else
				logger_.logFailedRequest(www.url, www.error);
			pending_.Remove(www);
		}
	}
}
