/*
 * Hebrew descriptor: on Android it answers to two native codes, and its plural categories single
 * out 1, 2 and round tens above ten.
 */
using UnityEngine;

namespace Languages {
	public class He : Descriptor {
		public override string Name {
			get {
				return "he";
			}
		}
		/// <summary>
		/// Android still reports the old code "iw".
		/// </summary>
		public override string[] GetNative ( RuntimePlatform _Platform ) {
			switch ( _Platform ) {
				// Both codes are listed for Android; every other platform keeps the base
				// descriptor's list.
				case RuntimePlatform.Android:
					return new string[] { "iw", "he" };
				default:
					return base.GetNative( _Platform );
			}
		}
		public override NumericCategory IdentifyNumericCategory ( long _Number ) {
			if ( _Number == 1 ) {
				//ONE			1
				return NumericCategory.ONE;
			} else if ( _Number == 2 ) {
				//TWO			2
				return NumericCategory.TWO;
			} else if ( _Number > 10 && _Number % 10 == 0 ) {
				//MANY			20, 30, 40, ...
				return NumericCategory.MANY;
			}
			// Reached by 0, 3 to 10 (10 is not above ten) and any number not a multiple of ten,
			// such as 25.
			return base.IdentifyNumericCategory( _Number );
		}
	}
}
