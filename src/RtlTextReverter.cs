/*
 * Reorders each line on its own: TracePaires records where each opening paired sign closes, then
 * ProcessPiece walks the characters. It orders the inside of each closed pair recursively and
 * places the whole pair as one unit. Neutral signs wait in a sign buffer until the next strong
 * character, or the end of the piece, decides their side, and ProcessHunk does every placement.
 * Process stores the lines for GetResult.
 */
using System.Collections.Generic;

/// <summary>
/// Reorders bi-directional text lines so that right-to-left runs,
/// neutral signs and paired signs are displayed in the proper order.
/// </summary>
public class RtlTextReverter
{
    /// <summary>
    /// Open is an index in the whole line, PairedSign is the character value expected to close it,
    /// and Close stays null until that character is found.
    /// </summary>
    private class PairedTrace
    {
        public int Open;
        public int? Close;
        public int PairedSign;

        public PairedTrace(int _Place, int _PairedSign)
        {
            Open = _Place;
            PairedSign = _PairedSign;
            Close = null;
        }
    }

    private UIString[] m_Result;

    public void Process(UIString[] _Lines, bool _DocumentIsLtr = true)
    {
        m_Result = new UIString[_Lines.Length];
        for( int i = 0; i < _Lines.Length; i++ )
        {
            m_Result[i] = ProcessPiece( _Lines[i], TracePaires(_Lines[i]), 0, _Lines[i], _DocumentIsLtr);
        }
    }

    public UIString[] GetResult()
    {
        return m_Result;
    }

    private LinkedList<PairedTrace> TracePaires(UIString _Text)
    {
        LinkedList<PairedTrace> paires = new LinkedList<PairedTrace>();
        LinkedListNode<PairedTrace> openNode = null;
        for(int i = 0; i < _Text.Length; i++)
        {
            CharHunk hunk = _Text[i];
            
            // Closing sign.
            if(openNode != null && openNode.Value.PairedSign == hunk.ToInt32())
            {
                // Closing is tested first, so a character matching the innermost open trace's
                // partner closes it even if it is a paired sign itself.
                openNode.Value.Close = i;
                openNode = openNode.Previous;
                // Back up to the nearest trace that is still open: in "(a[b]c)" the ']' returns
                // openNode to the '(' trace.
                while(openNode != null && openNode.Value.Close != null)
                {
                    openNode = openNode.Previous;
                }
            }
            
            // Opening sign.
            else if(hunk.Direction == CharHunkDirection.Paired)
            {
                openNode = paires.AddLast(new PairedTrace(i, UIString.GetPairedSign(hunk.ToInt32())));
            }
        }
        return paires;
    }

    /// <summary>
    /// _Offset is the piece's start in _Original and is matched against trace positions. _Paires is
    /// shared with the recursive calls, which remove the traces they consume from its front.
    /// </summary>
    private UIString ProcessPiece(UIString _Piece, LinkedList<PairedTrace> _Paires, int _Offset = 0, UIString _Original = null, bool _DocumentIsLtr = true)
    {
        UIString rtl = UIString.CreateWithCapacity( _Piece.Length );
        UIString ltr = UIString.CreateWithCapacity( _Piece.Length );
        UIString sign = UIString.CreateWithCapacity( _Piece.Length );
        
        bool isPreviousRtl = false;
        bool isSign = false;

        LinkedListNode<PairedTrace> pairedTrace = _Paires.First;

        for (int i = 0; i < _Piece.Length; i++)
        {
            CharHunk charhunk = _Piece[i];
            switch (charhunk.Direction)
            {
                // A paired sign opened.
                case CharHunkDirection.Paired:
                {

                    // If sign is opening. Process next piece.
                    if(pairedTrace != null && pairedTrace.Value.Open == (i + _Offset))
                    {
                        // The front trace opens here and closes later: remove it, order the text
                        // between the two signs as its own piece, then re-read the front, since
                        // the recursion removed any nested traces.
                        if(pairedTrace.Value.Close != null)
                        {
                            PairedTrace trace = pairedTrace.Value;
                            pairedTrace = pairedTrace.Next;
                            _Paires.RemoveFirst();
                            UIString pairedProcessedPiece = ProcessPiece( _Original.Substring(trace.Open + 1, trace.Close.Value - trace.Open - 1), _Paires, trace.Open + 1, _Original, _DocumentIsLtr);
                            pairedTrace = _Paires.First;
                            pairedProcessedPiece.Prepend( _Original[ trace.Open ] );
                            pairedProcessedPiece.Append(  _Original[ trace.Close.Value ] );
                            // For a pair at 3 and 7 the wrapped piece holds 5 characters, so i
                            // becomes 7 and the loop resumes at 8.
                            i+= (pairedProcessedPiece.Length - 1);
                            ProcessHunk(ref isPreviousRtl, null, ref isSign, _DocumentIsLtr, pairedProcessedPiece, sign, ltr, rtl);
                            break;
                        }
                        // An opening sign that never closes is dropped from the list and handled
                        // as a neutral.
                        _Paires.RemoveFirst();
                        pairedTrace = _Paires.First;
                    }
                    sign.Append(charhunk);
                    isSign = true;
                    break;
                }

                // One of arabic numerals.
                case CharHunkDirection.Weak:
                {
                    // Weak Explicit.
                    UIString weakExplicit = UIString.CreateWithCapacity(1);
                    // A numeral keeps the direction of the run before it and judges pending signs
                    // by that run rather than by the document direction.
                    weakExplicit.Append(charhunk);
                     
                    // Process it independly as regular characters.
                    ProcessHunk(ref isPreviousRtl, isPreviousRtl, ref isSign, !isPreviousRtl, weakExplicit, sign, ltr, rtl);
                    break;
                }

                // Any character we don't know about(space as well for example).
                case CharHunkDirection.Neutral:
                {
                	sign.Append(charhunk);
                	isSign = true;
                	break;
                }

                // Regular languages.
                case CharHunkDirection.LeftToRight:
                case CharHunkDirection.RightToLeft:
                {
                    UIString regularChar = UIString.CreateWithCapacity(1);
                    regularChar.Append(charhunk);
                    ProcessHunk(ref isPreviousRtl, charhunk.Direction == CharHunkDirection.RightToLeft, ref isSign, _DocumentIsLtr, regularChar, sign, ltr, rtl);
                    break;
                }

                default:
                {
                    Print.LogError( "Undefined text direction: " + charhunk.Hunk );
                    break;
                }
            }
        }
        // With these arguments both branches yield the rtl local's text followed by the ltr
        // local's text; trailing signs are attached after that.
        return ProcessHunk( ref isPreviousRtl, null, ref isSign, _DocumentIsLtr, isPreviousRtl ? rtl : ltr, sign, ltr, rtl, true );
    }

    /// <summary>
    /// Callers pass ProcessPiece's ltr local as _RTL and its rtl local as _LTR, so here _RTL grows
    /// by prepending and _LTR by appending. Returns the buffer that received _Value and updates
    /// _IsPreviousRtl and _IsSign for the next character.
    /// </summary>
    private UIString ProcessHunk(
        ref bool _IsPreviousRtl,
        bool? _IsCurrentRtl,
        ref bool _IsSign,
        bool _IsLtrInherited,
        UIString _Value,
        UIString _Sign,
        UIString _RTL,
        UIString _LTR,
        bool _Last = false)
    {
        UIString output = null;
        // No direction of its own, as for a bracketed piece: it joins the previous run's side
        // together with the pending signs, which are reverted when prepended.
        if (!_IsCurrentRtl.HasValue)
        {
            // Right.
            if (_IsPreviousRtl)
            {
                if (_IsSign && !_Last)
                {
                    _RTL.Prepend(_Sign.Revert());
                }
                _RTL.Prepend(_Value);
                output = _RTL;
            }
            // Left.
            else
            {
                if (_IsSign && !_Last)
                {
                    _LTR.Append(_Sign);
                }
                _LTR.Append(_Value);
                output = _LTR;
            }
            if (_IsSign && !_Last)
            {
                _Sign.Clear();
                _IsSign = false;
            }
        }
        else if (_IsCurrentRtl.Value)
        {
            // Right.
            if (!_IsPreviousRtl)
            {
                // Clear buffer.
                if (_IsSign && !_Last)
                {
                    // Leaving a left-to-right run: pending signs end that run in a left-to-right
                    // document and otherwise go reverted before it.
                    if (_IsLtrInherited)
                    {
                        _LTR.Append(_Sign);
                    }
                    else
                    {
                        _LTR.Prepend(_Sign.Revert());
                    }
                }
                // In a right-to-left document the finished left-to-right run moves to the front of
                // _RTL, so later characters are prepended ahead of it.
                if (!_IsLtrInherited)
                {
                    _RTL.Prepend(_LTR);
                    _LTR.Clear();
                }
                if (_IsSign && !_Last)
                {
                    _Sign.Clear();
                }
                _IsSign = false; 
            }
            else if(_IsSign && !_Last)
            {
                _RTL.Prepend(_Sign.Revert());
                _Sign.Clear();
                _IsSign = false;
            }
            _IsPreviousRtl = true;
            _RTL.Prepend(_Value);
            output = _RTL;
        }
        else
        {
            // Sign.
            if (_IsSign && !_Last)
            {
                // After a right-to-left run, pending signs follow it in a left-to-right document
                // and otherwise go reverted in front of it.
                if (!_IsPreviousRtl)
                {
                    _LTR.Append(_Sign);
                }
                else if (_IsLtrInherited)
                {
                    _RTL.Append(_Sign);
                }
                else
                {
                    _RTL.Prepend(_Sign.Revert());
                }
                _Sign.Clear();
                _IsSign = false;
            }
            // Left.
            if (_IsPreviousRtl)
            {
                // In a left-to-right document the closed right-to-left run is moved onto the end
                // of _LTR.
                if (_IsLtrInherited)
                {
                    _LTR.Append(_RTL);
                    _RTL.Clear();
                }
            }
            _IsPreviousRtl = false;
            _LTR.Append(_Value);
            output = _LTR;
        }

        // Every call that is not the last clears pending signs, so only the final flush gets here:
        // trailing neutrals go at the end in a left-to-right document and reverted at the front
        // otherwise.
        if (_IsSign)
        {
            if (_Last)
            {
                if(_IsLtrInherited)
                {
                    output.Append(_Sign);
                }
                else
                {
                    output.Prepend(_Sign.Revert());
                }
                _Sign.Clear();
                _IsSign = false; 
            }
        }

        return output;
    }
}
