/*
 * Loads an XML file and replaces each INCLUDE element with content from the file named by FILE,
 * relative to the including file's folder. Included files are expanded first; NODE selects whose
 * children are inserted, otherwise the included root is.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;


public static class XmlUtility
{
	public static XDocument LoadXDocument(string _File)
	{
		XDocument document = XDocument.Load(_File);
		Process(Path.GetDirectoryName(_File), document.Root);
		return document;
	}
	
	private static void Process(string _Folder, XElement _Node)
	{
		if (_Node.Name == "INCLUDE")
		{
			XDocument includedDocument = LoadXDocument(Path.Combine(_Folder, _Node.Attribute("FILE").Value));
			if (includedDocument != null)
			{
				XAttribute node = _Node.Attribute("NODE");
				if (node != null)
					_Node.AddAfterSelf(includedDocument.SelectElements(node.Value, null).Elements());
				else
					_Node.AddAfterSelf(includedDocument.Root);

				_Node.Remove();
			}
		}
		else
		{
			// A copy is iterated because expanding an include changes this node's children.
			foreach (XElement node in new List<XElement>(_Node.Elements()))
				Process(_Folder, node);
		}
	}
}
