using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Utilities.Common;

namespace IdleDefense
{
	/// <summary>
	/// Owns every panel and popup and shows them. Its panels are the BasePanel fields of all of
	/// MenuUI's partial files; initializePanels finds them by reflection.
	/// </summary>
	public partial class MenuUI : MonoBehaviour
	{
		public static MenuUI instance;

		public ObjectivePanel objectivePanel;
		public ArtifactScene artifactScene;
		public BasePanel equipCharacterScene;
		public BasePanel settingPanel;
		public BasePanel casinoPanel;
		public BasePanel checkinRewardPanel;
		public BasePanel quitSessionPanel;

		// Hold the next popup shown through showPanelWhenFree until no popup and no panel are open;
		// they clear when it shows. This slice runs no tutorial, so isFree ignores mustWaitForTutorial.
		public bool mustWaitForTutorial;
		public bool mustWaitForNoPopup;
		public bool mustWaitForNoPanel;

		readonly List<BasePanel> mPanels = new List<BasePanel>();

		void Awake()
		{
			instance = this;
		}

		public void initializePanels()
		{
			mPanels.Clear();
			foreach (FieldInfo field in GetType().GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance))
			{
				BasePanel panel = field.GetValue(this) as BasePanel;
				if (panel != null && !mPanels.Contains(panel))
				{
					mPanels.Add(panel);
					panel.initialize();
				}
			}
		}

		public bool isThereAnyPanelActive()
		{
			return isAnyActive(PanelType.Panel) || isAnyActive(PanelType.Popup);
		}

		public void hideAllPanels()
		{
			foreach (BasePanel panel in mPanels.ToArray())
			{
				panel.hidePanel();
			}
		}

		/// <summary>
		/// Showing a Panel hides the other Panels; a Popup opens over them.
		/// </summary>
		public void showPanel(BasePanel pPanel)
		{
			if (pPanel.getPanelType() == PanelType.Panel)
			{
				foreach (BasePanel panel in mPanels.ToArray())
				{
					if (panel != pPanel && panel.getPanelType() == PanelType.Panel) panel.hidePanel();
				}
			}
			pPanel.showPanel();
		}

		/// <summary>
		/// Shows the panel now, or on the first frame the mustWaitFor... flags allow it.
		/// </summary>
		public void showPanelWhenFree(BasePanel pPanel)
		{
			if (isFree())
			{
				showWaited(pPanel);
			}
			else
			{
				WaitUtil.Start(() => showWaited(pPanel), isFree);
			}
		}

		public void showEquipCharacterScene()
		{
			showPanel(equipCharacterScene);
		}

		public void showArtifactScene()
		{
			showPanel(artifactScene);
		}

		public void showObjectivePanel()
		{
			showPanel(objectivePanel);
		}

		public void showSettingPanel()
		{
			showPanel(settingPanel);
		}

		public void showCasinoPanel()
		{
			showPanel(casinoPanel);
		}

		public void showCheckinRewardPanel()
		{
			showPanel(checkinRewardPanel);
		}

		public void showQuitSessionPanel()
		{
			showPanel(quitSessionPanel);
		}

		void showWaited(BasePanel pPanel)
		{
			mustWaitForTutorial = false;
			mustWaitForNoPopup = false;
			mustWaitForNoPanel = false;
			showPanel(pPanel);
		}

		bool isFree()
		{
			return !(mustWaitForNoPopup && isAnyActive(PanelType.Popup)) && !(mustWaitForNoPanel && isAnyActive(PanelType.Panel));
		}

		bool isAnyActive(PanelType pType)
		{
			foreach (BasePanel panel in mPanels)
			{
				if (panel && panel.gameObject.activeSelf && panel.getPanelType() == pType) return true;
			}
			return false;
		}
	}
}
