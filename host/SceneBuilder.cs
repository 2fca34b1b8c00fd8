/*
 * Builds the scene tree and holds the helpers every SceneBuilder part uses. node makes a named
 * child with a chosen active state, add, button, text and image build on it, and set assigns a
 * field by reflection, searching base classes too. build calls the part builders in a fixed order,
 * the store and boss parts among them as partial methods with their bodies in the other
 * SceneBuilder files, and activates the root last. Templates go under the inactive Prefabs node,
 * so they are not shown while collection and header fields still point at them.
 */
using System;
using System.Reflection;
using IdleDefense;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
	/// <summary>
	/// Builds the game's scene in code, as the engine would load it: every serialized field set,
	/// prefabs as active templates under the inactive "Prefabs" node, panels inactive. The root
	/// stays inactive until the tree is done, then its activation runs the Awakes and the first
	/// frame starts the game (GameManager).
	/// </summary>
	public static partial class SceneBuilder
	{
		public static GameObject build()
		{
			// Every component added below this root gets no Awake until the SetActive call at the
			// end, so each set lands before any Awake reads the fields.
			GameObject root = node("Scene", null, false);
			Transform prefabs = node("Prefabs", root.transform, false).transform;
			add<CameraRenderer>("Camera", root.transform);
			buildSound(root.transform);
			Transform canvas = node("Canvas", root.transform).transform;
			buildCollections(canvas, prefabs);
			GameUI hud = buildHud(canvas);
			// Menu exists before buildPanels, buildStore and buildBoss because each assigns its
			// panels to MenuUI fields and parents them under it.
			MenuUI menu = add<MenuUI>("Menu", canvas);
			buildPanels(menu, prefabs);
			buildStore(canvas, menu);
			buildBoss(canvas, menu);
			buildRewardDisplay(canvas, prefabs);
			// SuperUI is added after the other canvas parts, so it is the canvas's last child;
			// Commands.click finds its Processing layer at Canvas/SuperUI/Processing.
			buildSuperUI(canvas);
			set(add<GameManager>("GameManager", root.transform), "mGameUI", hud);
			root.SetActive(true);
			return root;
		}

		static partial void buildStore(Transform canvas, MenuUI menu);

		static partial void buildBoss(Transform canvas, MenuUI menu);

		public static GameObject node(string name, Transform parent, bool active = true)
		{
			GameObject go = new GameObject(name);
			// A null parent leaves the object at the top level, as for the root; false keeps local
			// position, rotation and scale rather than world ones.
			if (parent != null) go.transform.SetParent(parent, false);
			go.SetActive(active);
			return go;
		}

		public static T add<T>(string name, Transform parent, bool active = true) where T : Component
		{
			return node(name, parent, active).AddComponent<T>();
		}

		public static Button button(string name, Transform parent, string label = null)
		{
			GameObject go = node(name, parent);
			go.AddComponent<Image>();
			// The label is a child named Label, so button("Store", buttons, "STORE") prints as
			// Store [button] with Label "STORE" one level deeper; "" still makes an empty label,
			// null makes none.
			if (label != null) text("Label", go.transform, label);
			return go.AddComponent<Button>();
		}

		public static Text text(string name, Transform parent, string initial = "")
		{
			Text t = add<Text>(name, parent);
			t.text = initial;
			return t;
		}

		public static Image image(string name, Transform parent)
		{
			return add<Image>(name, parent);
		}

		/// <summary>
		/// Sets a field as the scene's serialized data would, private and inherited ones too.
		/// </summary>
		public static void set(object target, string field, object value)
		{
			// Searches from the runtime type upward with declared fields only at each level,
			// because a base class's private fields are not returned when querying a derived type;
			// the most derived match wins, and SetValue throws if the value's type does not fit
			// the field.
			for (Type type = target.GetType(); type != null; type = type.BaseType)
			{
				FieldInfo info = type.GetField(field, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly);
				if (info != null)
				{
					info.SetValue(target, value);
					return;
				}
			}
			throw new MissingFieldException(target.GetType().Name, field);
		}

		/// <summary>
		/// An inactive panel with a Close button wired to hidePanel.
		/// </summary>
		public static T panel<T>(string name, Transform parent, PanelType type = PanelType.Panel) where T : BasePanel
		{
			// Panels start inactive; the Close button is a child named Close, so
			// Canvas/Menu/Settings/Close hides the settings panel, but click refuses it until the
			// panel is shown.
			T p = add<T>(name, parent, false);
			set(p, "mType", type);
			button("Close", p.transform, "X").onClick.AddListener(p.hidePanel);
			return p;
		}

		public static CurrencyHub hub(string name, Transform parent)
		{
			CurrencyHub h = add<CurrencyHub>(name, parent);
			set(h, "mImgIcon", image("Icon", h.transform));
			set(h, "mTxtAmount", text("Amount", h.transform));
			return h;
		}

		public static PopUpHeader header(Transform parent, Transform prefabs)
		{
			// Header fields are public and set directly; the hub template goes under Prefabs, not
			// under the header's Hubs node.
			PopUpHeader h = add<PopUpHeader>("Header", parent);
			h.headerIcon = image("Icon", h.transform);
			h.headerTitle = text("Title", h.transform);
			h.currencyHubParent = node("Hubs", h.transform).transform;
			h.buttonClose = button("Close", h.transform, "X");
			h.currencyHubPrefab = hub("CurrencyHub", prefabs);
			return h;
		}

		// Blank clips, one per SoundsCollection.KEY.
		static void buildSound(Transform root)
		{
			GameObject sound = node("Sound", root);
			sound.AddComponent<SoundManager>();
			sound.AddComponent<SoundsCollection>().clips = new AudioClip[] { new AudioClip(), new AudioClip(), new AudioClip() };
		}

		// Canvas effects are cloned under the collections, so they sit on the canvas.
		static void buildCollections(Transform canvas, Transform prefabs)
		{
			GameObject collections = node("Collections", canvas);
			collections.AddComponent<SpritesCollection>();
			collections.AddComponent<AssetsCollection>();
			PrefabCollection prefabCollection = collections.AddComponent<PrefabCollection>();
			// Effect templates live under Prefabs; GemFX carries an Amount text, and the five
			// effect texts fill mEffectTexts in the order listed, DamageText first.
			prefabCollection.upgradeAlliesEffect = add<ParticleSystem>("UpgradeFX", prefabs);
			prefabCollection.gemEffect = node("GemFX", prefabs);
			text("Amount", prefabCollection.gemEffect.transform);
			prefabCollection.starEffect = node("StarFX", prefabs);
			prefabCollection.rankUpEffect = node("RankUpFX", prefabs);
			string[] effects = { "DamageText", "CritText", "GoldText", "HealText", "MissText" };
			Text[] texts = new Text[effects.Length];
			for (int i = 0; i < effects.Length; i++)
			{
				texts[i] = text(effects[i], prefabs);
			}
			set(prefabCollection, "mEffectTexts", texts);
		}

		static GameUI buildHud(Transform canvas)
		{
			GameUI hud = add<GameUI>("HUD", canvas);
			Transform t = hud.transform;
			CurrencyView currency = add<CurrencyView>("Currency", t);
			set(currency, "mTxtGold", text("Gold", currency.transform));
			set(currency, "mTxtGems", text("Gems", currency.transform));
			set(hud, "mCurrencyHub", currency);
			set(hud, "mPowerUpTimersShow", add<PowerUpTimersHUD>("PowerUps", t));
			set(hud, "mAlliesTowerHpProgress", image("AllyHP", t));
			set(hud, "mEnemyTowerHpProgress", image("EnemyHP", t));

			Transform buttons = node("Buttons", t).transform;
			// Each main button gets an inactive Badge child stored in a notification field;
			// Settings and Challenge get none.
			hud.btnCharactersPanel = button("Heroes", buttons, "HEROES");
			set(hud, "mCharacterNotification", node("Badge", hud.btnCharactersPanel.transform, false));
			hud.btnArtifactsPanel = button("Artifacts", buttons, "ARTIFACTS");
			set(hud, "mArtifactNotification", node("Badge", hud.btnArtifactsPanel.transform, false));
			hud.btnStorePanel = button("Store", buttons, "STORE");
			set(hud, "mStoreNotification", node("Badge", hud.btnStorePanel.transform, false));
			hud.btnObjectivePanel = button("Objectives", buttons, "OBJECTIVES");
			set(hud, "mObjectiveNotification", node("Badge", hud.btnObjectivePanel.transform, false));
			hud.btnSettingPanel = button("Settings", buttons, "SETTINGS");
			hud.btnChallengePanel = button("Challenge", buttons, "CHALLENGE");

			Transform shortcuts = node("Shortcuts", t).transform;
			hud.btnCasino = button("Casino", shortcuts, "CASINO");
			// The ad button sits one level deeper, so its path is
			// Canvas/HUD/Shortcuts/AdShortcut/Ad.
			hud.btnRecommendAd = button("Ad", node("AdShortcut", shortcuts).transform, "FREE GEMS");
			hud.btnSpecialPack = button("SpecialPack", shortcuts, "STARTER PACK");
			hud.btnChristmas = button("Christmas", shortcuts, "CHRISTMAS");

			set(hud, "mFXLayer", node("FX", t).transform);
			return hud;
		}

		static void buildPanels(MenuUI menu, Transform prefabs)
		{
			Transform t = menu.transform;
			menu.equipCharacterScene = panel<BasePanel>("Heroes", t);
			menu.settingPanel = panel<BasePanel>("Settings", t);
			menu.casinoPanel = panel<BasePanel>("Casino", t);
			menu.checkinRewardPanel = panel<BasePanel>("CheckIn", t, PanelType.Popup);
			menu.quitSessionPanel = panel<BasePanel>("QuitSession", t, PanelType.Popup);
			menu.objectivePanel = panel<ObjectivePanel>("Objectives", t);
			set(menu.objectivePanel, "mNotificationTab", node("NotificationTab", menu.objectivePanel.transform));
			// ArtifactScene is made with add rather than panel: inactive, with no mType or panel
			// Close, and with the header's own Close button instead.
			menu.artifactScene = add<ArtifactScene>("Artifacts", t, false);
			set(menu.artifactScene, "mHeader", header(menu.artifactScene.transform, prefabs));

			// The daily gift sits inside the Settings panel, so it is shown only while that panel
			// is; its Open button has an empty label.
			ShowDailyGift gift = add<ShowDailyGift>("DailyGift", menu.settingPanel.transform);
			set(gift, "mBtnShowDailyGifts", button("Open", gift.transform, ""));
			set(gift, "mTxtMessage", text("Message", gift.transform));
		}

		// The reward reveal that shows a chest's or pack's content; its popup is not in the slice.
		static void buildRewardDisplay(Transform canvas, Transform prefabs)
		{
			// Created inactive on the canvas, with its animation component on the same object; the
			// StarViewer template and its first Star image go under Prefabs.
			AnimatedRewardDisplay display = add<AnimatedRewardDisplay>("RewardDisplay", canvas, false);
			Transform t = display.transform;
			set(display, "mImgBloom", image("Bloom", t));
			set(display, "mImgRewardIcon", image("Icon", t));
			set(display, "mTxtRewardQuantity", text("Quantity", t));
			set(display, "mImgSkinMark", image("SkinMark", t));
			set(display, "mAnimatorController", display.gameObject.AddComponent<CustomUAnimationFX>());
			StarViewer stars = add<StarViewer>("Stars", prefabs);
			stars.firstStar = image("Star", stars.transform);
			display.starViewerPrefab = stars;
		}

		static void buildSuperUI(Transform canvas)
		{
			SuperUI super = add<SuperUI>("SuperUI", canvas);
			set(super, "mProcessingLayer", node("Processing", super.transform, false));
			GameObject popup = node("ServerError", super.transform, false);
			set(super, "mErrorPopup", popup.transform);
			set(super, "mTxtErrorTitle", text("Title", popup.transform));
			set(super, "mTxtErrorMessage", text("Message", popup.transform));
			set(super, "mBtnErrorClose", button("Close", popup.transform, "OK"));
		}
	}
}
