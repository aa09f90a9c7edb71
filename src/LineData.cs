/*
 * Holds one payline from XML: the OFFSETS string as ID, its parsed offsets, and a group key built
 * from the steps between neighbouring offsets. Intersects compares offsets position by position,
 * while Similar compares only the group keys.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using System.Linq;
using UnityEngine;

/// <summary>
/// Contains all base line data.
/// 
/// Warning: Do not use aliases in the namespaces, because this can damage xml-serializer.
/// </summary>
public class LineData {

    #region Variables

    public readonly string ID;
    public readonly int[] Offsets;

    private readonly long m_GroupID;

    #region Primes

    private static readonly int[] Primes = new int[] { 2, 3, 5, 7, 11, 13, 17, 19, 23, 29, 31, 37,
        41, 43, 47, 53, 59, 61, 67, 71
    };

    #endregion

    #endregion


    #region Constructors
		
	/// <summary>
	/// The key multiplies two primes per step, at index j*Length+2 plus and minus the step, so it
	/// depends only on step sizes and not on the starting row or the step's sign. Example: offsets
	/// {0,1,1} give 7*3 and then 13*13, which is 3549, the same as {1,2,2}.
	/// </summary>
	public LineData(XElement _Node) {
        this.ID = _Node.GetStrAttr("OFFSETS", string.Empty);
        this.Offsets = SlotsUtils.ParseOffsets(ID);

        int vectorID = 1;
        int height = 1;

        for (int i = 1; i < this.Offsets.Length; i++) {
            int j = i - 1;
            int offset = this.Offsets[i] - this.Offsets[j];
            int index = j * this.Offsets.Length + 2;
            vectorID *= Primes[index + offset];
            vectorID *= Primes[index - offset];
        }

        this.m_GroupID = Utility.GetPerfectHash(vectorID, height);
	}

    #endregion


    public SlotsLineColor Color { get; set; }


    #region static

    public static LineData[] ParseAll(IEnumerable<XElement> _Nodes) {
        return _Nodes.Select(_Node => new LineData(_Node)).ToArray();
    }

    /// <summary>
    /// True when both lines share a row in any column they both have; a null line gives false.
    /// </summary>
    public static bool Intersects(LineData _A, LineData _B) {
        if(_A == null || _B == null)
            return false;

        for(int i = 0, minLenght = Mathf.Min(_A.Offsets.Length, _B.Offsets.Length); i < minLenght; i++) {
            if(_A.Offsets[i] == _B.Offsets[i])
                return true;
        }

        return false;
    }

    public static bool Similar(LineData _A, LineData _B) {
        if(_A == null || _B == null)
            return false;

        return (_A.m_GroupID == _B.m_GroupID);
    }

    #endregion

}
