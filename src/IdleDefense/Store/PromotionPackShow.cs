using UnityEngine;

namespace IdleDefense
{
	/// <summary>
	/// Store box of the starter pack: on each enable its BasicPackShow shows the pack on offer, and
	/// hides while none is.
	/// </summary>
	public class PromotionPackShow : MonoBehaviour
	{
		[SerializeField] BasicPackShow mPackShow;

		void OnEnable()
		{
			ShopPackageData pack = GameData.getInstance().shopItemsGroup.getStarterPack(RServer.getCurrentTime());
			mPackShow.gameObject.SetActive(pack != null);
			if (pack != null)
				mPackShow.show(pack);
		}
	}
}
