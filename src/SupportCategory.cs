/*
 * Holds one support category, meaning a title, an image id and a list of support questions. It
 * reports whether the category has any questions and whether it is just one article with sending
 * off.
 */
using System.Collections.Generic;

public class SupportCategory
{
    public readonly List<SupportItem> Questions;
    public readonly string ImageId;
    public readonly string Title;

    public SupportCategory(string _Title,
        string _ImageID,
        List<SupportItem> _Questions = null)
    {
        Questions = _Questions;
        Title = _Title;
        ImageId = _ImageID;
    }

    public bool IsValid
    {
        get
        {
            // A null or empty list makes the category invalid, and UISupport then builds no page
            // for it.
            return Questions != null && Questions.Count > 0;
        }
    }

    public bool IsSimple
    {
        get
        {
            return IsValid && Questions.Count == 1 && !Questions[0].AllowSend;
        }
    }
}
