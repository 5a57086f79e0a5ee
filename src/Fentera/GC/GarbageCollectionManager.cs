using System;
using System.Collections.Generic;
using UnityEngine;
using Debug = UnityEngine.Debug;
using Object = UnityEngine.Object;

namespace Fentera.GC
{
    /// <summary>
    /// Utility class and static container for GC tracking and logging.
    /// </summary>
    public class GarbageCollectionManager : MonoBehaviour, IGlobalSingleton
    {
        /// <summary>
        /// Tracks total managed memory frame by frame. Any drop between frames is counted as a
        /// garbage collection.
        /// </summary>
        private string m_notifcationString = string.Empty;
        private GUIStyle m_debugStyle = new GUIStyle();
        private Texture2D m_guiBackgroundTexture;

        /// <summary>
        /// Capacity matches the 15-entry window kept in UpdateStatistics.
        /// </summary>
        private List<long> m_previousAllocationDeltas = new List<long>(15);

        private const string k_category = "Experiments";

        public static GarbageCollectionManager Instance { get; private set; }

        /// <summary>
        /// The number of bytes currently allocated.
        /// </summary>
        public long CurrentTotalGCAllocation { get; private set; }

        /// <summary>
        /// The highest total byte allocation before the last collection reduced the heap size.
        /// </summary>
        public long MaxGCTotalAllocation { get; private set; }

        /// <summary>
        /// The amount of memory freed up by the last garbage collection event.
        /// </summary>
        public long AmountFreedLastCollection { get; private set; }

        /// <summary>
        /// The last amount the total allocated bytes changed.
        /// </summary>
        public long AllocationDeltaLastFrame { get; private set; }

        /// <summary>
        /// The largest amount the total allocated bytes has changed since the last GC occurred.
        /// </summary>
        public long LargestAllocationDeltaInFrame { get; private set; }

        /// <summary>
        /// The size of a previous steady state of allocations between Garbage Collections.
        /// </summary>
        public long AverageAllocationDeltaPerFrame { get; private set; }

        /// <summary>
        /// The amount of time passed since the last GC occurred.
        /// </summary>
        public float TimeSinceLastCollectionSeconds { get; private set; }

        /// <summary>
        /// The amount of time the mono heap was in effect from when it was last reset to when GC occured.
        /// </summary>
        public float PreviousTimeTakenUntilCollectionSeconds { get; private set; }

        /// <summary>
        /// The amount of additional frame time that was taken up by the last GC.( 
        /// </summary>
        public float PreviousFrameTimeTakenToCollectSeconds { get; private set; }

        /// <summary>
        /// Was the last Garbage Collection invoked manually?
        /// </summary>
        public bool PreviousCollectionWasManuallyInvoked { get; private set; }

        [Debug("Enable GC Debug", "Displays statistics about GC")]
        [DebugCategory("Options")]
        public static bool EnableGCDebugGUI { get; set; }

        [Debug("Enable GC Indicator", "Enables an indicator that appears for a short time when GC occurs")]
        [DebugCategory("Options")]
        public static bool EnableGCIndicator { get; set; }

        #region Unity

        private void Awake()
        {
            Instance = this;
            DontDestroyOnLoad(this);

            // A 1x1 half-transparent black texture used as the debug style background.
            m_guiBackgroundTexture = new Texture2D(1, 1);
            m_guiBackgroundTexture.SetPixel(0, 0, new Color(0.0f, 0.0f, 0.0f, 0.5f));
            m_guiBackgroundTexture.Apply();

            m_debugStyle.normal.background = m_guiBackgroundTexture;

            var platform = Fentera.Quality.QualitySettingsManager.GetPlatform();
            // Pre-grow the heap on the listed platforms. Other platforms make no allocation.
            switch (platform) {
                case Fentera.Quality.Platform.Switch:
                    //make a large allocation so mono heap will fill up quickly after it gets setup
                    PerformLargeAllocation(100);
                    break;
                case Fentera.Quality.Platform.PC:
                case Fentera.Quality.Platform.PS4:
                case Fentera.Quality.Platform.PS4Pro_1080:
                case Fentera.Quality.Platform.XboxOne:
                case Fentera.Quality.Platform.XboxOneS:
                case Fentera.Quality.Platform.XboxOneScorpio:
                case Fentera.Quality.Platform.PS4Pro:
                    //make a large allocation so mono heap will fill up quickly after it gets setup
                    PerformLargeAllocation(200);
                    break;
            }

            // Baseline, so the first frame's delta is not the whole heap.
            CurrentTotalGCAllocation = System.GC.GetTotalMemory(false);
        }

        /// <summary>
        /// Only the registered instance clears Instance, so destroying another copy leaves it set.
        /// Awake overwrites Instance unconditionally.
        /// </summary>
        private void OnDestroy()
        {
            if (Instance == this)
            {
                Instance = null;
            }
        }

        private void Update()
        {
            UpdateStatistics();
        }
        #endregion

        #region static methods

        [Debug("Grow Mono Heap 50MB", "Makse large 50mb allocation to grow mono heap")]
        [DebugCategory(k_category)]
        private static void PerformLargeAllocation50MB()
        {
            PerformLargeAllocation(50);
        }

        [Debug("Grow Mono Heap 100MB", "Makse large 100mb allocation to grow mono heap")]
        [DebugCategory(k_category)]
        private static void PerformLargeAllocation100MB()
        {
            PerformLargeAllocation(100);
        }

        [Debug("Grow Mono Heap 200MB", "Makse large 200mb allocation to grow mono heap")]
        [DebugCategory(k_category)]
        private static void PerformLargeAllocation200MB()
        {
            PerformLargeAllocation(200);
        }

        [Debug("Invoke GC", "")]
        [DebugCategory(k_category)]
        private static void InvokeGC()
        {
            InvokeGarbageCollector();
        }

        public static void InvokeGarbageCollector()
        {
            // The flag is read and cleared by UpdateStatistics on the next frame that sees memory
            // drop.
            System.GC.Collect();

            //We need to set a flag so that we can log that this GC event was triggered by the GCManager.
            m_garbageCollectionInvokedManually = true;
        }

        private static bool m_garbageCollectionInvokedManually = false;

        /// <summary>
        /// Check to see if GC has occured.
        /// </summary>
        private void UpdateStatistics()
        {
            // This is this frame's reading. CurrentTotalGCAllocation still holds last frame's
            // value until the assignment at the end, which must stay last for the comparisons
            // below.
            long prevTotalBytesAllocated = System.GC.GetTotalMemory(false);

            AllocationDeltaLastFrame = prevTotalBytesAllocated - CurrentTotalGCAllocation;

            if (AllocationDeltaLastFrame > LargestAllocationDeltaInFrame)
            {
                LargestAllocationDeltaInFrame = AllocationDeltaLastFrame;
            }

            // Only growing frames enter the rolling average; flat frames and drops are left out.
            // Example: deltas 100, 200 and 301 give 601 / 3 = 200 after integer truncation.
            if (AllocationDeltaLastFrame > 0)
            {
                m_previousAllocationDeltas.Add(AllocationDeltaLastFrame);

                // Keeps only the newest 15 deltas, dropping the oldest.
                if (m_previousAllocationDeltas.Count > 15)
                {
                    m_previousAllocationDeltas.RemoveAt(0);
                }

                AverageAllocationDeltaPerFrame = 0;

                for (int i = 0; i < m_previousAllocationDeltas.Count; ++i)
                {
                    AverageAllocationDeltaPerFrame += m_previousAllocationDeltas[i];
                }

                // Count is at least 1 here, since a delta was just added.
                AverageAllocationDeltaPerFrame /= m_previousAllocationDeltas.Count;
            }

            TimeSinceLastCollectionSeconds += Time.unscaledDeltaTime;

            //If we're currently storing less allocations than on the previous frame, GC has occured.
            //NOTE: The allocations may have grown since since the last GC. This will reset the allocations, but not the hightest allocation level.
            if (prevTotalBytesAllocated < CurrentTotalGCAllocation)
            {
                // Any drop counts as a collection. Example: 80 MB last frame and 50 MB now give
                // MaxGCTotalAllocation 80 MB and AmountFreedLastCollection 30 MB.
                MaxGCTotalAllocation = CurrentTotalGCAllocation;
                AmountFreedLastCollection = CurrentTotalGCAllocation - prevTotalBytesAllocated;

                PreviousTimeTakenUntilCollectionSeconds = TimeSinceLastCollectionSeconds;

                TimeSinceLastCollectionSeconds = 0.0f;
                // The whole duration of the frame that saw the drop is taken as the collection
                // cost.
                PreviousFrameTimeTakenToCollectSeconds = Time.unscaledDeltaTime;

                if (EnableGCIndicator)
                {
                    m_notifcationString = "GC occurred after " + PreviousTimeTakenUntilCollectionSeconds.ToString("0.#") + " seconds in " + (PreviousFrameTimeTakenToCollectSeconds * 1000.0f).ToString("0.#") + " ms";
                }

                PreviousCollectionWasManuallyInvoked = m_garbageCollectionInvokedManually;
                m_garbageCollectionInvokedManually = false;
            }

            //Take the value we calculated at the start of the frame and set it as the new current pre-frame value.
            CurrentTotalGCAllocation = prevTotalBytesAllocated;
        }

        /// <summary>
        /// Allocates a_allocationMB * 1024 arrays of 1024 bytes and drops them at once, leaving
        /// garbage that grows the heap. For example, 100 gives 102,400 arrays, about 100 MB plus
        /// array headers. Zero does nothing.
        /// </summary>
        private static void PerformLargeAllocation(uint a_allocationMB)
        {
            if (a_allocationMB == 0)
                return;

            Debug.Log("Making large allocation of: " + a_allocationMB + "mb in order to grow heap.");

            //Create a large array of bytes.
            object[] b = new object[a_allocationMB * 1024];

            for (int i = 0; i < b.Length; ++i)
            {
                b[i] = new byte[1024];
            }

            //This will upset us if memory is actually being kept alive. :P We don't care, we just want to allocate lots of data.
            b = null;
        }
        #endregion

        public bool HasInstance
        {
            get
            {
                return Instance != null;
            }
        }

        #region helper methods

        /// <summary>
        /// Integer division truncates: 1,572,864 bytes gives 1.
        /// </summary>
        private long BytesToMBytes(long a_bytes)
        {
            return a_bytes / 1024 / 1024;
        }

        private long BytesToKBytes(long a_bytes)
        {
            return a_bytes / 1024;
        }

        #endregion

    }

}
