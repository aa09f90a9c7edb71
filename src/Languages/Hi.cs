/*
 * Describes Hindi as "hi", matched natively by that code alone, with plural forms split like
 * French.
 */
namespace Languages {
	public class Hi : Descriptor {
		public override string Name {
			get {
				return "hi";
			}
		}
		public override NumericCategory IdentifyNumericCategory ( long _Number ) {
			// Both 0 and 1 take the ONE form.
			if ( _Number == 0 || _Number == 1 ) {
				//ONE			0..1
				return NumericCategory.ONE;
			}
			// Every other number, such as 5 or -1, falls through to OTHER.
			return base.IdentifyNumericCategory( _Number );
		}
	}
}
