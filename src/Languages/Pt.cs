/*
 * Gives iOS and Android their own pair of locale codes for "pt" and leaves other platforms to the
 * Descriptor base.
 */
using UnityEngine;

namespace Languages {
	public class Pt : Descriptor {
		public override string Name {
			get {
				return "pt";
			}
		}
		public override string[] GetNative ( RuntimePlatform _Platform ) {
			switch ( _Platform ) {
				case RuntimePlatform.IPhonePlayer:
					return new string[] { "pt", "pt-PT" };
				case RuntimePlatform.Android:
					return new string[] { "pt", "pt-rPT" };
				default:
					return base.GetNative( _Platform );
			}
		}
		/// <summary>
		/// Both 0 and 1 take the ONE form; 2 and above are decided by the base.
		/// </summary>
		public override NumericCategory IdentifyNumericCategory ( long _Number ) {
			if ( _Number == 0 || _Number == 1 ) {
				//ONE			0..1
				return NumericCategory.ONE;
			}
			return base.IdentifyNumericCategory( _Number );
		}
	}
}
