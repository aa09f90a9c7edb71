/*
 * Maps each platform to locale codes for "zh-cht". iOS and Windows Store use "zh-Hant", Android
 * uses "zh-rTW", and other platforms also accept "zh-tw". Plural rules come from Descriptor.
 */
using UnityEngine;

namespace Languages {
	public class ZhCht : Descriptor {
		public override string Name {
			get {
				return "zh-cht";
			}
		}

		public override string[] GetNative ( RuntimePlatform _Platform ) {
			switch ( _Platform ) {
				case RuntimePlatform.IPhonePlayer:
					return new string[] { "zh-Hant" };
				case RuntimePlatform.WSAPlayerARM: case RuntimePlatform.WSAPlayerX64: case RuntimePlatform.WSAPlayerX86: return new string[] { "zh-Hant" };
				case RuntimePlatform.Android:
					return new string[] { "zh-rTW" };
				default:
					return new string[] { "zh-rTW", "zh-tw" };
			}
		}
	}
}
