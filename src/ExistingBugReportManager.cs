/*
 * Downloads a list of known issues as tab-separated text and parses it into BugReport entries held
 * in Issues. A single lazily created instance is shared through Instance. GetLatestExistingBugs is
 * a coroutine that empties Issues, waits for the download and then replaces the list; any download
 * or parse failure leaves it empty. Each issue carries a fixed-in revision that can be compared
 * with the build stamp's revision.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class ExistingBugReportManager
{
    private const string k_baseDownloadURL = "https://docs.google.com/spreadsheets/d/SPREADSHEET_ID_PLACEHOLDER/pub?output=tsv";
    private const char k_splitToken = '\t';
    public List<BugReport> Issues = new List<BugReport>();

    private static ExistingBugReportManager s_instance;
    public static ExistingBugReportManager Instance
    {
        get
        {
            if (s_instance == null)
            {
                s_instance = new ExistingBugReportManager();
            }

            return s_instance;
        }
    }

    public IEnumerator GetLatestExistingBugs()
    {
        Issues.Clear();

        Debug.Log("Getting existing issues");
        WWW request = new WWW(k_baseDownloadURL);
        yield return request;

        if (!string.IsNullOrEmpty(request.error))
        {
            Debug.LogError("Error getting existing issues");
            yield break;
        }

        try
        {
            Issues = GetBugReportsFromTSV(request.text.Split('\n'));
        }
        catch (Exception ex)
        {
            Debug.LogException(ex);
            Issues = new List<BugReport>();
        }
    }

    private List<BugReport> GetBugReportsFromTSV(string[] a_tsvText)
    {
        List<BugReport> reports = new List<BugReport>();

        // Row zero is a header, so text with one line or none gives no reports.
        if (a_tsvText.Length <= 1)
        {
            return reports;
        }

        for (int i = 1; i < a_tsvText.Length; i++)
        {
            // Split always yields at least one cell, so a blank line still makes a report with an
            // empty title.
            string[] cells = a_tsvText[i].Split('\t');
            if (cells.Length == 0)
            {
                continue;
            }

            // title,link,fixed version

            BugReport report = new BugReport();
            if (cells.Length >= 1)
            {
                report.Title = cells[0];
            }

            if (cells.Length >= 2)
            {
                report.Link = cells[1];
            }

            if (cells.Length >= 3)
            {
                int version = -1;
                int.TryParse(cells[2], out version);
                report.FixedInVersion = version;
            }
            reports.Add(report);
        }
        return reports;
    }

    private int GetCurrentBuildVersion()
    {
        if (BuildStampManager.Instance == null || BuildStampManager.Instance.Stamp == null)
        {
            return -1;    
        }
        return BuildStampManager.Instance.Stamp.SvnRevision;
    }

    /// <summary>
    /// An issue still applies when it has no fixed revision (-1) or the current build is older. An
    /// issue fixed in 1200 applies to build 1150 but not to 1200, and an unknown build (-1) sees
    /// every issue with a positive fixed revision.
    /// </summary>
    private bool IsIssueValidForCurrentBuild(BugReport a_issue)
    {
        if (a_issue.FixedInVersion == -1)
        {
            return true;
        }
        if (GetCurrentBuildVersion() < a_issue.FixedInVersion)
        {
            return true;
        }
        return false;
    }
}
