// Stand-in for the XMLNode class of the Unity-community XMLParser script: only the members the
// app's scripts call. A node maps each child element name to an XMLNodeList, and keeps its own
// text content under the key "_text".

using System;
using System.Collections.Generic;

public class XMLNode
{
	private const string TextKey = "_text";

	private readonly Dictionary<string, XMLNodeList> children = new Dictionary<string, XMLNodeList>();
	private string text;

	// Walks a path of name>index steps, e.g. "rss>0>channel>0>item"; null when any step is missing.
	public XMLNodeList GetNodeList(string path)
	{
		return GetObject(path) as XMLNodeList;
	}

	// Same walk ending in "_text", e.g. "title>0>_text"; null when any step is missing or the
	// element has no text.
	public string GetValue(string path)
	{
		return GetObject(path) as string;
	}

	internal void AddChild(string name, XMLNode child)
	{
		XMLNodeList list;
		if (!children.TryGetValue(name, out list))
		{
			list = new XMLNodeList();
			children[name] = list;
		}
		list.Add(child);
	}

	internal void SetText(string value)
	{
		text = value;
	}

	private object GetObject(string path)
	{
		if (path == null)
		{
			return null;
		}
		object current = this;
		string[] steps = path.Split('>');
		for (int i = 0; i < steps.Length; i++)
		{
			string step = steps[i];
			XMLNode node = current as XMLNode;
			XMLNodeList list = current as XMLNodeList;
			if (node != null)
			{
				if (step == TextKey)
				{
					current = node.text;
				}
				else
				{
					XMLNodeList found;
					current = node.children.TryGetValue(step, out found) ? found : null;
				}
			}
			else if (list != null)
			{
				int index;
				if (!int.TryParse(step, out index) || index < 0 || index >= list.length)
				{
					return null;
				}
				current = list[index];
			}
			else
			{
				return null;
			}
			if (current == null)
			{
				return null;
			}
		}
		return current;
	}
}
