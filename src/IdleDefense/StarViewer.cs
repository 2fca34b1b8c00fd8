/*
 * Draws a star rating as a row of star images under this transform. formatStar turns a count into
 * at most five equal levels, and the instance showStar reuses or clones child images to show them,
 * hiding the rest. The static overload creates the viewer from a prefab on first use and stores it
 * in the caller's reference.
 */
using UnityEngine;
using UnityEngine.UI;
using ralderix;

namespace IdleDefense
{
	public class StarViewer : MonoBehaviour
	{
		public Image firstStar;

		/// <summary>
		/// Counts the children that UIHelper reports as visible, so stars hidden by showStar are
		/// not included.
		/// </summary>
		public int getStarVisible()
		{
			int counter = 0;
			for (int i = 0, n = transform.childCount; i < n; i++)
			{
				if (UIHelper.isVisible(transform.GetChild(i)))
					counter++;
			}
			return counter;
		}

		public StarViewer showStar(int pStar)
		{
			byte[] stars = formatStar(pStar);
			int total = transform.childCount;
			int counter = 0;
			for (int i = 0; i < stars.Length; i++)
			{
				int star = stars[i];
				if (star > 0)
				{
					Transform starTF = null;
					// Children are reused by slot index. A slot past the existing children clones
					// firstStar.
					if (i < total)
					{
						starTF = transform.GetChild(i);
					}
					else
					{
						starTF = UIHelper.instantiate(firstStar, transform).transform;
					}
					starTF.GetComponent<Image>().sprite = SpritesCollection.instance.GetStarSprite(stars[i]);
					UIHelper.setVisible(starTF, true);
					counter++;
				}
			}
			// formatStar puts the nonzero levels at the front, so counter equals the number of
			// children used and every later child is hidden.
			if (total > counter)
			{
				for (int i = counter; i < total; i++)
				{
					UIHelper.setVisible(transform.GetChild(i), false);
				}
			}
			return this;
		}

		public static StarViewer showStar(ref StarViewer pInstance, int pStar, StarViewer pPrefab, Transform pParent, float pScale = 1f)
		{
			// With no prefab nothing is created and pInstance is returned unchanged, which may be
			// null.
			if (pPrefab)
			{
				if (pInstance == null)
				{
					pInstance = UIHelper.instantiate(pPrefab, pParent);
					pInstance.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
				}
				pInstance.transform.localScale = Vector3.one * pScale;
				return pInstance.showStar(pStar);
			}
			return pInstance;
		}

		/// <summary>
		/// Deals pStar out round-robin over five slots, then zeroes every slot below the highest
		/// level. For example, 7 gives 2,2,1,1,1, which becomes 2,2,0,0,0 and is shown as two
		/// level-2 stars; 5 gives five level-1 stars; 0 or less gives all zeros.
		/// </summary>
		public static byte[] formatStar(int pStar)
		{
			int total = pStar;
			byte[] starRow = new byte[5];
			int i = 0;
			int maxStarRow = 0;
			while (total > 0)
			{
				total--;
				starRow[i]++;
				if (maxStarRow < starRow[i])
				{
					maxStarRow = starRow[i];
				}
				i++;
				if (i >= starRow.Length)
				{
					i = 0;
				}
			}
			for (int j = 0; j < starRow.Length; j++)
			{
				if (starRow[j] < maxStarRow)
				{
					starRow[j] = 0;
				}
			}
			return starRow;
		}
	}

}
