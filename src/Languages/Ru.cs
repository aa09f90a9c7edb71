/*
 * Maps each platform to the locale codes for "ru", with iOS adding "kk_Cyrl", and sorts numbers
 * into ONE, FEW and MANY by their last digits.
 */
using UnityEngine;

namespace Languages {
	public class Ru : Descriptor {
		public override string Name {
			get {
				return "ru";
			}
		}
		public override string[] GetNative ( RuntimePlatform _Platform ) {
			switch ( _Platform ) {
				case RuntimePlatform.IPhonePlayer:
					return new string[] { "ru", "uk", "kk", "kk_Cyrl" };
				default:
					return new string[] { "ru", "uk", "kk" };
			}
		}
		/// <summary>
		/// Testing n % 100 keeps 11–14 out of ONE and FEW, so 21 is ONE and 22 is FEW, but 11 and
		/// 112 are MANY.
		/// </summary>
		public override NumericCategory IdentifyNumericCategory ( long _Number ) {
			if ( _Number % 10 == 1 && _Number % 100 != 11 ) {
				//ONE			1, 21, 101, 1001, ...
				return NumericCategory.ONE;
			} else if ( _Number % 10 >= 2 && _Number % 10 <= 4 && ( _Number % 100 < 12 || _Number % 100 > 14 ) ) {
				//_FEW			2...4, 22...24, 32...34, ... but not 12, 13, 14, ...
				return NumericCategory.FEW;
			} else if ( _Number % 10 == 0 || ( _Number % 10 >= 5 && _Number % 10 <= 9 ) || ( _Number % 100 >= 11 && _Number % 100 <= 14 ) ) {
				//_MANY			0, 5-20, 25...30, 35...40, ...
				return NumericCategory.MANY;
			}
			// Only negative numbers can get here, because their C# remainders are negative.
			return base.IdentifyNumericCategory( _Number );
		}
	}
}
