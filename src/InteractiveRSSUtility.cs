/*
 * Downloads a URL in a coroutine, parses the reply as RSS XML and builds up to a requested number
 * of items. Each item is a dictionary holding whichever of title, link, author, category and
 * pubdate the entry has. Callers use getRSSUpdates, which starts the coroutine; results come back
 * through the completion delegate and failures through the error delegate. One list, created in
 * Start, is cleared and refilled on every fetch, so an earlier result a caller still holds is
 * replaced.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class InteractiveRSSUtility : MonoBehaviour
{
	
	private List<Dictionary<String, String>> returnedUpdates;
	
	/// <summary>
	/// Passing this as the count asks for every item, because any count of zero or less is widened
	/// to the whole feed.
	/// </summary>
	public const int ALL_FEEDS = 0;
	public delegate void attemptReturnedError(String error);
	public delegate void finishedGettingRSSData(List<Dictionary<String,String>> feeds);
	
	private void Start()
	{
		returnedUpdates = new List<Dictionary<String, String>>();
	}
	public void getRSSUpdates(String url, int numOfUpdates, finishedGettingRSSData notifyUponCompletion, attemptReturnedError notifyOfError)
	{
		StartCoroutine(getFeedAndGenerateList(url, numOfUpdates, notifyUponCompletion, notifyOfError));
	}
	
	
	public IEnumerator getFeedAndGenerateList(String url, int desiredNumOfUpdates, finishedGettingRSSData notifyUponCompletion, attemptReturnedError notifyOfError)
	{
		WWW www = new WWW(url);
		yield return www;
		if(www.error != null)
		{
			notifyOfError(www.error);
			yield break;
		}
		
		String returnedData = www.text;
		// An empty reply skips parsing but still calls the completion delegate with the shared
		// list.
		if(returnedData.Length > 0)
		{
			XMLParser parser = new XMLParser();
			XMLNode node = parser.Parse(returnedData);
			// Selects every item under the first channel of the first rss element; the code treats
			// null as a reply without that structure.
			XMLNodeList nodeList = node.GetNodeList("rss>0>channel>0>item");
			if(nodeList == null)
			{
				notifyOfError("Bad URL or RSS");
				yield break;
			}
			int numOfItems = nodeList.length;
			// For example, asking for 10 items from a 4-item feed yields 4, and asking for 0
			// yields all 4.
			if(desiredNumOfUpdates <= 0 || desiredNumOfUpdates > numOfItems)
			{
				desiredNumOfUpdates = numOfItems;
			}
			if(returnedUpdates.Count > 0)
			{
				returnedUpdates.Clear();
			}
			for(int i = 0; i < desiredNumOfUpdates; i++)
			{
				XMLNode currentNode = (XMLNode)nodeList[i];
				Dictionary<String, String> currentItem = new Dictionary<string, string>();
				String nodeString = currentNode.GetValue("title>0>_text");
				if(nodeString != null)
				{
					currentItem.Add("title", currentNode.GetValue("title>0>_text"));
				}
				nodeString = currentNode.GetValue("link>0>_text");
				if(nodeString != null)
				{
					currentItem.Add("link", currentNode.GetValue("link>0>_text"));
				}
				nodeString = currentNode.GetValue("author>0>_text");
				if(nodeString != null)
				{
					currentItem.Add("author", currentNode.GetValue("author>0>_text"));
				}
				nodeString = currentNode.GetValue("category>0>_text");
				if(nodeString != null)
				{
					currentItem.Add("category", currentNode.GetValue("category>0>_text"));
				}
				nodeString = currentNode.GetValue("pubDate>0>_text");
				if(nodeString != null)
				{
					// The key is lowercase even though the element is pubDate, so readers must
					// look up "pubdate".
					currentItem.Add("pubdate", currentNode.GetValue("pubDate>0>_text"));
				}
				returnedUpdates.Add (currentItem);
			}
		}
		notifyUponCompletion(returnedUpdates);
	}
}
