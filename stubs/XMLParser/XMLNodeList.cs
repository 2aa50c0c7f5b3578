// Stand-in for the XMLNodeList class of the Unity-community XMLParser script: only the members
// the app's scripts call, an ordered list of the same-named child XMLNodes.

using System;
using System.Collections.Generic;

public class XMLNodeList
{
	private readonly List<XMLNode> nodes = new List<XMLNode>();

	// InteractiveRSSUtility reads the lowercase "length" (UnityScript style).
	public int length
	{
		get { return nodes.Count; }
	}

	public XMLNode this[int index]
	{
		get { return nodes[index]; }
	}

	internal void Add(XMLNode node)
	{
		nodes.Add(node);
	}
}
