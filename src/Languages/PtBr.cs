/*
 * Only Android gets its own locale code for "pt-br", and other platforms fall back to the
 * Descriptor base. Numbers 0 and 1 both count as ONE, and the rest are left to the base.
 */
using UnityEngine;

namespace Languages {
	public class PtBr : Descriptor {
		public override string Name {
			get {
				return "pt-br";
			}
		}
		public override string[] GetNative ( RuntimePlatform _Platform ) {
			switch ( _Platform ) {
				case RuntimePlatform.Android:
					return new string[] { "pt-rBR" };
				default:
					return base.GetNative( _Platform );
			}
		}
		public override NumericCategory IdentifyNumericCategory ( long _Number ) {
			if ( _Number == 0 || _Number == 1 ) {
				//ONE			0..1
				return NumericCategory.ONE;
			}
			return base.IdentifyNumericCategory( _Number );
		}
	}

}
