/*
 * Maps each platform to locale codes for "zh-chs". iOS and Windows Store use "zh-Hans", Android
 * uses "zh" and "zh-rCN", and other platforms also accept "zh-cn". Plural rules come from
 * Descriptor.
 */
using UnityEngine;

namespace Languages {
	public class ZhChs : Descriptor {
		public override string Name {
			get {
				return "zh-chs";
			}
		}

		public override string[] GetNative ( RuntimePlatform _Platform ) {
			switch ( _Platform ) {
				case RuntimePlatform.IPhonePlayer:
					return new string[] { "zh-Hans" };
				case RuntimePlatform.WSAPlayerARM: case RuntimePlatform.WSAPlayerX64: case RuntimePlatform.WSAPlayerX86: return new string[] { "zh-Hans" };
				case RuntimePlatform.Android:
					return new string[] { "zh", "zh-rCN" };
				default:
					return new string[] { "zh", "zh-rCN", "zh-cn" };
			}
		}
	}
}
