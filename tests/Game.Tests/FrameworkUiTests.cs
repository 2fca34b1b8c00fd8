/*
 * Exercises the framework's UI components: recycled vertical scroll lists, a toggle button driving
 * shown and hidden groups, a text gradient, outline colouring, a shake effect, drag-and-drop slots
 * and a list pool. ScrollScene builds an inactive hierarchy, and attach sets a view's public
 * fields by reflection before activating the root. That lets both scroll view classes run through
 * the same check and checkTwoColumns expectations. Most tests call components directly, and
 * FrameDriver.Step runs one frame where start-up code has to run first.
 */
using System.Collections.Generic;
using System.Linq;
using ralderix;
using UnityEngine;
using UnityEngine.UI;
using Utilities.Common;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// The framework's UI pieces on the engine stand-in.
	/// </summary>
	public class FrameworkUiTests : EngineTest
	{
		/// <summary>
		/// A scroll item that counts its content updates, so a refresh can be measured by summing
		/// the counters over all views.
		/// </summary>
		class Row : OptimizedScrollItem
		{
			public int updates;

			public override void UpdateContent(int pIndex)
			{
				base.UpdateContent(pIndex);
				// Counted after the base call, so each UpdateContent call adds exactly one.
				updates++;
			}
		}

		/// <summary>
		/// Sizes through a cast to RectTransform, which throws unless the new object's transform is
		/// one; sizes default to 0 by 0, and a null parent leaves the object at the scene root.
		/// </summary>
		static T make<T>(string pName, Transform pParent, float pWidth = 0f, float pHeight = 0f) where T : Component
		{
			GameObject wGo = new GameObject(pName);
			wGo.transform.SetParent(pParent);
			((RectTransform)wGo.transform).sizeDelta = new Vector2(pWidth, pHeight);
			return wGo.AddComponent<T>();
		}

		/// <summary>
		/// A 300 high mask over rows 100 high with spacing 10: 3 visible rows and 2 buffer rows.
		/// </summary>
		class ScrollScene
		{
			public GameObject root = new GameObject("list");
			public ScrollRect scroll;
			public Scrollbar bar;
			public Mask mask;
			public RectTransform container;
			public Row prefab;

			public ScrollScene()
			{
				// Unity runs no Awake or OnEnable on a component of an inactive object, so the
				// view added in attach does not start before its fields are filled.
				root.SetActive(false);
				scroll = make<ScrollRect>("scroll", root.transform);
				bar = make<Scrollbar>("bar", root.transform);
				mask = make<Mask>("mask", scroll.transform, 100, 300);
				container = (RectTransform)new GameObject("content").transform;
				container.SetParent(mask.transform);
				// The prefab hangs from root rather than the container, so container.childCount
				// counts only the rows a view builds.
				prefab = make<Row>("row", root.transform, 100, 100);
				scroll.verticalScrollbar = bar;
				scroll.viewport = (RectTransform)mask.transform;
			}

			/// <summary>
			/// Adds a scroll view of either class with its fields set as the scene would, then
			/// activates it.
			/// </summary>
			public T attach<T>() where T : MonoBehaviour
			{
				T wView = root.AddComponent<T>();
				// Names and values alternate in pairs. GetField finds only public instance fields,
				// so both view classes must expose these exact names, and SetValue throws if a
				// value does not fit its field's type (spacing must take a boxed float).
				object[] wFields = { "scrollView", scroll, "container", container, "mask", mask, "prefab", prefab, "spacing", 10f };
				for (int i = 0; i < wFields.Length; i += 2)
				{
					typeof(T).GetField((string)wFields[i]).SetValue(wView, wFields[i + 1]);
				}
				// Activation comes last so the view wakes with every field already set.
				root.SetActive(true);
				return wView;
			}

			/// <summary>
			/// Indexes come back in the views' slot order, not sorted, which is what lets check see
			/// the ring wrap.
			/// </summary>
			public int[] shown(List<OptimizedScrollItem> pItems)
			{
				return pItems.Select(i => i.GetIndex()).ToArray();
			}

			public void check(List<OptimizedScrollItem> pItems)
			{
				Assert.Equal(5, container.childCount);
				Assert.Equal(new[] { 0, 1, 2, 3, 4 }, shown(pItems));

				// The value goes to 1 first so that 0.5 is a real change; a Scrollbar raises
				// onValueChanged only when its value differs.
				bar.value = 1f;
				// Traced: 7 mod 5 is 2, so 7, 8 and 9 sit in slots 2 to 4 while 10 and 11 wrap
				// into slots 0 and 1; row 7's centre is then expected at 1050 - 770 = 280.
				bar.value = 0.5f;

				// Half way down 20 rows, the first shown is 9 less the 2 buffer rows; the ring keeps
				// each view on indexes equal to its slot modulo 5.
				Assert.Equal(new[] { 10, 11, 7, 8, 9 }, shown(pItems));
				// Row centres start at 1050 (half of 20 rows of 110, less half a row).
				Assert.Equal(1050f - 7 * 110f, ((RectTransform)pItems[2].transform).anchoredPosition.y, 3);
			}

			/// <summary>
			/// With two cells a row, every rebuild holds 3 visible rows and 2 buffer rows: 10 views.
			/// </summary>
			public void checkTwoColumns(MonoBehaviour pView, System.Action<int> pInitialize)
			{
				// Two cells a row doubles the views from 5 to 10.
				pView.GetType().GetField("totalCellOnRow").SetValue(pView, 2);
				pInitialize(30);
				// The second rebuild must not add to the first, so only active children are
				// counted; inactive leftovers may stay in the container.
				pInitialize(40);
				Assert.Equal(10, Enumerable.Range(0, container.childCount).Count(i => container.GetChild(i).gameObject.activeSelf));
			}
		}

		[Fact]
		public void scrollViewBuildsOnlyTheNeededRowsAndRefillsThem()
		{
			ScrollScene wScene = new ScrollScene();
			OptimizedVerticalScrollView wView = wScene.attach<OptimizedVerticalScrollView>();

			// The first call builds even a one-item list.
			wView.Initialize(1);
			// Single with a predicate allows other items to exist, as long as exactly one of them
			// is active.
			Assert.Single(wView.GetListItem(), i => i.gameObject.activeSelf);
			wView.Initialize(20);

			wScene.check(wView.GetListItem());
			wScene.checkTwoColumns(wView, wView.Initialize);
		}

		[Fact]
		public void componentsScrollViewRefillsAndRefreshesItsRows()
		{
			ScrollScene wScene = new ScrollScene();
			// Fully qualified to separate it from the other class of the same name imported from
			// ralderix.
			Utilities.Components.OptimizedVerticalScrollView wView = wScene.attach<Utilities.Components.OptimizedVerticalScrollView>();
			// Start builds the configured total.
			wView.total = 20;
			// One frame runs Start, which builds the 20 rows set just above.
			FrameDriver.Step();

			wScene.check(wView.GetListItem());

			int[] wBefore = wScene.shown(wView.GetListItem());
			int wUpdates = wView.GetListItem().Sum(i => ((Row)i).updates);
			// A refresh must keep every index and call UpdateContent once on each of the 5 views.
			wView.RefreshVisible();
			Assert.Equal(wBefore, wScene.shown(wView.GetListItem()));
			Assert.Equal(wUpdates + 5, wView.GetListItem().Sum(i => ((Row)i).updates));
			// Initialize is wrapped in a lambda to fit the Action<int> parameter.
			wScene.checkTwoColumns(wView, pCount => wView.Initialize(pCount));
		}

		[Fact]
		public void toggleButtonSwitchesItsLookAndTheToggledGroups()
		{
			GameObject wGo = new GameObject("toggle");
			ToggleButton wToggle = wGo.AddComponent<ToggleButton>();
			Button wButton = wGo.AddComponent<Button>();
			Image wImage = make<Image>("icon", wGo.transform);
			Text wText = make<Text>("label", wGo.transform);
			Sprite wOn = new Sprite(), wOff = new Sprite();
			set(wToggle, "mButton", wButton);
			set(wToggle, "mSpritesEnable", new[] { wOn });
			set(wToggle, "mSpritesDisable", new[] { wOff });
			set(wToggle, "mImgObjects", new[] { wImage });
			set(wToggle, "mTxtObjects", new[] { wText });
			set(wToggle, "mStringsEnable", new[] { "ON" });
			set(wToggle, "mStringsDisable", new[] { "OFF" });
			ToggleTransform wGroups = wGo.AddComponent<ToggleTransform>();
			wGroups.onTransforms = new[] { new GameObject("on").transform };
			wGroups.offTransforms = new[] { new GameObject("off").transform };
			wToggle.onValueChanged += wGroups.onValueChanged;
			// One frame runs the components' start-up code before setUp is called.
			FrameDriver.Step();

			// The test expects setUp(false) to change the label but leave the on group visible, so
			// setUp does not reach the groups through onValueChanged.
			wToggle.setUp(false);
			Assert.Equal("OFF", wText.text);
			Assert.True(wGroups.onTransforms[0].isVisible());

			// The first click turns the toggle on: sprite and text come from the enable arrays,
			// and the groups switch.
			wButton.onClick.Invoke();

			Assert.Same(wOn, wImage.sprite);
			Assert.Equal("ON", wText.text);
			Assert.True(wGroups.onTransforms[0].isVisible());
			Assert.False(wGroups.offTransforms[0].isVisible());

			// A second click turns it back off and swaps the groups again.
			wButton.onClick.Invoke();

			Assert.Equal("OFF", wText.text);
			Assert.False(wGroups.onTransforms[0].isVisible());
			Assert.True(wGroups.offTransforms[0].isVisible());
		}

		[Fact]
		public void textGradientColoursVerticesByHeight()
		{
			TextUIGradient wGradient = new GameObject("title").AddComponent<TextUIGradient>();
			wGradient.topColor = new Color32(200, 0, 0, 255);
			wGradient.bottomColor = new Color32(0, 0, 200, 255);
			VertexHelper wMesh = new VertexHelper();
			// Heights span 0 to 8. At y 2 the blend is 2/8 = 0.25, giving red 200 × 0.25 = 50 and
			// blue 200 × 0.75 = 150.
			foreach (float y in new[] { 0f, 8f, 2f })
			{
				wMesh.AddVert(new UIVertex() { position = new Vector3(0f, y, 0f) });
			}

			wGradient.ModifyMesh(wMesh);

			List<UIVertex> wVerts = new List<UIVertex>();
			wMesh.GetUIVertexStream(wVerts);
			Assert.Equal(new[] { "0/200", "200/0", "50/150" }, wVerts.Select(v => v.color.r + "/" + v.color.b));
		}

		[Fact]
		public void outlineColourIsSetWhenThereIsAnOutline()
		{
			Text wText = new GameObject("label").AddComponent<Text>();
			// Called before any Outline exists, it must not throw; only the second call, after one
			// is added, sets the colour.
			wText.SetOutlineColor(Color.white);
			Outline wOutline = wText.gameObject.AddComponent<Outline>();

			wText.SetOutlineColor(Color.white);

			Assert.Equal(Color.white, wOutline.effectColor);
		}

		[Fact]
		public void shakingMovesAroundTheStartAndRestoresIt()
		{
			Transform wTarget = new GameObject("camera").transform;
			wTarget.position = new Vector3(1f, 2f, 0f);
			ShakingEffect wShake = ShakingEffect.create(wTarget);

			// With an intensity of 2, the first update may move each axis by up to 0.2 and tilt by
			// up to 2 degrees.
			wShake.shake(0.5f, 2f);
			wShake.onManagedUpdate(0.1f);

			// Up to a tenth of the intensity on each axis, and up to the intensity in degrees.
			Assert.InRange(wTarget.position.x, 0.8f, 1.2f);
			Assert.InRange(wTarget.position.y, 1.8f, 2.2f);
			Assert.InRange(wTarget.eulerAngles.z, -2f, 2f);

			// Elapsed time reaches 0.6, past the 0.5 given to shake, so the start position and a
			// zero rotation come back.
			wShake.onManagedUpdate(0.5f);

			Assert.Equal(new Vector3(1f, 2f, 0f), wTarget.position);
			Assert.Equal(Vector3.zero, wTarget.eulerAngles);
		}

		/// <summary>
		/// Empty subclasses close the generic types so they can be added as components.
		/// </summary>
		class Item : DragableItem { }

		class Inventory : MyDragHandeler<Item> { }

		/// <summary>
		/// The dragged item is a static, shared by every slot, and OnDrop reads it.
		/// </summary>
		static void drop(Slot<Item> pSlot, Item pItem)
		{
			MyDragHandeler<Item>.itemBeingDragged = pItem;
			pSlot.OnDrop();
		}

		[Fact]
		public void slotsEquipSwapAndFreeDraggedItems()
		{
			Inventory wInventory = new GameObject("inventory").AddComponent<Inventory>();
			Item wX = make<Item>("x", wInventory.transform), wY = make<Item>("y", wInventory.transform), wZ = make<Item>("z", wInventory.transform);
			// Slots get a null parent, so they sit at the scene root away from the inventory.
			Slot<Item> wA = make<Slot<Item>>("a", null), wB = make<Slot<Item>>("b", null);
			List<string> wLog = new List<string>();
			// The callback is set on slot a only, so the log records just what enters or leaves a.
			wA.setOnSlotItemChanged((s, i, on) => wLog.Add(i.name + on));

			drop(wA, wX);
			drop(wB, wY);
			Assert.Same(wA.transform, wX.transform.parent);
			// OnDrop clears the dragged item once it is placed.
			Assert.Null(MyDragHandeler<Item>.itemBeingDragged);

			// y comes from slot b while a holds x, so the two items swap slots.
			drop(wA, wY);

			Assert.Same(wY, wA.getCurrentItem());
			Assert.Same(wX, wB.getCurrentItem());
			Assert.Same(wB, wX.getCurrentSlot());

			// z belongs to no slot, so y has nowhere to go: it is freed back under the inventory.
			// The log gets yFalse then zTrue, and the swap above logged only the incoming yTrue.
			drop(wA, wZ);

			Assert.Same(wZ, wA.getCurrentItem());
			Assert.Null(wY.getCurrentSlot());
			Assert.Same(wInventory.transform, wY.transform.parent);
			Assert.Equal(new[] { "xTrue", "yTrue", "yFalse", "zTrue" }, wLog);
		}

		[Fact]
		public void listPoolReusesInactiveItemsAndClonesWhenNoneIsFree()
		{
			Transform wParent = new GameObject("grid").transform, wOther = new GameObject("other").transform;
			Row wPrefab = make<Row>("row", null);
			List<Row> wPool = new List<Row>();

			// Two rows are cloned from the prefab under the grid to start the pool.
			wPool.Prepare(wPrefab, wParent, 2);
			Row wFirst = wPool.Obtain(wParent);
			// Obtain hands out inactive items only, so activating each one keeps the next call
			// from returning it again.
			wFirst.SetActive(true);
			Row wSecond = wPool.Obtain(wOther, null);
			wSecond.SetActive(true);
			// Both prepared rows are now active, so the pool clones the prefab for the third.
			Row wThird = wPool.Obtain(wPrefab.gameObject, wParent);

			Assert.Equal(new[] { wFirst, wSecond, wThird }, wPool);
			Assert.DoesNotContain(wPrefab, wPool);
			Assert.Same(wOther, wSecond.transform.parent);

			// Free deactivates every row and puts the one lent to other back under the grid: 3
			// children.
			wPool.Free(wParent);

			Assert.All(wPool, r => Assert.False(r.gameObject.activeSelf));
			Assert.Equal(3, wParent.childCount);
			// The first inactive row is handed out again, whatever parent is asked for.
			Assert.Same(wFirst, wPool.Obtain(wOther));
		}
	}
}
