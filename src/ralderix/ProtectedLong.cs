/*
 * Stores a long as its XOR with an int mask from MathUtils.random(10, 999), chosen per instance;
 * getValue, setValue and addValue decode and re-encode through that operation.
 */
namespace ralderix{

	public class ProtectedLong{
		private int mXorValue;
		private long mVirtualValue;
		public ProtectedLong(){
			this.mXorValue = MathUtils.random (10, 999);
			this.setValue (0L);
		}


		public long getValue(){
			return ProtectedLong.getValue (this.mVirtualValue, this.mXorValue);
		}

		public ProtectedLong setValue(long pValue){
			this.mVirtualValue = ProtectedLong.setValue (pValue, this.mXorValue);
			return this;
		}

		public ProtectedLong addValue(long pValue){
			return this.setValue (this.getValue () + pValue);
		}
			
		/// <summary>
		/// The int mask is widened to long before the XOR, and the same XOR both encodes and
		/// decodes.
		/// </summary>
		public static long getValue(long pVirtualValue, int pXorValue){
			return pVirtualValue ^ pXorValue;
		}

		public static long setValue(long pTrueValue, int pXorValue){
			return pTrueValue ^ pXorValue;
		}


		public static ProtectedLong create(){
			return new ProtectedLong ();
		}

	}
}
