/*
 * Provides a hand-rolled JSON scanner and a path lookup over nested tables. ParseJSON walks the
 * text one character at a time, building Hashtables and ArrayLists and storing every scalar value
 * as a string. A stack of parent containers lets it return to the enclosing object or array when a
 * bracket closes. XMLNode resolves '>'-separated paths through nested XMLNode and XMLNodeList
 * entries.
 */
using System;
using System.Collections;

public class JSON : UnityEngine.MonoBehaviour
{
	/// <summary>
	/// Assumes the input is wrapped in one outer pair of braces, which the loop skips. On a
	/// balanced input the returned table is the root, because every closing bracket pops back to
	/// its parent.
	/// </summary>
	public static Hashtable ParseJSON(string json)
	{
	    //remove starting and ending brackets
	    Hashtable obj = new Hashtable();
	    ArrayList objStack = new ArrayList();
	    ArrayList a = new ArrayList();
	    char quoteChar = '\"';
	    bool quoteMode = false;
	    // Records that a quoted string just ended, so an empty "" is still stored even though
	    // value is empty.
	    bool quoted = false;
	    string value = string.Empty;
	    String key = string.Empty;
	    Boolean isInArray = false;
	    // Characters outside quotes that are not structural, including spaces and digits, are
	    // appended to value as text.
	    for (int i = 1; i < json.Length - 1; i++)
	    {
	        char c = json[i];
	        if (c == quoteChar)
	        {
	            if (quoteMode)
	            {
	                quoteMode = false;
	                quoted = true;
	            }
	            else
	            {
	                quoteMode = true;
	                value = string.Empty;
	            }
	        }
	        else if (quoteMode)
	        {
	            value += c;
	        }
	        else if (c == '{')
	        {
	            // An object opened inside an array is appended to that array, and the array is
	            // pushed so the matching '}' restores it.
	            if (isInArray)
	            {
	                obj = new Hashtable();
	                a.Add(obj);
	                objStack.Add(a);
	                isInArray = false;
	            }
	            else
	            {
	                obj[key] = new Hashtable();
	                objStack.Add(obj);
	                obj = (Hashtable)obj[key];
	                key = string.Empty;
	            }
	            
	        }
	        else if (c == '[')
	        {
	            // A nested array is added to the current array, and the code descends into it.
	            if (isInArray)
	            {
	                a.Add(new ArrayList());
	                objStack.Add(a);
	                a = (ArrayList)a[a.Count - 1];
	            }
	            else
	            {
	                a = new ArrayList();
	                objStack.Add(obj);
	                obj[key] = a;
	                key = string.Empty;
	            }
	            isInArray = true;
	        }
	        else if (c == ']' || c == '}')
	        {
	            // A closing bracket first flushes any pending scalar. For example, in [x,y] the
	            // 'y' is added here.
	            if (quoted || value != string.Empty)
	            {
	                if (isInArray)
	                {
	                    a.Add(value);
	                }
	                else
	                {
	                    obj[key] = value;
	                    key = string.Empty;
	                }
	                quoted = false;
	                value = string.Empty;
	            }
	            // Pops the parent container, and its type decides whether parsing continues in
	            // object or array mode.
	            object node = objStack[objStack.Count - 1];
	            objStack.RemoveAt(objStack.Count - 1);
	            if (node is Hashtable)
	            {
	                obj = (Hashtable)node;
	                isInArray = false;
	            }
	            else
	            {
	                a = (ArrayList)node;
	                isInArray = true;
	            }
	        }
	        else if (c == ':')
	        {
	            key = value;
	            quoted = false;
	            value = string.Empty;
	        }
	        else if (c == ',')
	        {
	            if (quoted || value != string.Empty)
	            {
	                if (isInArray)
	                {
	                    a.Add(value);
	                }
	                else
	                {
	                    obj[key] = value;
	                    key = string.Empty;
	                }
	                quoted = false;
	                value = string.Empty;
	            }
	        }
	        else
	        {
	            value += c;
	        }
	    }
	    // Flushes a value left pending when the loop ends.
	    if (quoted || value != string.Empty)
	    {
	        if (isInArray)
	        {
	            a.Add(value);
	        }
	        else
	        {
	            obj[key] = value;
	            key = string.Empty;
	        }
	        quoted = false;
	    }
	    return obj;
	}
}

public class XMLNode : Hashtable
{
	public XMLNodeList GetNodeList(string path)
	{
		return (XMLNodeList)GetObject(path);
	}
	
	public XMLNode GetNode(string path)
	{
		return (XMLNode)GetObject(path);
	}
	
	public string GetValue(string path)
	{
		return GetObject(path) as string;
	}
		
	/// <summary>
	/// For "a&gt;0&gt;b", 'a' yields an XMLNodeList, so '0' is parsed as an index into it, and then
	/// 'b' is read from that node.
	/// </summary>
	private object GetObject(string path)
	{
		string[] parts = path.Split((char)'>');
		XMLNode node = this;
		XMLNodeList nodeList = null;
		bool isInArray = false;
		
		for (int i = 0 ; i < parts.Length ; i++)
		{
			if (isInArray)
			{
				object quark = node = (XMLNode)nodeList[int.Parse(parts[i])];
				isInArray = false;
			}
			else
			{
				object quark = node[parts[i]];
				if (quark is XMLNodeList)
				{
					nodeList = (XMLNodeList)quark;
					isInArray = true;
				}
				else
				{
					// Reaching a non-list value before the last segment logs the prefix walked so
					// far and returns that value early.
					if (i != parts.Length - 1)
					{
						string probe = string.Empty;
						for (int j = 0 ; j <= i ; j++)
                   			probe += ">" + parts[j];
						Print.Log("xml path search truncated. Wanted: " + path + " got: " + probe);
					}
					return quark;
				}
			}
		}
		// If the final segment named a list, the list itself is returned.
		if (isInArray)
			return nodeList;
		return node;
	}
}

public class XMLNodeList : ArrayList
{
}
