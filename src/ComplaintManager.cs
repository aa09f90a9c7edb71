/*
 * Records complaints about players locally as combined flags per player ID and posts at most one
 * report per call to a support endpoint. Complain ORs the flags into the table, then SendComplaint
 * picks one flag and starts SendCoroutine. SendCoroutine shows a processing overlay, waits for the
 * game client to connect, builds a form with the account token and report fields, and POSTs it.
 * The POST callback runs the caller's _Done and then removes the overlay. HasComplaint reads only
 * the local table, which Uninitialize empties. The static constructor creates the component, and
 * its Awake sets instance.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using System;

public class ComplaintManager : MonoBehaviour
{
    /// <summary>
    /// Flags can be combined; None is zero.
    /// </summary>
    [Flags]
    public enum ComplaintType
    {
        None = 0,
        Avatar = 1 << 0,
        Status = 1 << 1,
        Behave = 1 << 2,
        Trading = 1 << 3,
    }

    /// <summary>
    /// Holds, for each player ID, the union of every flag reported in this session. For example,
    /// reporting Avatar (1) and then Behave (4) stores 5, so HasComplaint(id, Avatar | Behave)
    /// returns true.
    /// </summary>
    private Dictionary<ulong, ComplaintType> m_Complaints = new Dictionary<ulong, ComplaintType>();
    /// <summary>
    /// Stays null until Awake runs on the component that the static constructor creates.
    /// </summary>
    public static ComplaintManager instance;

    static ComplaintManager()
    {
        PluginUtility.CreateSinglton<ComplaintManager>();
    }

    #region Interface

    /// <summary>
    /// All flags are recorded locally, but SendComplaint posts only one report.
    /// </summary>
    public void Complain(PlayerInfo _PlayerInfo, ComplaintType _Complaint, Action _Done = null)
    {
        // A new ID is added rather than ORed, because |= needs an existing entry.
        if (m_Complaints.ContainsKey(_PlayerInfo.ID))
        {
            m_Complaints[_PlayerInfo.ID] |= _Complaint;
        }
        else
        {
            m_Complaints.Add(_PlayerInfo.ID, _Complaint);
        }

        // Runs even when the same flags were already recorded, so a repeated complaint posts
        // again.
        SendComplaint(_PlayerInfo, _Complaint, _Done);
    }

    public bool HasComplaint(ulong _ID, ComplaintType _Complaint)
    {
        if (m_Complaints.ContainsKey(_ID))
        {
            // All bits of _Complaint must be set. None therefore returns true for any player who
            // has a record.
            return (m_Complaints[_ID] & _Complaint) == _Complaint;
        }

        return false;
    }

    public void Uninitialize()
    {
        m_Complaints.Clear();
    }

    #endregion

    #region Behaviour Callbacks

    void Awake()
    {
        instance = this;
    }
    #endregion // Behaviour Callbacks

    #region Network

    void SendComplaint(PlayerInfo _PlayerInfo, ComplaintType _Complaint, Action _Done = null)
    {
        // Only the first matching flag is sent, in the order Avatar, Status, Behave, Trading. None
        // sends nothing and calls _Done at once.
        if ((_Complaint & ComplaintType.Avatar) == ComplaintType.Avatar)
        {
            // Avatar reports send the avatar but not the status, and Status reports do the
            // reverse. Behave and Trading reports send only the IDs.
            StartCoroutine(SendCoroutine("Avatar",
                                         _PlayerInfo.ID.ToString(),
                                         _PlayerInfo.Avatar,
                                         null,
                                         _Done,
                                         string.Format(AppConfig.DEFAULT_HTTP_SCHEME + "{0}/client/report/avatar", AppConfig.SUPPORT_DOMAIN_NAME)));
        }
        else if ((_Complaint & ComplaintType.Status) == ComplaintType.Status)
        {
            StartCoroutine(SendCoroutine("Status",
                                         _PlayerInfo.ID.ToString(),
                                         null,
                                         _PlayerInfo.Status,
                                         _Done,
                                         string.Format(AppConfig.DEFAULT_HTTP_SCHEME + "{0}/client/report/status", AppConfig.SUPPORT_DOMAIN_NAME)));
        }
        else if ((_Complaint & ComplaintType.Behave) == ComplaintType.Behave)
        {
            StartCoroutine(SendCoroutine("Behave",
                                         _PlayerInfo.ID.ToString(),
                                         null,
                                         null,
                                         _Done,
                                         string.Format(AppConfig.DEFAULT_HTTP_SCHEME + "{0}/client/report/chat", AppConfig.SUPPORT_DOMAIN_NAME)));
        }
        else if ((_Complaint & ComplaintType.Trading) == ComplaintType.Trading)
        {
            StartCoroutine(SendCoroutine("Trading",
                                         _PlayerInfo.ID.ToString(),
                                         null,
                                         null,
                                         _Done,
                                         string.Format(AppConfig.DEFAULT_HTTP_SCHEME + "{0}/client/report/trade", AppConfig.SUPPORT_DOMAIN_NAME)));
        }
        else
        {
            if (_Done != null)
            {
                _Done();
            }
        }
    }

    private IEnumerator SendCoroutine(string _Topic, string _DisturberId, string _Avatar, string _Status, Action _Done, string _Path)
    {
        // The overlay stays up until the POST callback removes it, after _Done.
        UIProcessing.Instantiate();

        // Checks the connection once per frame, with no time limit; at least one frame always
        // passes.
        do
        {
            yield return new WaitForEndOfFrame();
        }
        while (GameClient.instance.IsConnected == false);

        WWWForm form = new WWWForm();
        // The token and account ID are read after the connection wait, not at the moment Complain
        // was called.
        form.AddField("token", Account.instance.AuthToken);
        form.AddField("account_id", Account.instance.ID.ToString());
        form.AddField("topic", _Topic);
        form.AddField("project", HWUtils.getBundleDisplayName());

        // Empty values are left out of the form rather than sent blank.
        if (string.IsNullOrEmpty(_DisturberId) == false)
        {
            form.AddField("disturber_id", _DisturberId);
        }
        if (string.IsNullOrEmpty(_Status) == false)
        {
            form.AddField("disturber_status", _Status);
        }
        if (string.IsNullOrEmpty(_Avatar) == false)
        {
            form.AddField("disturber_avatar", _Avatar);
        }

        // The callback ignores _www, so _Done learns nothing about the response.
        HttpManager.POST("complaint sender",
                         _Path,
                         form,
                         (_www) =>
                         {
                             if (_Done != null)
                             {
                                 _Done();
                             }
                             UIProcessing.DestroyInstance();
                         });
    }

    #endregion // Network
}
