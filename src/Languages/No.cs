/*
 * Maps each platform to the locale codes for "no" and treats only exactly 1 as ONE, passing every
 * other number to the Descriptor base.
 */
using UnityEngine;

namespace Languages {
	public class No : Descriptor {
		public override string Name {
			get {
				return "no";
			}
		}
		/// <summary>
		/// Every list starts with "nb". iOS and Android pair it with "no", and all other platforms
		/// pair it with "nn".
		/// </summary>
		public override string[] GetNative ( RuntimePlatform _Platform ) {
			switch ( _Platform ) {
				case RuntimePlatform.IPhonePlayer:
					return new string[] { "nb", "no" };
				case RuntimePlatform.WSAPlayerARM: case RuntimePlatform.WSAPlayerX64: case RuntimePlatform.WSAPlayerX86: return new string[] { "nb", "nn" };
				case RuntimePlatform.Android:
					return new string[] { "nb", "no" };
				default:
					return new string[] { "nb", "nn" };
			}
		}
		public override NumericCategory IdentifyNumericCategory ( long _Number ) {
			if ( _Number == 1 ) {
				//ONE			1
				return NumericCategory.ONE;
			}
			return base.IdentifyNumericCategory( _Number );
		}

	}
}
