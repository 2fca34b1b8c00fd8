/*
 * Keeps an int as its XOR with a per-instance mask from MathUtils.random(10, 999), decoding on
 * each read and re-encoding on each write.
 */
namespace ralderix{

	public class ProtectedInteger{
		private int mXorValue;
		private int mVirtualValue;
		public ProtectedInteger(){
			this.mXorValue = ProtectedInteger.seedValue ();
			this.setValue (0);
		}


		public int getValue(){
			return ProtectedInteger.getValue (this.mVirtualValue, this.mXorValue);
		}

		public ProtectedInteger setValue(int pValue){
			this.mVirtualValue = ProtectedInteger.setValue (pValue, this.mXorValue);
			return this;
		}

		public ProtectedInteger addValue(int pValue){
			return this.setValue (this.getValue () + pValue);
		}

		public static int getValue(int pVirtualValue, int pXorValue){
			return pVirtualValue ^ pXorValue;
		}

		/// <summary>
		/// XOR is its own inverse: value 5 with mask 12 stores 9, and 9 ^ 12 gives back 5.
		/// </summary>
		public static int setValue(int pTrueValue, int pXorValue){
			return pTrueValue ^ pXorValue;
		}

		public static int seedValue(){
			return MathUtils.random (10, 999);
		}

		public static ProtectedInteger create(){
			return new ProtectedInteger ();
		}

	}
}
