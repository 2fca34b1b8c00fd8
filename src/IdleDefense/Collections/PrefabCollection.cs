using UnityEngine;
using UnityEngine.UI;

namespace IdleDefense
{
	/// <summary>
	/// Effect prefabs. Canvas effects are cloned under this object, so it sits on the canvas.
	/// </summary>
	public class PrefabCollection : MonoBehaviour
	{
		public static PrefabCollection instance;

		public ParticleSystem upgradeAlliesEffect;
		public GameObject gemEffect;
		public GameObject starEffect;
		public GameObject rankUpEffect;

		// Floating text templates: 0 damage, 1 crit, 2 gold, 3 heal, 4 miss.
		[SerializeField] Text[] mEffectTexts;

		void Awake()
		{
			instance = this;
		}

		public Text[] getEffectTexts()
		{
			return mEffectTexts;
		}
	}
}
