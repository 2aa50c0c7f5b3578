// Stand-in for the Unity-community XMLParser script: only the members the app's scripts call
// (InteractiveRSSUtility), handing on to System.Xml.Linq. Parse gives a root XMLNode whose child
// lists are keyed by element name; text content is under "_text".

using System;
using System.IO;
using System.Xml;
using System.Xml.Linq;

public class XMLParser
{
	// Returns the document node: "rss>0>channel>0>item" starts from here. Input that is not
	// well-formed XML gives an empty root node (so GetNodeList returns null and the caller
	// reports "Bad URL or RSS") instead of an exception.
	public XMLNode Parse(string content)
	{
		XMLNode root = new XMLNode();
		if (content == null)
		{
			return root;
		}
		// Downloaded text can start with a byte-order mark or blank lines before <?xml ...?>.
		content = content.TrimStart('\uFEFF', ' ', '\t', '\r', '\n');
		XmlReaderSettings settings = new XmlReaderSettings
		{
			DtdProcessing = DtdProcessing.Ignore,
			XmlResolver = null,
			IgnoreWhitespace = true,
		};
		XDocument document;
		try
		{
			using (XmlReader reader = XmlReader.Create(new StringReader(content), settings))
			{
				document = XDocument.Load(reader);
			}
		}
		catch (XmlException)
		{
			return root;
		}
		if (document.Root != null)
		{
			root.AddChild(document.Root.Name.LocalName, Build(document.Root));
		}
		return root;
	}

	private static XMLNode Build(XElement element)
	{
		XMLNode node = new XMLNode();
		string text = null;
		foreach (XNode child in element.Nodes())
		{
			XElement childElement = child as XElement;
			if (childElement != null)
			{
				node.AddChild(childElement.Name.LocalName, Build(childElement));
				continue;
			}
			// XCData derives from XText, so CDATA sections count as text too.
			XText childText = child as XText;
			if (childText != null)
			{
				text = text + childText.Value;
			}
		}
		if (text != null)
		{
			node.SetText(text);
		}
		return node;
	}
}
