/*
 * Keeps a cached, filtered list of the display's resolutions and refresh rates, and wraps Unity's
 * Screen API for reading and setting the current mode. Each list is built lazily from
 * Screen.resolutions on first access and then reused, because its builder runs only while the
 * cache is null. The resolution list keeps only distinct modes inside an aspect band, sorted
 * largest first. The index helpers return positions within that ordered array.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Fentera
{
    /// <summary>
    /// Manager used to get/set resolution in-game and manage supported resolutions.
    /// This manager does not save settings in PlayerPrefs!
    /// Only the RetinaResolutionManager saves settings in player prefs for proper detection after a fresh (re)install.
    /// </summary>
    public static class ResolutionManager
    {
        // these are used to filter for arbitrary "long" resolutions
        static readonly AspectRatio s_minimumAllowedAspectRatio = new AspectRatio(16, 10);
        /// <summary>
        /// With the minimum above, accepted aspect ratios run from 1.6 to about 2.444 inclusive.
        /// For example, 1920x1080 (1.778) passes and 1024x768 (1.333) does not.
        /// </summary>
        static readonly AspectRatio s_maximumAllowedAspectRatio = new AspectRatio(22, 9);

        public struct AspectRatio
        {
            public int Width;
            public int Height;

            public AspectRatio(int a_width, int a_height)
            {
                Width = a_width;
                Height = a_height;
            }
        }

        /// <summary>
        /// List.Contains compares these by value, so two entries with the same width and height
        /// count as duplicates.
        /// </summary>
        public struct Resolution
        {
            public int Width;
            public int Height;

            public Resolution(int a_width, int a_height)
            {
                Width = a_width;
                Height = a_height;
            }
        }

        static Resolution[] s_resolutions;
        static int[] s_supportedRefreshRates;

        /// <summary>
        /// Built on first read; later reads return the same array.
        /// </summary>
        public static Resolution[] Resolutions
        {
            get
            {
                if(s_resolutions == null)
                    UpdateAvailableResolutions();

                return s_resolutions;
            }
        }

        public static int[] SupportedRerfeshRates
        {
            get
            {
                if(s_supportedRefreshRates == null)
                    UpdateAvailableRefreshRates();

                return s_supportedRefreshRates;
            }
        }

        #region Current Resolution Properties
        /// <summary>
        /// Width and Height report the game window, while RefreshRate and CurrentResolution read
        /// Screen.currentResolution, so they can differ when the game runs windowed.
        /// </summary>
        public static int Width { get { return Screen.width; } }
        public static int Height { get { return Screen.height; } }
        public static bool Fullscreen { get { return Screen.fullScreen; } }
        public static int RefreshRate { get { return Screen.currentResolution.refreshRate; } }
        public static Resolution CurrentResolution { get { return new Resolution(Screen.currentResolution.width, Screen.currentResolution.height); } }
        #endregion


        // Method to SET Resolution is simple - but a seperate method is warranted for additional filtering.
        public static void SetResolution(int a_width, int a_height, bool a_fullscreen, int a_preferredRefreshRate = 0)
        {
            // The values go straight to Screen.SetResolution and are not checked against
            // Resolutions.
            Screen.SetResolution(a_width, a_height, a_fullscreen, a_preferredRefreshRate);
        }

        #region Utility Methods
        static void UpdateAvailableResolutions()
        {
            List<Resolution> ratioCorrectResolutions = new List<Resolution>(Screen.resolutions.Length);

            for(int i = 0; i < Screen.resolutions.Length; ++i)
            {
                Resolution resolution = new Resolution(Screen.resolutions[i].width, Screen.resolutions[i].height);
                // Refresh rate is ignored here, so modes that differ only in refresh rate collapse
                // into one entry.
                if(IsResolutionAspectAcceptable(resolution) && !ratioCorrectResolutions.Contains(resolution))
                    ratioCorrectResolutions.Add(resolution);
            }

            // Sorting by descending width, then height, puts the largest accepted mode at index 0,
            // which GetDownsampledResolutionIndex relies on.
            ratioCorrectResolutions = ratioCorrectResolutions.OrderByDescending(o => o.Width).ThenByDescending(o => o.Height).ToList();

            s_resolutions = ratioCorrectResolutions.ToArray();
        }

        static void UpdateAvailableRefreshRates()
        {
            List<int> refreshRates = new List<int>();

            for(int i = 0; i < Screen.resolutions.Length; ++i)
            {
                // Collects each distinct refresh rate from all modes, without the aspect filter,
                // and then sorts them ascending.
                if(!refreshRates.Contains(Screen.resolutions[i].refreshRate))
                    refreshRates.Add(Screen.resolutions[i].refreshRate);
            }

            refreshRates.Sort();

            s_supportedRefreshRates = refreshRates.ToArray();
        }

        static bool IsResolutionAspectAcceptable(Resolution a_resolution)
        {
            // Float division avoids integer truncation; 16/10 in integers would give 1.
            float aspect = (float)a_resolution.Width / (float)a_resolution.Height;
            float minimumAspectRatio = (float)s_minimumAllowedAspectRatio.Width / s_minimumAllowedAspectRatio.Height;
            float maximumAspectRatio = (float)s_maximumAllowedAspectRatio.Width / s_maximumAllowedAspectRatio.Height;

            if(aspect >= minimumAspectRatio && aspect <= maximumAspectRatio)
                return true;

            return false;
        }

        static Resolution GetResolutionFromPlayerPrefs()
        {
            Resolution resolution = new Resolution();

            // A missing key yields -1, and the method then returns the default struct with width
            // and height 0.
            int playerPrefWidth = PlayerPrefs.GetInt("Screenmanager Resolution Width", -1);
            int playerPrefHeight = PlayerPrefs.GetInt("Screenmanager Resolution Height", -1);

            Debug.Log("Resolution from player prefs: " + playerPrefWidth + "x" + playerPrefHeight);

            if(playerPrefWidth == -1 || playerPrefHeight == -1)
                return resolution;

            resolution.Width = playerPrefWidth;
            resolution.Height = playerPrefHeight;

            return resolution;
        }

        public static int GetResolutionIndexFromPlayerPrefs()
        {
            Resolution resolution = GetResolutionFromPlayerPrefs();
            // Zero width or height is the "nothing stored" marker from
            // GetResolutionFromPlayerPrefs. A return of -1 means nothing was stored or the stored
            // size is not in Resolutions.
            if(resolution.Width == 0 || resolution.Height == 0)
                return -1;

            for(int i = 0; i < Resolutions.Length; ++i)
            {
                if(Resolutions[i].Width == resolution.Width)
                {
                    if(Resolutions[i].Height == resolution.Height)
                        return i;
                }
            }

            return -1;
        }

        public static bool IsCurrentDisplayRetina()
        {
            return (Screen.dpi >= 100.0f);
        }

        /// <summary>
        /// Returns the index of a 1/2 resolution from Resolutions.
        /// </summary>
        public static int GetDownsampledResolutionIndex()
        {
            // Resolutions must hold at least one entry. After sorting, index 0 is the largest
            // mode.
            Resolution nativeResolution = Resolutions[0];

            // Integer halving truncates: 2560x1440 gives 1280x720, and 1366x768 gives 683x384.
            Resolution downsampledResolution = new Resolution((int)(nativeResolution.Width / 2), (int)(nativeResolution.Height / 2));

            float downsampledResolutionAspectRatio = (float)downsampledResolution.Width / (float)downsampledResolution.Height;

            for(int i = 0; i < Resolutions.Length; ++i)
            {
                float resolutionAspectRatio = (float)Resolutions[i].Width / (float)Resolutions[i].Height;

                // Mathf.Approximately absorbs float rounding when comparing ratios. Because the
                // array is sorted largest first, the first match is the biggest same-aspect mode
                // that fits inside half size. For 2560x1440 that is 1280x720 if listed; otherwise
                // it is the next smaller mode with the same ratio.
                if(Mathf.Approximately(downsampledResolutionAspectRatio, resolutionAspectRatio))
                {
                    if(Resolutions[i].Width <= downsampledResolution.Width && Resolutions[i].Height <= downsampledResolution.Height)
                        return i;
                }
            }

            // Returns -1 when no mode with the same aspect fits within half size.
            return -1;
        }
        #endregion
    }
}
