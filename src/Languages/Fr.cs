/*
 * Describes French as "fr", its native name just that code, with 0 and 1 in the ONE plural form.
 */
namespace Languages {
	public class Fr : Descriptor {
		public override string Name {
			get {
				return "fr";
			}
		}
		public override NumericCategory IdentifyNumericCategory ( long _Number ) {
			// Both 0 and 1 take the ONE form.
			if ( _Number == 0 || _Number == 1 ) {
				//ONE			0..1
				return NumericCategory.ONE;
			}
			// Every other number, 2 or -1 alike, gets the base's OTHER.
			return base.IdentifyNumericCategory( _Number );
		}
	}
}
