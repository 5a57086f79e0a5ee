/*
 * Builds a row of pips from a prefab, spaces them evenly and tracks which one is selected. A click
 * on a pip, the arrow buttons, Next/Prev and outside callers all go through SelectPip. SelectPip
 * clamps the index, moves the PipMenuItem highlight and raises OnPipSelected. Init must run before
 * any selection, because m_pips stays null until then. Init rebuilds the whole row each time it is
 * called.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[RequireComponent(typeof(UISelectableGroup))]
public class PipMenu : MonoBehaviour {

	[Header("Prefab")] 
	[SerializeField] private UISelectable m_pipPrefab;

	[Header("Navigation")]
	[SerializeField] private UISelectable m_leftButton;
	[SerializeField] private UISelectable m_rightButton;

	[Header("Containers")] 
	[SerializeField] private Transform m_pipContainer;
	[SerializeField] private UISprite m_pipBG;

	[Header("Positioning")]
	[SerializeField] private float m_pipArea;

	private List<UISelectable> m_pips;

    /// <summary>
    /// -1 means nothing is selected, so the first SelectPip after Init always highlights a pip and
    /// raises the event.
    /// </summary>
    int m_selectedItem = -1;
    public event Action<int> OnPipSelected; 

    /// <summary>
    /// Looked up with GetComponent on every access; RequireComponent keeps the component present.
    /// </summary>
    public UISelectableGroup SelectableGroup {
		get {
			return GetComponent<UISelectableGroup>();
		}
	}

	void Awake(){
		SelectableGroup.SelectAction = HandleOnPipSelected;
		AddArrowButtons();
	}

    /// <summary>
    /// Finds the clicked object's index in m_pips. An object that is not one of the pips, such as
    /// an arrow button, is ignored.
    /// </summary>
    void HandleOnPipSelected(UISelectable obj) {
        for (int i = 0; i < m_pips.Count; i++) {
            if (m_pips[i] == obj) {
                SelectPip(i);
                return;
            }
        }
    }

    public void SelectPip(int a_index) {
        // Clamping makes Next on the last pip a no-op. With 5 pips at index 4, Next asks for 5,
        // which clamps to 4 and matches the current index, so no event fires.
        a_index = Mathf.Clamp(a_index, 0, m_pips.Count - 1);
        if (a_index != m_selectedItem) {
            if (m_selectedItem != -1) {
                PipMenuItem currPipMenu = m_pips[m_selectedItem].GetComponent<PipMenuItem>();
                if (currPipMenu != null) {
                    currPipMenu.Select(false);
                }
            }

            m_selectedItem = a_index;

            PipMenuItem newPipMenu = m_pips[m_selectedItem].GetComponent<PipMenuItem>();
            if (newPipMenu != null) {
                newPipMenu.Select(true);
            }

            if (OnPipSelected != null) {
                OnPipSelected(a_index);
            }
        }
    }

	public void Init(int a_size) {
		Clear();

        m_selectedItem = -1;
        
		m_pips = new List<UISelectable>();
		for(int i = 0; i < a_size; i++) {
			CreatePip();
		}

		ArrangePips();

		// With zero pips the whole menu is hidden.
		this.gameObject.SetActive(a_size > 0);
	}

	private void CreatePip() {
		UISelectable pip = ObjectUtils.Instantiate<UISelectable>(m_pipPrefab, m_pipContainer, true);
		pip.transform.localPosition = Vector3.zero;
	
		SelectableGroup.Add(pip);
		m_pips.Add(pip);
	}

	private void ArrangePips() {
		if (m_pips.Count > 0) {
			m_pipBG.gameObject.SetActive(true);

            // Example: an area of 100 with 4 pips gives a spacing of 25 and pips at 0, 25, 50 and
            // 75. The span is 75, so the container shifts by -37.5 to centre the row, and the
            // background width becomes 75.
            float spacing = m_pipArea / m_pips.Count;
			for(int i = 0; i < m_pips.Count; i++) {
                m_pips[i].transform.localPosition = new Vector3(spacing * i, 0, 0);
			}

            float containerSize = spacing * (m_pips.Count - 1);
			m_pipContainer.transform.localPosition = new Vector3(-containerSize / 2, 0, 0);

			m_pipBG.width = (int)containerSize;
		} else {
			m_pipBG.gameObject.SetActive(false);
		}
	}

	private void Clear() {
		// ClearChildren also removes the arrow buttons, so they are added back before the old pips
		// are destroyed.
		SelectableGroup.ClearChildren();
		AddArrowButtons();

		if(m_pips == null) {
			return;
		}

		foreach(UISelectable pip in m_pips) {
			ObjectUtils.Destroy(pip.gameObject);
		}
		m_pips.Clear();
	}
	private void AddArrowButtons() {
		if(m_leftButton != null) {
			SelectableGroup.Add(m_leftButton);
			// The handler is assigned with = rather than +=, so re-adding the buttons on each Init
			// replaces it instead of stacking another one.
			m_leftButton.OnSelectEvent = delegate(UISelectable s) {
				Prev();
			};
		}

		if(m_rightButton != null) {
			SelectableGroup.Add(m_rightButton);
			m_rightButton.OnSelectEvent = delegate(UISelectable s) {
				Next();
			};
		}
	}
    public void Next() {
        SelectPip(m_selectedItem + 1);
    }
    public void Prev() {
        SelectPip(m_selectedItem - 1);
    }
}
