/*
 * Schedules lightning strikes from one persistent singleton. LightningSource and LightningLight
 * components add and remove themselves from static lists as they are enabled and disabled, so they
 * can register before any manager exists. After EnableLightning, Update counts a timer down.
 * Strike then picks a random registered source, plays it and hands it to every registered light.
 * ResetStrikeTime draws the next delay, which gets shorter as LightningAmount rises.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Fentera.Environment {
    public class LightningManager : MonoBehaviour {
        private static LightningManager s_instance;

        /// <summary>
        /// Static so that registration works whatever the enable order is relative to the manager.
        /// The capacity of 5 is only an initial size.
        /// </summary>
        private static List<LightningSource> s_lightningSources = new List<LightningSource>(5);

        private static List<LightningLight> s_lightningLights = new List<LightningLight>(5);

        public static bool DoesInstanceExist {
            get { return s_instance != null; }
        }

        /// <summary>
        /// Finds or creates the manager lazily. If more than one is found, it logs and returns the
        /// first without marking it persistent. A newly created one is named after the type and, in
        /// play mode, kept across scene loads.
        /// </summary>
        public static LightningManager Instance {
            get {
                if (s_instance == null) {
                    s_instance = (LightningManager)FindObjectOfType(typeof(LightningManager));
                    if (FindObjectsOfType(typeof(LightningManager)).Length > 1) {
                        Debug.Log("More than one LightningManager exists. This should never be the case. Reopening the scene might solve this.");
                        return s_instance;
                    }

                    if (s_instance == null) {
                        GameObject singleton = new GameObject();
                        s_instance = singleton.AddComponent<LightningManager>();
                        singleton.name = ( typeof(LightningManager)).ToString();

                        if (Application.isPlaying) {
                            DontDestroyOnLoad(s_instance.gameObject);
                        }
                        Debug.Log("LightningManager instance created");
                    }
                    else {
                        if (Application.isPlaying) {
                            DontDestroyOnLoad(s_instance.gameObject);
                        }
                    }
                }
                return s_instance;
            }
            private set {
                s_instance = value;
            }
        }

        private float m_timeUntilNextStrike;

        /// <summary>
        /// The last source struck. Its StrikeTime sets the minimum gap before the next strike.
        /// </summary>
        private LightningSource m_currentSource;

        /// <summary>
        /// Used as the blend for the extra random gap, from 60 s at 0 down to 10 s at 1. Mathf.Lerp
        /// clamps values outside 0..1.
        /// </summary>
        public float LightningAmount { get; set; } = 0.25f;

        public Light MainLight { get; set; }

        public bool IsLightningEnabled { get; private set; }

        /// <summary>
        /// A fresh delay is drawn before enabling, so the first strike does not fire immediately.
        /// </summary>
        public void EnableLightning() {
            ResetStrikeTime();
            IsLightningEnabled = true;
            StopAllCoroutines();
        }

        public void DisableLightning() {
            IsLightningEnabled = false;
            StopAllCoroutines();
        }

        public static void AddSource( LightningSource a_source ) {
            s_lightningSources.Add(a_source);
        }

        public static void RemoveSource(LightningSource a_source) {
            s_lightningSources.Remove(a_source);
        }

        public static void AddLight(LightningLight a_light) {
            s_lightningLights.Add(a_light);
        }

        public static void RemoveLight(LightningLight a_light) {
            s_lightningLights.Remove(a_light);
        }

        public void Strike() {
            // ensure not disabled
            if (!IsLightningEnabled) {
                return;
            }

            // ensure we have some lightning sources
            if( s_lightningSources.Count == 0 ) {
                Debug.Log("No lightning sources. Cannot play lightning strike.");
                // Resets the timer so that this warning repeats once per delay instead of every
                // frame.
                ResetStrikeTime();
                return;
            }

            // pick a random source
            int index = UnityEngine.Random.Range(0, s_lightningSources.Count);
            m_currentSource = s_lightningSources[index];

            // play the source
            m_currentSource.Play();

            // play lighting for all lights
            for (int i = 0; i < s_lightningLights.Count; ++i) {
                s_lightningLights[i].StartStrikeLighting(m_currentSource);
            }

            ResetStrikeTime();
        }

        private void Update() {
            if (!IsLightningEnabled) {
                return;
            }

            m_timeUntilNextStrike -= Time.deltaTime;

            if (m_timeUntilNextStrike <= 0.0f) {
                Strike();
            }
        }

        /// <summary>
        /// Example: with the last source's StrikeTime of 2 and LightningAmount 0.25, the extra
        /// range is Lerp(60, 10, 0.25) = 47.5, so the next delay falls between 2 and 49.5 seconds.
        /// Before any strike, a strike time of 5 is assumed.
        /// </summary>
        private void ResetStrikeTime() {
            float strikeTime = m_currentSource != null ? m_currentSource.StrikeTime : 5.0f;

            float minStrikeTime = strikeTime;
            float maxStrikeTime = strikeTime + Mathf.Lerp(60.0f, 10.0f, LightningAmount);
            m_timeUntilNextStrike = UnityEngine.Random.Range(minStrikeTime, maxStrikeTime);
        }

        /// <summary>
        /// Keeps the first manager and destroys any later duplicate's GameObject immediately.
        /// DontDestroyOnLoad is only called in play mode.
        /// </summary>
        void Awake() {
            if (s_instance == null) {
                s_instance = this;
                if (Application.isPlaying) {
                    DontDestroyOnLoad(this);
                }
            }
            else if (s_instance != this) {
                Debug.Log("LightningManager instance destroyed. Singleton instance already exists.");
                DestroyImmediate(gameObject);
            }
        }

        /// <summary>
        /// Clears the static reference only when this object is the live instance, so destroying a
        /// duplicate leaves the singleton in place. The registration lists are not touched here.
        /// </summary>
        void OnDestroy() {
            if (s_instance == this)
                s_instance = null;

            StopAllCoroutines();
        }
    }
}
