// Stand-in for the small XML helper (XMLParser / XMLNode / XMLNodeList) the game's data loaders use; built on System.Xml.
using System.Collections.Generic;
using System.IO;
using System.Xml;

public class XMLNodeList : List<XMLNode> { }

public class XMLNode
{
    // "@attr" -> string, "_text" -> string, tag name -> XMLNodeList.
    readonly Dictionary<string, object> m_items = new Dictionary<string, object>();

    object Walk(string path)
    {
        object cur = this;
        foreach (string part in path.Split('>'))
        {
            if (cur is XMLNode node) { if (!node.m_items.TryGetValue(part, out cur)) return null; }
            else if (cur is XMLNodeList list && int.TryParse(part, out int i) && i >= 0 && i < list.Count) cur = list[i];
            else return null;
        }
        return cur;
    }

    public string GetValue(string path) { return Walk(path) as string; }
    public XMLNode GetNode(string path) { return Walk(path) as XMLNode; }
    public XMLNodeList GetNodeList(string path) { return Walk(path) as XMLNodeList; }

    internal void AddChild(string tag, XMLNode child)
    {
        if (!(m_items.TryGetValue(tag, out object o) && o is XMLNodeList list)) m_items[tag] = list = new XMLNodeList();
        list.Add(child);
    }

    internal static XMLNode FromElement(XmlElement e)
    {
        XMLNode n = new XMLNode();
        foreach (XmlAttribute a in e.Attributes) n.m_items["@" + a.Name] = a.Value;
        string text = null;
        foreach (XmlNode c in e.ChildNodes)
        {
            if (c is XmlElement ce) n.AddChild(ce.Name, FromElement(ce));
            else if (c is XmlText || c is XmlCDataSection) text += c.Value;
        }
        if (text != null) n.m_items["_text"] = text;
        return n;
    }
}

public static class XMLParser
{
    public static XMLNode Parse(string xml)
    {
        XmlDocument doc = new XmlDocument();
        XmlReaderSettings settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, IgnoreComments = true, XmlResolver = null };
        using (XmlReader reader = XmlReader.Create(new StringReader(xml.TrimStart('\uFEFF')), settings)) doc.Load(reader);
        XMLNode root = new XMLNode();
        root.AddChild(doc.DocumentElement.Name, XMLNode.FromElement(doc.DocumentElement));
        return root;
    }
}
