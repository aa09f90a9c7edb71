/*
 * Builds two character sets from the assigned line-break rule assets in Awake: characters that may
 * not begin a line and characters that may not end one. In each asset, the second text row lists
 * the start-forbidden characters and the third row the end-forbidden ones; the first row is not
 * read. Rows from all assets merge into the same sets, and a space is never kept. The two query
 * methods are plain set lookups.
 */
using System.Collections.Generic;
using UnityEngine;

public class TextManager : MonoBehaviour
{
    #region Public Static Properties

    public static TextManager instance { get; private set; }

    #endregion

    #region Public Fields

    /// <summary>
    /// Read only once, in Awake. Null entries are skipped.
    /// </summary>
    public TextAsset[] LineBreakRules = new TextAsset[0];

    #endregion

    #region Private Fields

    private HashSet<char> m_LiteralsNotPermittedInTheLineStart;
    private HashSet<char> m_LiteralsNotPermittedInTheLineEnd;

    #endregion

    #region Unity

    private void Awake()
    {
        // The sets are filled before instance is published, so code that reaches this object
        // through instance finds them ready.
        InitGlyphData();
        instance = this;
    }

    private void OnDestroy()
    {
        instance = null;
    }

    #endregion

    #region Public Methods

    /// <summary>
    /// Both queries rely on InitGlyphData having run in Awake; before that the sets are null.
    /// </summary>
    public bool IsNotPermittedInTheLineStart(char _Value)
    {
        return m_LiteralsNotPermittedInTheLineStart.Contains(_Value);
    }

    public bool IsNotPermittedInTheLineEnd(char _Value)
    {
        return m_LiteralsNotPermittedInTheLineEnd.Contains(_Value);
    }

    #endregion

    #region Private Methods

    private void InitGlyphData()
    {
        m_LiteralsNotPermittedInTheLineStart = new HashSet<char>();
        m_LiteralsNotPermittedInTheLineEnd = new HashSet<char>();

        foreach (TextAsset _LineBreakRule in LineBreakRules)
        {
            if (_LineBreakRule == null)
            {
                continue;
            }

            var _FileContent = _LineBreakRule.text;
            // Rows are split on '\n' only. A row ending in '\r' would contribute that character to
            // the set too.
            var _FileRows = _FileContent.Split('\n');
            // At least three rows are needed, because rows 1 and 2 hold the rules.
            if (_FileRows.Length < 3)
            {
                Print.LogWarning("Line break rules are missing");
                continue;
            }

            var _BeforeScentences = _FileRows[1];
            var _AfterScentences = _FileRows[2];

            if (string.IsNullOrEmpty(_BeforeScentences) || string.IsNullOrEmpty(_AfterScentences))
            {
                Print.LogWarning("Line break rules are empty");
                continue;
            }

            // Every character of the row is added, so one row lists many characters without
            // separators. Characters already added from another asset stay once.
            foreach (var _MatchValue in _BeforeScentences)
            {
                if (!m_LiteralsNotPermittedInTheLineStart.Contains(_MatchValue))
                {
                    m_LiteralsNotPermittedInTheLineStart.Add(_MatchValue);
                }
            }

            // A space that appears in the row is removed, so spaces never restrict a line start.
            m_LiteralsNotPermittedInTheLineStart.Remove(' ');

            foreach (var _MatchValue in _AfterScentences)
            {
                if (!m_LiteralsNotPermittedInTheLineEnd.Contains(_MatchValue))
                {
                    m_LiteralsNotPermittedInTheLineEnd.Add(_MatchValue);
                }
            }

            // The same applies to line ends.
            m_LiteralsNotPermittedInTheLineEnd.Remove(' ');
        }
    }

    #endregion
}
