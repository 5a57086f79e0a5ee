using UnityEngine;

namespace Fentera.UI
{
    /// <summary>
    /// Dialogue content that teaches the controls. It is shown a limited number of times: each
    /// showing is counted in the profile under its key.
    /// </summary>
    public class UIDynamicControllerDialogue : UIDialogue
    {
        [SerializeField] private string m_profileKey = "controller_tutorial";
        [SerializeField] private int m_maxShowings = 1;

        public bool ShouldShow
        {
            get { return ProfileManager.Instance.Profile.KeyData.GetInt(m_profileKey) < m_maxShowings; }
        }

        private void Start()
        {
            KeyData keyData = ProfileManager.Instance.Profile.KeyData;
            keyData.SetInt(m_profileKey, keyData.GetInt(m_profileKey) + 1);
        }
    }
}
