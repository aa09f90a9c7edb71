/*
 * Turns server-sent A/B test elements into flags that decide which login mini-buttons to show.
 * SupportedTests lists the test IDs this client can join. Parse starts from a Default instance
 * with both flags off. It reads each element's TEST and GROUP attributes, sets the matching flag
 * and records every group it reads. Tests with no case of their own, including the Facebook reward
 * test, still add their group.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;

public class ABTest
{
    private const string SHOW_TWO_MINIBUTTONS_TEST_ID = "140";
    private const string HIDE_SIGNIN_MINIBUTTON_TEST_ID = "150";
    private const string ENABLE_FB_LOGIN_REWARD_TEST_ID = "230";

    public ABTest()
    {
        AffectedGroups = null;
        ShowTwoMinibuttons = false;
        HideSigninMinibutton = false;
    }

    public static List<string> SupportedTests
    {
        get
        {
            var sTests = new List<string>();
            sTests.Add(HIDE_SIGNIN_MINIBUTTON_TEST_ID);
            // The two-minibutton test is offered on non-HD builds, or whenever APP_ID is zero.
            if (!AppConfig.IS_HD || AppConfig.APP_ID == 0)
                sTests.Add(SHOW_TWO_MINIBUTTONS_TEST_ID);
            // Offered only when a social manager exists and the account is Facebook; Parse sets no
            // flag for this test.
            if (SocialManager.Instance != null && SocialManager.Instance.AccountType == AccountType.Facebook)
                sTests.Add(ENABLE_FB_LOGIN_REWARD_TEST_ID);
            return sTests;
        }
    }

    public List<string> AffectedGroups { get; private set; }

    public bool ShowTwoMinibuttons { get; private set; }
    
    public bool HideSigninMinibutton { get; private set; }

    public static ABTest Default
    {
        // Each read returns a new instance, so callers do not share one mutable default.
        get { return new ABTest(); }
    }

    public static ABTest Parse(IEnumerable<XElement> _Tests)
    {
        var test = Default;
        if (_Tests != null)
        {
            foreach (var sTest in _Tests)
            {
                var testName = sTest.GetStrAttr("TEST", string.Empty);
                var group = sTest.GetStrAttr("GROUP", string.Empty).Trim();

                Print.Log("Check ab-test: " + testName + " with group: " + @group);
                switch (testName)
                {
                    case SHOW_TWO_MINIBUTTONS_TEST_ID:
                        // Only group 142 turns the flag on; 141 and any other group, an empty one
                        // included, leave it false.
                        if (@group == "141")
                            test.ShowTwoMinibuttons = false;
                        else if (@group == "142")
                            test.ShowTwoMinibuttons = true;
                        else
                            test.ShowTwoMinibuttons = false;
                        break;
                    case HIDE_SIGNIN_MINIBUTTON_TEST_ID:
                        if (@group == "151")
                            test.HideSigninMinibutton = false;
                        else if (@group == "152")
                            test.HideSigninMinibutton = true;
                        else
                            test.HideSigninMinibutton = false;
                        break;
                    default:
                        break;
                }

                // AffectedGroups stays null when no elements are given and is created on the first
                // element; duplicate groups are kept.
                if (test.AffectedGroups == null)
                    test.AffectedGroups = new List<string>();
                test.AffectedGroups.Add(@group);
            }
        }
        return test;
    }
}
