using UnityEngine;

namespace Languages {
	/// <summary>
	/// No plural forms: every number takes OTHER.
	/// </summary>
	public class Id : Descriptor {
		public override string Name {
			get {
				return "id";
			}
		}
		/// <summary>
		/// Android still reports the old code "in".
		/// </summary>
		public override string[] GetNative ( RuntimePlatform _Platform ) {
			switch ( _Platform ) {
				case RuntimePlatform.Android:
					return new string[] { "in", "id" };
				default:
					return base.GetNative( _Platform );
			}
		}
	}
}
