using System.Collections.Generic;

// Node Classes for Handling XML Files with Custom Tag Syntax as Trees

public class grandParentNode
{
	/// <summary>
	/// Fields start as empty strings and empty collections rather than null, so callers can read or
	/// append without null checks.
	/// </summary>
	public string tagName = "";
	public string innerText = "";
	public System.Collections.Generic.Dictionary<string, string> attributes = new Dictionary<string, string>();
	/// <summary>
	/// Children are typed as parentNode, which fixes the tree at three levels.
	/// </summary>
	public List<parentNode> children = new List<parentNode>();
    
	/// <summary>
	/// Replaces only the tag name and text; attributes and children keep what they already hold.
	/// </summary>
	public void set(string _tagName, string _innerText)
	{
		tagName = _tagName;
		innerText = _innerText;
	}
}

public class parentNode
{
	public string tagName = "";
	public string innerText = "";
	public System.Collections.Generic.Dictionary<string, string> attributes = new Dictionary<string, string>();
	/// <summary>
	/// nodeData has no children list, so nesting ends at this level.
	/// </summary>
	public List<nodeData> children = new List<nodeData>();
    
	public void set(string _tagName, string _innerText)
	{
		tagName = _tagName;
		innerText = _innerText;
	}
}

public class nodeData
{
	public string tagName = "";
	public string innerText = "";
	public System.Collections.Generic.Dictionary<string, string> attributes = new Dictionary<string, string>();
    
	public void set(string _tagName, string _innerText)
	{
		tagName = _tagName;
		innerText = _innerText;
	}
}
