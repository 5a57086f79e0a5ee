/*
 * Creates one marker per map location the first time it is enabled, parents each under this object
 * and subscribes to the map's target event. Later enables find the list non-empty, so markers are
 * not rebuilt and the handler is not added twice. Disabling hides every marker.
 */
using System.Collections.Generic;
using UnityEngine;

public class ChallengeMapMarkerManager : MonoBehaviour
{
    [SerializeField] private ChallengeMapMarker m_markerPrefab;
    [SerializeField] private ChallengeMapLocations m_challengeMapLocations;

    private List<ChallengeMapMarker> m_markers = new List<ChallengeMapMarker>();

    private void OnEnable()
    {
        if (m_markers.Count == 0)
        {
            ChallengeMap challengeMap = ChallengeMap.Instance;

            foreach (ChallengeMapLocation location in m_challengeMapLocations.AllLocations)
            {
                ChallengeMapMarker marker = ObjectUtils.Instantiate(m_markerPrefab, transform, true);

                marker.Set(location);
                m_markers.Add(marker);
            }

            challengeMap.OnTargetSet += OnTargetSet;
        }
    }

    /// <summary>
    /// Shows a marker only when its location is unlocked and its card id equals the target string;
    /// every other marker is hidden.
    /// </summary>
    private void OnTargetSet(string a_target)
    {
        for (int i = 0; i < m_markers.Count; ++i)
        {
            ChallengeMapMarker marker = m_markers[i];

            if (marker.Location.IsUnlocked && marker.Location.CardPrefab.CardData.Id == a_target)
            {
                marker.Show();
            }
            else
            {
                marker.Hide();
            }
        }
    }

    private void OnDisable()
    {
        for (int i = 0; i < m_markers.Count; ++i)
        {
            m_markers[i].Hide();
        }
    }
}
