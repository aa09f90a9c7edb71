/*
 * Declares turning a long time value and an XML node into an Action.
 */
using System;
using System.Xml.Linq;
using UnityEngine;

namespace Network
{
    public interface NetEvent
    {
        Action ParseEvent(long _Time, XContainer _Node);
    }
}
